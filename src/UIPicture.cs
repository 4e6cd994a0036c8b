/*
 * Keeps a fixed pool of UI Image objects that other code shows, tweens and hides by index instead
 * of creating and destroying them. Start builds the pool once under the chosen parent. Afterwards,
 * each public method clamps the given id into the pool's range and kills that image's running
 * tweens before changing it. ShowPicture places and styles an image in one step, MovePicture
 * animates it from its current state with DOTween, and HidePicture resets it to defaults and
 * deactivates it. The tweens are set to ignore Time.timeScale, so pictures keep animating while
 * game time is scaled or paused.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//ピクチャ処理用クラス
public class UIPicture : SingletonMonoBehaviour<UIPicture>
{
    [Header("ピクチャプレハブ")]
    [SerializeField] private GameObject m_picturePrefab;
    [Header("ピクチャの親オブジェクト")]
    [SerializeField] private Transform m_pictureParent;
    [Header("ピクチャの最大数")]
    [SerializeField] private int m_pictureNum;

    //ピクチャリスト
    private System.Collections.Generic.List<Image> m_pictures;

    /// <summary>
    /// Every image is created up front and hidden, so showing a picture later only reuses one from
    /// the list. Disabling the component afterwards stops only this component's own per-frame
    /// callbacks; the images and their tweens keep working.
    /// </summary>
    private void Start()
    {
        //初期化
        m_pictures = new System.Collections.Generic.List<Image>();

        //リストの初期化処理
        for(int i = 0; i < m_pictureNum; i++)
        {
            //ピクチャプレハブを生成しイメージコンポーネント取得
            Image picture = Instantiate(m_picturePrefab, m_pictureParent).GetComponent<Image>();

            //リストに追加
            m_pictures.Add(picture);

            //ピクチャを非表示
            picture.gameObject.SetActive(false);
        }

        //アップデートをオフに
        base.enabled = false;
    }

    private void OnDestroy()
    {
        // Guards against OnDestroy running before Start has built the list.
        if (m_pictures != null)
        {
            m_pictures.Clear();
            m_pictures = null;
        }
    }

    /// <summary>
    /// ピクチャ表示
    /// </summary>
    /// <param name="id">指定するピクチャのID</param>
    /// <param name="sprite">ピクチャの画素</param>
    /// <param name="anchor">ピクチャの中心位置</param>
    /// <param name="pos">ピクチャの座標</param>
    /// <param name="size">ピクチャの大きさ</param>
    /// <param name="rotate">ピクチャの回転値</param>
    /// <param name="scale">ピクチャの拡縮率</param>
    /// <param name="color">ピクチャの色</param>
    public void ShowPicture(int id,Sprite sprite,TextAnchor anchor, Vector3 pos,Vector2 size, Vector3 rotate, Vector3 scale, Color color)
    {
        // Out-of-range ids snap to the nearest end of the pool, e.g. with 5 pictures id 7 becomes
        // 4 and id -1 becomes 0.
        id = Mathf.Clamp(id, 0, m_pictureNum - 1);

        // Stops any MovePicture tweens on the transform and on the image color; otherwise they
        // would keep overwriting the values set below.
        m_pictures[id].rectTransform.DOKill();
        m_pictures[id].DOKill();

        // Resets to a centered anchor and pivot first, and the switch below then overrides them
        // for the requested anchor.
        m_pictures[id].rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        m_pictures[id].rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        m_pictures[id].rectTransform.pivot = new Vector2(0.5f, 0.5f);

        m_pictures[id].rectTransform.localPosition = Vector3.zero;

        m_pictures[id].sprite = sprite;

        // Anchor and pivot are set to the same normalized point, e.g. LowerRight gives (1, 0).
        // That corner or edge of the picture is tied to the matching point of the parent and also
        // becomes the center for rotation and scale.
        switch (anchor)
        {
            case TextAnchor.UpperLeft:

                m_pictures[id].rectTransform.anchorMin = new Vector2(0f, 1f);
                m_pictures[id].rectTransform.anchorMax = new Vector2(0f, 1f);
                m_pictures[id].rectTransform.pivot = new Vector2(0f, 1f);
                break;

            case TextAnchor.UpperCenter:

                m_pictures[id].rectTransform.anchorMin = new Vector2(0.5f, 1f);
                m_pictures[id].rectTransform.anchorMax = new Vector2(0.5f, 1f);
                m_pictures[id].rectTransform.pivot = new Vector2(0.5f, 1f);

                break;

            case TextAnchor.UpperRight:

                m_pictures[id].rectTransform.anchorMin = new Vector2(1f, 1f);
                m_pictures[id].rectTransform.anchorMax = new Vector2(1f, 1f);
                m_pictures[id].rectTransform.pivot = new Vector2(1f, 1f);

                break;

            case TextAnchor.MiddleLeft:

                m_pictures[id].rectTransform.anchorMin = new Vector2(0f, 0.5f);
                m_pictures[id].rectTransform.anchorMax = new Vector2(0f, 0.5f);
                m_pictures[id].rectTransform.pivot = new Vector2(0f, 0.5f);

                break;

            case TextAnchor.MiddleCenter:

                m_pictures[id].rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                m_pictures[id].rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                m_pictures[id].rectTransform.pivot = new Vector2(0.5f, 0.5f);

                break;

            case TextAnchor.MiddleRight:

                m_pictures[id].rectTransform.anchorMin = new Vector2(1f, 0.5f);
                m_pictures[id].rectTransform.anchorMax = new Vector2(1f, 0.5f);
                m_pictures[id].rectTransform.pivot = new Vector2(1f, 0.5f);

                break;

            case TextAnchor.LowerLeft:

                m_pictures[id].rectTransform.anchorMin = new Vector2(0f, 0f);
                m_pictures[id].rectTransform.anchorMax = new Vector2(0f, 0f);
                m_pictures[id].rectTransform.pivot = new Vector2(0f, 0f);

                break;

            case TextAnchor.LowerCenter:

                m_pictures[id].rectTransform.anchorMin = new Vector2(0.5f, 0f);
                m_pictures[id].rectTransform.anchorMax = new Vector2(0.5f, 0f);
                m_pictures[id].rectTransform.pivot = new Vector2(0.5f, 0f);

                break;

            case TextAnchor.LowerRight:

                m_pictures[id].rectTransform.anchorMin = new Vector2(1f, 0f);
                m_pictures[id].rectTransform.anchorMax = new Vector2(1f, 0f);
                m_pictures[id].rectTransform.pivot = new Vector2(1f, 0f);
                break;
        }

        // The offset is applied only after the position has been reset to zero and the anchor and
        // pivot have been chosen.
        m_pictures[id].rectTransform.AddLocalPosition(pos.x, pos.y, pos.z);
        m_pictures[id].rectTransform.sizeDelta = size;
        m_pictures[id].rectTransform.localEulerAngles = rotate;
        m_pictures[id].rectTransform.localScale = scale;
        m_pictures[id].color = color;

        m_pictures[id].gameObject.SetActive(true);
    }

    /// <summary>
    /// ピクチャ移動
    /// </summary>
    /// <param name="id">指定するピクチャのID</param>
    /// <param name="time">移動時間</param>
    /// <param name="easeType">ピクチャの遷移タイプ</param>
    /// <param name="pos">ピクチャを移動する座標</param>
    /// <param name="size">ピクチャの大きさを変える大きさ</param>
    /// <param name="rotate">ピクチャを回転する回転値</param>
    /// <param name="scale">ピクチャを変形する変形率</param>
    /// <param name="color">ピクチャの色を変える色</param>
    public void MovePicture(int id, float time,Ease easeType, 
                            Vector3 pos,Vector2 size,
                            Vector3 rotate, Vector3 scale,
                            Color color)
    {
        id = Mathf.Clamp(id, 0, m_pictureNum - 1);

        // Killing first lets a new move replace one still in progress instead of running alongside
        // it.
        m_pictures[id].rectTransform.DOKill();
        m_pictures[id].DOKill();

        // SetRelative makes pos an offset added to the current local position, whereas size,
        // rotation, scale and color below are absolute end values. All five tweens share the same
        // time and ease, so they finish together.
        m_pictures[id].rectTransform.DOLocalMove(pos, time).SetEase(easeType).SetRelative(true).SetUpdate(true);
        m_pictures[id].rectTransform.DOSizeDelta(size, time).SetEase(easeType).SetUpdate(true);
        m_pictures[id].rectTransform.DOLocalRotate(rotate, time).SetEase(easeType).SetUpdate(true);
        m_pictures[id].rectTransform.DOScale(scale, time).SetEase(easeType).SetUpdate(true);
        m_pictures[id].DOColor(color, time).SetEase(easeType).SetUpdate(true);
    }

    /// <summary>
    /// ピクチャを非表示
    /// </summary>
    /// <param name="id">指定するピクチャのID</param>
    public void HidePicture(int id)
    {
        id = Mathf.Clamp(id, 0, m_pictureNum - 1);

        m_pictures[id].rectTransform.DOKill();
        m_pictures[id].DOKill();

        // Returns the image to neutral values so a hidden picture keeps no leftover sprite, size,
        // rotation, scale or tint; ShowPicture sets anchor and position itself.
        m_pictures[id].sprite = null;
        m_pictures[id].rectTransform.sizeDelta = Vector2.zero;
        m_pictures[id].rectTransform.localEulerAngles = Vector3.zero;
        m_pictures[id].rectTransform.localScale = Vector3.one;
        m_pictures[id].color = Color.white;

        m_pictures[id].gameObject.SetActive(false);
    }

    //全てのピクチャを非表示
    public void HideAllPictures()
    {
        // Visits every index in the pool, each through HidePicture, which also stops that
        // picture's tweens.
        for(int i = 0; i < m_pictureNum; i++)
        {
            HidePicture(i);
        }
    }
}
