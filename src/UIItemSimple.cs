/*
 * Shows a stack of short pickup notices. Show instantiates a prefab row as the first child and
 * fills in its icon, name and count. The row fades in, waits m_showDuration, fades out and
 * destroys itself, while its Base child slides in from the right. _UpdatePosition then re-tweens
 * every row's Y from its sibling index, so the newest row sits lowest and older rows move up.
 * SetVisible and Hide fade the whole group; after Hide, Init destroys all rows and restores full
 * opacity.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UIアイテム簡易 クラス
/// </summary>
public class UIItemSimple : SingletonMonoBehaviour<UIItemSimple>
{
    // **********************************
    // ■ 定数宣言
    // **********************************

    // **********************************
    // ■ クラス宣言
    // **********************************

    // **********************************
    // ■ メンバ変数宣言
    // **********************************
    [Header("カンバスグループ")]
    [SerializeField] private CanvasGroup m_canvasGroup;

    /// <summary>
    /// Sets the row layout: Show looks for a Base child holding Icon, Name and Num, and a
    /// CanvasGroup on the root. Its height is used as the stacking step.
    /// </summary>
    [Header("アイテムプレハブ")]
    [SerializeField] private GameObject m_itemPrefab;
    [Header("アイテム親オブジェクト")]
    [SerializeField] private Transform m_itemParent;

    [Header("フェード時間(開始)")]
    [SerializeField] private float m_fadeTimeBegin;
    [Header("フェード時間(終了)")]
    [SerializeField] private float m_fadeTimeEnd;
    [Header("遷移タイプ(開始)")]
    [SerializeField] private Ease m_easeTypeBegin;
    [Header("遷移タイプ(終了)")]
    [SerializeField] private Ease m_easeTypeEnd;

    /// <summary>
    /// Hold time between fade-in and fade-out, so a row lasts about fade-in plus this plus
    /// fade-out.
    /// </summary>
    [Header("表示時間")]
    [SerializeField] private float m_showDuration;

    /// <summary>
    /// X offset the Base child starts from before tweening to zero.
    /// </summary>
    [Header("入場移動距離")]
    [SerializeField] private float m_enterDistance;
    [Header("入場移動時間")]
    [SerializeField] private float m_enterDuration;
    [Header("入場遷移タイプ")]
    [SerializeField] private Ease m_enterEaseType;

    [Header("縦移動時間")]
    [SerializeField] private float m_moveDuration;
    [Header("縦移動遷移タイプ")]
    [SerializeField] private Ease m_moveEaseType;

    [Header("アイテム入手SE")]
    [SerializeField] private DataTable.AudioRandomPlayDataRange m_pickupPlayDatas;

    /// <summary>
    /// 開始処理
    /// </summary>
    private void Start()
    {
        Init();
        // Update does nothing here, so the component stays disabled.
        enabled = false;
    }

    /// <summary>
    /// 終了処理
    /// </summary>
    private void OnDestroy()
    {
        // 表示中のものをすべて削除
        foreach (Transform item in m_itemParent)
        {
            // Rows still on screen are destroyed with the panel.
            Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        // 完全に不透明な状態にしておく
        m_canvasGroup.alpha = 1.0f;

        // 表示中のものをすべて削除
        foreach (Transform item in m_itemParent)
        {
            // Also run after Hide's fade, so a hidden group comes back empty and opaque.
            Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// UIアイテム簡易 表示
    /// </summary>
    public void Show(int itemId, int num)
    {
        // アイテムオブジェクト生成
        GameObject itemObj = Instantiate(m_itemPrefab, m_itemParent);

        // 他のアイテムの優先度を下げる
        itemObj.transform.SetAsFirstSibling();

        // ベースのオブジェクト
        RectTransform itemObjRectTransform = itemObj.transform.Find("Base").GetComponent<RectTransform>();

        // キャンバスグループ
        CanvasGroup canvasGroup = itemObj.GetComponent<CanvasGroup>();

        // 透明化
        canvasGroup.alpha = 0.0f;

        // アイコン情報反映
        itemObjRectTransform.Find("Icon").GetComponent<Image>().sprite = SingletonMonoBehaviour<GameData>.Instance.m_itemDB.items[itemId].icon;

        // 名前
        itemObjRectTransform.Find("Name").GetComponent<TextMeshProUGUI>()
            .SetText(SingletonMonoBehaviour<TextManager>.Instance.GetText(TextManager.TextCategory.Item, SingletonMonoBehaviour<GameData>.Instance.m_itemDB.items[itemId].nameKey));

        // 個数
        if (num >= 2)
        {
            // TextMeshPro fills the placeholder with num, so 3 shows as "x3".
            itemObjRectTransform.Find("Num").GetComponent<TextMeshProUGUI>().SetText("x{0}", num);
        }
        else // 値が表示上で気になるので1の時はnumを消しておく
        {
            // A count of 1 or less hides the count text completely.
            itemObjRectTransform.Find("Num").gameObject.SetActive(false);
        }

        // フェードイン
        canvasGroup.DOFade(1.0f, m_fadeTimeBegin).SetEase(m_easeTypeBegin).OnComplete(() =>
        {
            // フェードアウト
            canvasGroup.DOFade(0.0f, m_fadeTimeEnd).SetEase(m_easeTypeEnd).SetDelay(m_showDuration).OnComplete(() =>
            {
                // 削除
                Destroy(itemObj);
            });
        });

        // 右にずれた位置から移動
        itemObjRectTransform.anchoredPosition = new Vector2(m_enterDistance, 0.0f);
        // 指定位置へ移動させる
        itemObjRectTransform.DOAnchorPos(Vector2.zero, m_enterDuration).SetEase(m_enterEaseType);

        // 上からn番目の位置へ移動させる
        _UpdatePosition();

        // SEを再生
        DataTable.AudioPlayData playData = m_pickupPlayDatas.GetPlayData();
        // Same field UIItem.ShowItem writes, so it holds the id of the last item shown by either
        // view.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(playData.clip, playData.volume, playData.pitch);

        // 取得アイテムを記録(一時データ)
        SingletonMonoBehaviour<PlayerData>.Instance.m_latestItemId = itemId;
    }

    /// <summary>
    /// UIアイテム簡易 非表示
    /// </summary>
    public void Hide(float fadeTime)
    {
        // フェードアウト
        m_canvasGroup.DOFade(0.0f, fadeTime).SetUpdate(true).OnComplete(() =>
        {
            // Init only runs when the fade completes; a later SetVisible that kills this tween
            // stops the clear.
            Init();
        });
    }

    /// <summary>
    /// アイテムの位置更新
    /// </summary>
    private void _UpdatePosition()
    {
        // アイテムの高さ
        float itemHeight = m_itemPrefab.GetComponent<RectTransform>().sizeDelta.y;
        // Includes the row just added, which is now at sibling index 0.
        foreach (Transform item in m_itemParent)
        {
            // 上からn番目の位置へ移動させる
            RectTransform itemRectTransform = item.GetComponent<RectTransform>();
            // The newest row is first, so each earlier row moves down one index.
            int index = item.GetSiblingIndex();
            itemRectTransform.DOKill();
            // Y is half a row plus one row per index; with a height of 60, indices 0, 1 and 2 go
            // to 30, 90 and 150. DOKill only cancels this root's previous stacking tween, since
            // the slide-in tween targets the Base child.
            itemRectTransform.DOAnchorPosY(itemHeight * 0.5f + itemHeight * index, m_moveDuration).SetEase(m_moveEaseType);
        }
    }

    /// <summary>
    /// 可視状態設定
    /// </summary>
    /// <param name="visible"></param>
    public void SetVisible(bool visible, float fadeTime)
    {
        // Killing the current group fade also cancels a pending Hide, so its Init callback does
        // not run.
        m_canvasGroup.DOKill();
        // Unscaled time lets this fade run while UIItem holds the time scale at 0.
        m_canvasGroup.DOFade(visible ? 1.0f : 0.0f, fadeTime).SetUpdate(true);
    }
}
