/*
 * Runs the new-game options screen. Show resets each item to its default, sets which options can
 * be selected from system switches, links up/down navigation between the selectable items with
 * wraparound, and fades the canvas in. While the screen is shown, Update watches for cancel, which
 * fades it out; when that fade ends, Init resets all state. The items report back through
 * SelectNewGameItem and ChangeValue, and m_isInit and m_skipCursorSeFlag keep the cursor sound
 * quiet during setup. PressGameStart copies the item values into PlayerData and loads the new-game
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using TMPro;

public class UINewGame : MonoBehaviour
{
	public enum NewGameItemType
	{
		Difficulty = 0,
		ButterflyKey = 1,
		TinfoilHat = 2,
		InfiniteCoin = 3,
		GameStart = 4,
	}

	[Header("カンバス")]
	[SerializeField]
	private GameObject m_canvas;

	[Header("カンバスグループ")]
	[SerializeField]
	private CanvasGroup m_canvasGroup;

	[Header("フェード時間")]
	[SerializeField]
	private float m_fadeTime;

	[Header("ニューゲーム読み込みシーン名")]
	[SerializeField]
	private string m_newgameSceneName;

	[Header("ニューゲームフェード時間")]
	[SerializeField]
	private float m_newgameFadeTime;

	[Header("難易度説明テキスト")]
	[SerializeField]
	private TextMeshProUGUI m_difficultyDescriptionText;

	[Header("各難易度のテキストラベル")]
	[SerializeField]
	private string[] m_difficultyDescriptionLabels;

	[Header("項目アイテム")]
	[SerializeField]
	private UIPartsNewGameItem[] m_items;

	[Header("開始時SE")]
	[SerializeField]
	private DataTable.AudioPlayData m_startAudio;

	public bool IsShowing { get; private set; }

	// 実フェード中
	private bool m_nowFading;

	// 初期化中
	private bool m_isInit;

	// カーソルSEスキップフラグ
	private bool m_skipCursorSeFlag;

	// 現在の項目
	private UIPartsNewGameItem m_currentItem;

	private void Start()
	{
		Init();
	}

	// 初期化関数
	public void Init()
	{
		// 見えなくする
		m_canvasGroup.alpha = 0f;
		m_canvas.SetActive(false);

		// 各変数初期化
		IsShowing = false;
		m_nowFading = false;
		m_isInit = false;
		m_skipCursorSeFlag = false;
		m_currentItem = null;

		// With the component disabled, Update stops running, so cancel input is read only between
		// Show and the end of the hide fade.
		enabled = false;
	}

	private void Update()
	{
		// m_nowFading blocks cancel during both fades and after PressGameStart, which sets it and
		// never clears it.
		if (IsShowing
		&& !m_nowFading
		&& SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UICancel")) {
			SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cancel);

			_Hide();
		}
	}

	// 表示
	public void Show()
	{
		m_isInit = true;

		foreach (var item in m_items) {
			item.SetNewGameUI(this);
			// m_isInit is already true, so any ChangeValue call made during this setup updates the
			// text but plays no sound.
			item.SetValue(item.GetDefaultValue());

			// Difficulty and GameStart keep their selectable state. Other items are enabled when
			// their switch id is negative or their system switch is on.
			if (item.GetItemType() != NewGameItemType.Difficulty &&
				item.GetItemType() != NewGameItemType.GameStart
			) {
				if (item.GetEnableSystemSwitchId() >= 0) {
					if (SingletonMonoBehaviour<SystemData>.Instance.m_switches[item.GetEnableSystemSwitchId()]) {
						item.SetEnableSelected(true);
					}
					else {
						item.SetEnableSelected(false);
					}
				}
				else {
					item.SetEnableSelected(true);
				}
			}
		}

		// 上下の選択アイテム設定
		for (int i=0; i<m_items.Length; ++i) {
			UnityEngine.UI.Selectable upItem = null;
			// Walks backward from i with wraparound and takes the nearest enabled item. Because j
			// stops before Length, item i is never its own neighbour. For example, with 5 items
			// and i=0, j=1 gives index 4. If no other item is enabled, upItem stays null.
			for (int j=1; j<m_items.Length; ++j) {
				int loopIndex = i - j;
				if (loopIndex < 0) {
					loopIndex += m_items.Length;
				}
				if (m_items[loopIndex].IsEnableSelected()) {
					upItem = m_items[loopIndex].GetSelectable();
					break;
				}
			}

			UnityEngine.UI.Selectable downItem = null;
			for (int j=1; j<m_items.Length; ++j) {
				int loopIndex = i + j;
				if (loopIndex >= m_items.Length) {
					loopIndex -= m_items.Length;
				}
				if (m_items[loopIndex].IsEnableSelected()) {
					downItem = m_items[loopIndex].GetSelectable();
					break;
				}
			}

			// Navigation is a struct, so the copy must be assigned back for the change to take
			// effect.
			var navi = m_items[i].GetSelectable().navigation;
			navi.selectOnUp = upItem;
			navi.selectOnDown = downItem;

			m_items[i].GetSelectable().navigation = navi;
		}

		m_canvas.SetActive(true);
		m_nowFading = true;

		// フェード開始
		m_canvasGroup.DOFade(1f, m_fadeTime)
		.SetUpdate(true)
		.OnComplete(_ShowEnd);

		IsShowing = true;
		// The next SelectNewGameItem or ChangeValue call clears this flag instead of playing the
		// cursor sound.
		m_skipCursorSeFlag = true;

		enabled = true;

		// 一度nullにする。
		EventSystem.current.SetSelectedGameObject(m_items[0].GetSelectable().gameObject);
		// Nothing stays selected during the fade; _ShowEnd selects the first item once the fade is
		// done.
		EventSystem.current.SetSelectedGameObject(null);
	}

	// 表示完了時処理
	private void _ShowEnd()
	{
		// 初期化終わり
		m_isInit = false;
		m_nowFading = false;

		EventSystem.current.SetSelectedGameObject(m_items[0].GetSelectable().gameObject);
	}

	// 非表示時処理
	private void _Hide()
	{
		m_nowFading = true;

		// フェード開始
		m_canvasGroup.DOFade(0f, m_fadeTime)
		.SetUpdate(true)
		.OnComplete(_HideEnd);
	}

	// 非表示完了時処理
	private void _HideEnd()
	{
		// 非表示
		Init();
	}

	public void SelectNewGameItem(UIPartsNewGameItem selectItem)
	{
		// スキップフラグがついていたら一回スキップする。
		if (m_skipCursorSeFlag)
		{
			m_skipCursorSeFlag = false;
		}
		else
		{
			// The cursor sound plays only when the selection moves to a different item.
			if (selectItem != m_currentItem)
			{
				SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
			}
		}

		foreach (var item in m_items) {
			if (item == selectItem) {
				m_currentItem = selectItem;
			} else {
				item.Deselect();
			}
		}
	}

	public void ChangeValue(UIPartsNewGameItem item)
	{
		// 難易度の場合は説明文を変更する
		if (item.GetItemType() == NewGameItemType.Difficulty)
		{
			// The item value indexes the label array, so the array needs one entry for each
			// difficulty value.
			m_difficultyDescriptionText.SetText(
				SingletonMonoBehaviour<TextManager>.Instance.GetText(TextManager.TextCategory.System,
					m_difficultyDescriptionLabels[item.GetValue()]));
		}

		// 初期化時はSE再生スキップ
		if (m_isInit)
		{
			return;
		}

		if (m_skipCursorSeFlag)
		{
			m_skipCursorSeFlag = false;
			return;
		}

		SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
	}

	public void PressGameStart()
	{
		m_nowFading = true;

		// SE再生
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySystemSe(
			m_startAudio.clip,
			m_startAudio.volume,
			m_startAudio.pitch,
			null,
			4f,
			32f,
			false,
			"",
			AudioManager.AudioSourcePriorityType.Medium
		);

		SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor(false);
		SingletonMonoBehaviour<TemporaryData>.Instance.ResetAllControlLock();

		EventSystem.current.SetSelectedGameObject(null);

		foreach (var item in m_items) {
			switch (item.GetItemType()) {
			case NewGameItemType.Difficulty:
				SingletonMonoBehaviour<PlayerData>.Instance.m_difficulty = (PlayerData.Difficulty)item.GetValue();
				break;
			case NewGameItemType.ButterflyKey:
			case NewGameItemType.TinfoilHat:
			case NewGameItemType.InfiniteCoin:
				if (item.GetValue() == 1) {
					// Only a value of 1 writes the switch, and it writes true; a value of 0 leaves
					// the player switch unchanged. This uses the PlayerData switch id, not the
					// SystemData id checked in Show.
					SingletonMonoBehaviour<PlayerData>.Instance.m_switches[item.GetActivateSwitchId()] = true;
				}
				break;
			default:
				break;
			}
		}

		SingletonMonoBehaviour<SceneChanger>.Instance.ChangeScene(
			m_newgameSceneName,
			Ease.Linear,
			m_newgameFadeTime,
			Color.black,
			null,
			1f,
			1f,
			null,
			1f,
			1f,
			true,
			true,
			Vector3.zero,
			0f,
			Vector2.zero
		);
	}
}
