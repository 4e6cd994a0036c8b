/*
 * Runs the options screen. Show copies stored OptionData values into the UIPartsOptionItem
 * controls of each category and fades the canvas in. The player then switches tabs and edits
 * items. Applying writes every item back to OptionData, saves when something changed, and
 * re-applies the settings. Update works as a per-frame state machine: it does nothing until
 * IsShowing is true, then gives priority to an open confirmation popup (polled through
 * TemporaryData.m_confirmStatus), then to the key binding sub-screen, then to normal tab and item
 * input when no fade is running. Key binding uses three Rewired InputMappers, one each for
 * keyboard, mouse and controller. They share the OnInputMapped, OnStopped and OnIsElementAllowed
 * callbacks and the m_keybindTempData record that BeginKeyBinding fills. One-shot flags are set
 * before code-driven selections so that the next selection or value callback stays silent.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using Rewired;
using UnityEngine.UI;
using System;
using System.Collections;
using UnityEngine.EventSystems;

/// <summary>
/// オプション
/// </summary>
public class UIOption : SingletonMonoBehaviour<UIOption>
{
	/// <summary>
	/// True from Show until _HideEnd runs Init. While it is false, Update skips all input handling.
	/// </summary>
	public bool IsShowing { get; private set; }

	/// <summary>
	/// Used both as the grey level of the highlighted and selected colours of unselected tab
	/// buttons and as the canvas group alpha of those buttons.
	/// </summary>
	private const float CATEGORY_BUTTON_ALPHA = 0.75f;
	/// <summary>
	/// Label alpha of an unselected tab. DecideCategory fades the selected tab's label to 1.
	/// </summary>
	private const float CATEGORY_TEXT_ALPHA = 0.5f;
	/// <summary>
	/// DecideCategory tweens a tab's font size between this value and CATEGORY_TEXT_SIZE_SELECT
	/// over SCROLL_MOVE_TIME.
	/// </summary>
	private const float CATEGORY_TEXT_SIZE_DESELECT = 20f;
	private const float CATEGORY_TEXT_SIZE_SELECT = 28f;
	/// <summary>
	/// Also used as the fade duration of the tab button colour blocks and as the realtime delay
	/// before the key-listening coroutines start their mappers.
	/// </summary>
	private const float SCROLL_MOVE_TIME = 0.1f; // カテゴリの切り替えか、スクロール予約にかかる時間

	/// <summary>
	/// One tab: its header visuals, its content object and its ScrollRect. The order of m_items
	/// sets the wrap-around navigation order. Item 0 is selected whenever the tab opens or focus
	/// has to fall back, so m_items must not be empty.
	/// </summary>
	[Serializable]
	public class CategoryParam
	{
		public Image m_categoryImage;
		public TextMeshProUGUI m_categoryText;
		public NsButton m_categoryButton;
		public RectTransform m_categoryBar;
		public CanvasGroup m_categoryButtonCanvasGroup;
		public CanvasGroup m_categoryTextCanvasGroup;
		public GameObject m_categoryObj;
		public ScrollRect m_scrollRect;
		public UIPartsOptionItem[] m_items;
	}

	/// <summary>
	/// One key binding list. In m_keybindParams, index 0 is used for keyboard and mouse and index 1
	/// for the controller, everywhere in this class.
	/// </summary>
	[Serializable]
	public class KeyBindParam
	{
		public GameObject m_keybindObj;
		public ScrollRect m_keybindScrollRect;
		/// <summary>
		/// The first button receives focus when the list opens. Every button must report IsAssigned
		/// before the list can be closed normally with UICancel.
		/// </summary>
		public UIPartsKeyBindButton[] m_keybindButtons;
	}

	/// <summary>
	/// Each item reports one of these through GetItemType, and _UpdateOptionItems and _Apply switch
	/// on it. OpenKeyBinding has no case in either switch, so items of that type are neither loaded
	/// from nor written to OptionData.
	/// </summary>
	public enum OptionItemType
	{
		TextLanguage,
		CameraWobble,
		RunType,
		CrouchType,
		InvertCamera,
		CameraSensitivityMouse,
		CameraSensitivityPad,
		ControllerVibration,
		MasterVolume,
		VoiceVolume,
		BgmVolume,
		SeVolume,
		Resolution,
		FullScreen,
		FieldOfView,
		VSync,
		FpsLimit,
		TextureQuality,
		TextureFiltering,
		AntiAliasing,
		OpenKeyBinding,
		SubtitleTextSize,
		Brightness,
		SubtitleBackground,
		ShadowQuality,
		ContactShadowQuality,
		AmbientOcclusionQuality,
		BloomQuality,
		VolumeLight,
		MotionBlur,
		CenterDot,
		RenderingQuality,
		SystemSeVolume,
		DynamicResolution,
		EventCameraWobble,
		MuteLisencedMusic,
	}

	/// <summary>
	/// Chooses which ScrollRect CursorMove scrolls: the open category's ScrollRect for Category,
	/// key binding list 0 for KeyboardAndMouse, and list 1 for Pad.
	/// </summary>
	public enum CursorMoveType
	{
		Category,
		KeyboardAndMouse,
		Pad,
	}

	[Header("カンバス")]
	[SerializeField] private GameObject m_canvas;
	[Header("カンバスグループ")]
	[SerializeField] private CanvasGroup m_canvasGroup;
	[Header("フェード時間")]
	[SerializeField] private float m_fadeTime;
	[Header("土台オブジェクト")]
	[SerializeField] private RectTransform m_baseObj;
	[Header("タブオブジェクト")]
	[SerializeField] private GameObject m_tabObj;
	[Header("説明オブジェクト")]
	[SerializeField] private GameObject m_descriptionObj;
	[Header("説明テキスト")]
	[SerializeField] private TextMeshProUGUI m_descriptionText;
	[Header("操作ガイドオブジェクト(通常)")]
	[SerializeField] private GameObject m_controlGuideNormal;
	[Header("操作ガイドオブジェクト(キーバインド)")]
	[SerializeField] private GameObject m_controlGuideKeyBind;
	[Header("カテゴリー設定")]
	[SerializeField] CategoryParam[] m_categoryParams;
	[Header("カテゴリー画像(未選択)")]
	[SerializeField] Sprite m_categoryImageDeselect;
	[Header("カテゴリー画像(選択)")]
	[SerializeField] Sprite m_categoryImageSelect;
	[Header("キーバインド設定")]
	[SerializeField] KeyBindParam[] m_keybindParams;
	[Header("キーバインド用レイキャストブロック")]
	[SerializeField] private GameObject m_keybindRaycastBlock;
	[Header("垂直同期アイテム")]
	[SerializeField] private UIPartsOptionItem m_vSyncItem;
	[Header("フレームレートアイテム")]
	[SerializeField] private UIPartsOptionItem m_fpsLimitItem;
	[Header("動的解像度アイテム")]
	[SerializeField] private UIPartsOptionItem m_dynamicResolutionItem;

	/// <summary>
	/// Set each time this class opens a popup. While true, Update only polls
	/// TemporaryData.m_confirmStatus and leaves the flag set until it reads NO, YES or OK.
	/// </summary>
	private bool m_showConfirm;										// 確認画面表示中
	private bool m_showKeyBind;										// キーバインド画面表示中
	/// <summary>
	/// Only read when an OK arrives while the key binding screen is open. When set, the OK closes
	/// the binding screen and reloads the saved bindings instead of focusing an unassigned key.
	/// </summary>
	private bool m_showConfirmPadDisconnect;				// コントローラー操作時にコントローラーが切断された場合
	private bool m_nowFading;                       // フェード中
	/// <summary>
	/// True while _UpdateOptionItems pushes stored values into items, so SetChangeFlag ignores the
	/// callbacks those writes may cause. _UpdateOptionItems does not clear it; _ShowEnd and Init
	/// do.
	/// </summary>
	private bool m_isInit;                          // 初期化中
	/// <summary>
	/// Set by every accepted user edit in SetChangeFlag. It decides whether UICancel asks for
	/// confirmation and whether _Apply saves.
	/// </summary>
	private bool m_isChange;                        // 値に変更があった
	/// <summary>
	/// One-shot flag consumed by the next call of SelectOptionItem, SetChangeFlag,
	/// SetCursorMoveObjMouse or SetCursorMoveObjPad, whichever comes first. That call then skips
	/// its cursor sound.
	/// </summary>
	private bool m_skipCursorSeFlag;                // カーソルのSE再生をスキップするフラグ
	private bool m_skipCursorSeFlagTab;							// カーソルのSE再生をスキップするフラグ(タブ切り替え用)
	/// <summary>
	/// True only during the loop in _ResetToDefault, so SetChangeFlag does not play the vibration
	/// preview for values restored by that loop.
	/// </summary>
	private bool m_resetToDefaultFlag;							// 初期値に戻すを押したか

	/// <summary>
	/// -1 means no category is open. Because DecideCategory returns early when the id is unchanged,
	/// the -1 set by Init ensures that the DecideCategory(0) call in _ShowEnd takes effect.
	/// </summary>
	private int m_selectedCategoryId;												// 選択中のカテゴリID
	/// <summary>
	/// The item that regains focus after a popup or the key binding screen closes. It can be null,
	/// so each use falls back to item 0 of the open category.
	/// </summary>
	private UIPartsOptionItem m_currentItem;								// 選択されている設定項目
	private CursorMoveType m_cursorMoveType;								// スクロール予約に使用するデバイスの種類
	/// <summary>
	/// Pending scroll target recorded by the SetCursorMoveObj methods. CursorMove uses it once and
	/// then clears it.
	/// </summary>
	private GameObject m_cursorMoveObj;											// スクロール予約に使用するオブジェクト

	private InputMapper m_inputMapper_keyboard;							// キーボード用のインプットマッパー
	private InputMapper m_inputMapper_mouse;								// マウス用のインプットマッパー
	private InputMapper m_inputMapper_controller;						// コントローラーのインプットマッパー

	/// <summary>
	/// キーバインド用のテンポラリーデータ
	/// </summary>
	private struct KeyBindTempData
	{
		public bool m_isController;						// 変更対象はコントローラーか
		public UIPartsKeyBindButton m_bindButton;         //　設定対象キーバインドボタン
		/// <summary>
		/// The keyboard or mouse map that holds the binding being replaced. It is null on the
		/// controller path and when neither map contains the element.
		/// </summary>
		public ControllerMap m_controllerMap;             // 設定対象コントローラーマップ
		public int m_actionElementMapId;                  // 変更対象アクションエレメントマップ ID
	}
	private KeyBindTempData m_keybindTempData;

	/// <summary>
	/// Set when a mapping ends or stops and cleared by Update once the left mouse button is up. Its
	/// value is exposed through IsLeftClickInterval.
	/// </summary>
	private bool m_leftClickInterval;									// マウス左クリックはインターバルが必要な場合にtrue

	//---------------------------------------------
	// Life cycle
	//---------------------------------------------

	private void Start()
	{
		// The mappers and their handler subscriptions are created once here. Init runs again after
		// every hide, so putting this setup inside Init would add the handlers again each time.
		_SetupInputMapper();

		Init();
	}

	/// <summary>
	/// Puts the screen into its hidden state. Start calls it, and _HideEnd calls it at the end of
	/// every close. Ending with enabled = false stops Update until Show turns the component back
	/// on.
	/// </summary>
	public void Init()
	{
		m_tabObj.SetActive(true);
		m_descriptionObj.SetActive(true);
		m_descriptionText.SetText("");

		foreach (CategoryParam categoryParam in m_categoryParams)
		{
			// Stops any tab tweens still running from DecideCategory so they cannot overwrite the
			// reset values assigned below.
			DOTween.Kill(categoryParam.m_categoryBar);
			DOTween.Kill(categoryParam.m_categoryButtonCanvasGroup);
			DOTween.Kill(categoryParam.m_categoryTextCanvasGroup);
			DOTween.Kill(categoryParam.m_categoryText);

			// カテゴリボタン
			{
				// The colour block for an unselected tab, the same as the one built in
				// DecideCategory's else branch.
				ColorBlock cb;
				cb = new ColorBlock();
				cb.normalColor = Color.gray;
				cb.highlightedColor = new Color(CATEGORY_BUTTON_ALPHA, CATEGORY_BUTTON_ALPHA, CATEGORY_BUTTON_ALPHA, 1);
				cb.pressedColor = Color.white;
				cb.selectedColor = new Color(CATEGORY_BUTTON_ALPHA, CATEGORY_BUTTON_ALPHA, CATEGORY_BUTTON_ALPHA, 1);
				cb.normalColor = Color.gray;
				cb.disabledColor = Color.gray;
				cb.colorMultiplier = 1;
				cb.fadeDuration = SCROLL_MOVE_TIME;
				categoryParam.m_categoryButton.colors = cb;
			}

			categoryParam.m_categoryImage.sprite = m_categoryImageDeselect;
			categoryParam.m_categoryText.fontSize = CATEGORY_TEXT_SIZE_DESELECT;
			// Tab buttons stay non-interactable until the show fade finishes, when _ShowEnd
			// enables them.
			categoryParam.m_categoryButton.interactable = false;
			// カテゴリ下のバー
			categoryParam.m_categoryBar.SetLocalScaleX(0);
			categoryParam.m_categoryButtonCanvasGroup.alpha = CATEGORY_BUTTON_ALPHA;
			categoryParam.m_categoryTextCanvasGroup.alpha = CATEGORY_TEXT_ALPHA;
			categoryParam.m_categoryObj.SetActive(false);
		}

		m_controlGuideNormal.SetActive(true);
		m_controlGuideKeyBind.SetActive(false);
		m_keybindRaycastBlock.SetActive(false);
		// The next Show starts its fade from fully transparent.
		m_canvasGroup.alpha = 0;
		m_canvas.SetActive(false);
		m_showConfirm = false;
		m_showKeyBind = false;
		m_nowFading = false;
		m_isInit = false;
		m_isChange = false;
		m_skipCursorSeFlag = false;
		m_skipCursorSeFlagTab = false;
		m_resetToDefaultFlag = false;
		m_selectedCategoryId = -1;
		m_currentItem = null;
		m_cursorMoveObj = null;
		IsShowing = false;
		// With the component disabled, Update no longer runs, so no input is read while the screen
		// is closed.
		enabled = false;
	}

	/// <summary>
	/// インプットマッパーのセットアップ
	/// </summary>
	private void _SetupInputMapper()
	{
		// Keyboard and mouse get separate mappers so both can listen during the same binding
		// session. The first one that maps a key stops all three.
		m_inputMapper_keyboard = new InputMapper();
		m_inputMapper_mouse = new InputMapper();
		m_inputMapper_controller = new InputMapper();

		// KeyBoardMapperの設定
		m_inputMapper_keyboard.options.timeout = 5f;
		// A modifier key alone may be bound, but a key combined with modifiers may not.
		m_inputMapper_keyboard.options.allowKeyboardModifierKeyAsPrimary = true;
		m_inputMapper_keyboard.options.allowKeyboardKeysWithModifiers = false;

		// MouseMapperの設定
		m_inputMapper_mouse.options.timeout = 5f;
		// Mouse movement is ignored, so only mouse buttons or the wheel can become a binding.
		m_inputMapper_mouse.options.ignoreMouseXAxis = true;
		m_inputMapper_mouse.options.ignoreMouseYAxis = true;

		// PadMapperの設定
		m_inputMapper_controller.options.timeout = 5f;

		// キーバインドイベントの登録
		m_inputMapper_keyboard.InputMappedEvent += OnInputMapped;
		m_inputMapper_keyboard.StoppedEvent += OnStopped;
		m_inputMapper_keyboard.options.isElementAllowedCallback = OnIsElementAllowed;

		m_inputMapper_mouse.InputMappedEvent += OnInputMapped;
		m_inputMapper_mouse.StoppedEvent += OnStopped;
		m_inputMapper_mouse.options.isElementAllowedCallback = OnIsElementAllowed;

		m_inputMapper_controller.InputMappedEvent += OnInputMapped;
		m_inputMapper_controller.StoppedEvent += OnStopped;
		m_inputMapper_controller.options.isElementAllowedCallback = OnIsElementAllowed;

		// テンポラリーデータのクリア
		m_keybindTempData = new KeyBindTempData();
	}

	/// <summary>
	/// Checks run in priority order: pending popup, then key binding screen, then normal input. The
	/// normal branch also waits until no fade is running.
	/// </summary>
	private void Update()
	{
		if (IsShowing)
		{
			if (m_showConfirm)
			{
				// While the popup has not answered (none of NO, YES or OK), m_showConfirm stays
				// true and the checks repeat each frame.
				if (SingletonMonoBehaviour<TemporaryData>.Instance.m_confirmStatus == TemporaryData.ConfirmStatus.NO)
				{
					m_showConfirm = false;

					// カテゴリを戻した時にキャンセルが押され、m_currentItemがNullになる可能性があるため、１番目のアイテムを選択する
					if (m_currentItem == null)
					{
						// Relies on a category being open and its m_items being non-empty.
						m_currentItem = m_categoryParams[m_selectedCategoryId].m_items[0];
					}
					// 画面内の移動に伴いSEを鳴らさないように（ポップアップ表示時の誤SE再生を防止）する
					m_skipCursorSeFlag = true;
					// ポップアップ直前で設定していた項目を選択する
					m_currentItem.EventSelect();
				}
				else if (SingletonMonoBehaviour<TemporaryData>.Instance.m_confirmStatus == TemporaryData.ConfirmStatus.YES)
				{
					// YES on the close popup discards the edits. SetChangeFlag has already written
					// some values (volumes, language, FOV, brightness, rendering) into OptionData
					// for live preview, so the saved data is reloaded and re-applied before
					// hiding.
					m_showConfirm = false;

					SingletonMonoBehaviour<OptionData>.Instance.LoadOptionData();
					SingletonMonoBehaviour<OptionData>.Instance.ApplyOptionData();
					_Hide();
				}
				else if (SingletonMonoBehaviour<TemporaryData>.Instance.m_confirmStatus == TemporaryData.ConfirmStatus.OK)
				{
					if (m_showKeyBind)
					{
						// コントローラーを切断した場合
						if (m_showConfirmPadDisconnect)
						{
							m_showConfirm = false;
							m_showConfirmPadDisconnect = false;
							// warningEnd = true reloads the saved bindings instead of saving,
							// dropping the edits made in this session.
							_CloseKeyBinding(m_keybindTempData.m_isController, true);
						}
						// キーが足りなかった場合
						else
						{
							m_showConfirm = false;
							// 画面内の移動に伴いSEを鳴らさないように（ポップアップ表示時の誤SE再生を防止）する
							m_skipCursorSeFlag = true;

							// 足りていないキーの設定にフォーカスする
							int bindTypeId = 0;
							if (m_keybindTempData.m_isController)
							{
								bindTypeId = 1;
							}
							// Only the first unassigned button is focused and scrolled to the
							// centre, because of the break.
							foreach (UIPartsKeyBindButton keyBindButton in m_keybindParams[bindTypeId].m_keybindButtons)
							{
								if (!keyBindButton.IsAssigned())
								{
									EventSystem.current.SetSelectedGameObject(keyBindButton.GetButton().gameObject);
									m_keybindParams[bindTypeId].m_keybindScrollRect.ScrollToCenteringMove(keyBindButton.gameObject, SCROLL_MOVE_TIME);
									break;
								}
							}
						}
					}
					else
					{
						// After the apply notice the screen stays open, and focus returns to the
						// item that was selected before.
						m_showConfirm = false;

						// カテゴリを戻した時にキャンセルが押され、m_currentItemがNullになる可能性があるため、１番目のアイテムを選択する
						if (m_currentItem == null)
						{
							m_currentItem = m_categoryParams[m_selectedCategoryId].m_items[0];
						}
						// 画面内の移動に伴いSEを鳴らさないように（ポップアップ表示時の誤SE再生を防止）する
						m_skipCursorSeFlag = true;
						// ポップアップ直前で設定していた項目を選択する
						m_currentItem.EventSelect();
					}
				}
			}
			else if (m_showKeyBind)
			{
				// 左クリックが離されたらインターバルを解除する
				if (m_leftClickInterval && (!Input.GetMouseButton(0)))
				{
					m_leftClickInterval = false;
				}

				// キーを初期化
				if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UIDefault"))
				{
					// Restores default maps only for the device type whose list is open. The
					// result is saved or discarded when the screen closes.
					_ResetToDefaultKeyBinding(m_keybindTempData.m_isController);
				}
				// キーバインド画面を閉じる
				else if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UICancel"))
				{
					// Closing is allowed only when every button in the open list reports
					// IsAssigned. Otherwise an error sound plays and a warning popup opens.
					if (_CheckAssignedAllKeys(m_keybindTempData.m_isController))
					{
						_CloseKeyBinding(m_keybindTempData.m_isController);
					}
					else
					{
						// 未割り当てのキーがある場合は警告を表示

						SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Error);
						m_showConfirm = true;
						// クリック時の判定を避けるためにYESOrNOではなくOKを使用
						UIConfirm.ConfirmParam param = new UIConfirm.ConfirmParam();
						// The OK answer is handled in Update's OK branch with m_showKeyBind true
						// and m_showConfirmPadDisconnect false, which focuses the first unassigned
						// key.
						param.m_type = UIConfirm.ConfirmType.OK;
						param.m_keepMouseCursorOk = true;
						param.m_keepShowingOk = false;
						SingletonMonoBehaviour<UIConfirm>.Instance.ShowConfirm(
							"SYS_CONFIRM_OPTION_WARNING",
							"SYS_CONFIRM_OPTION_NOT_ASSIGN",
							param,
							true,
							false,
							TextManager.TextCategory.System
							);
					}
				}
			}
			else if (m_nowFading == false)
			{
				// 選択可能な項目のみで上下のナビゲーションを設定する
				{
					// Up and down navigation is rebuilt every frame, so it follows the current
					// IsEnableSelected state of each item.
					if (m_selectedCategoryId >= 0)
					{
						// カテゴリを開いている場合
						for (int index = 0; index < m_categoryParams[m_selectedCategoryId].m_items.Length; index++)
						{
							// 選択できない項目は飛ばす
							UnityEngine.UI.Selectable selectableUp = null;
							UnityEngine.UI.Selectable selectableDown = null;
							int loopCount = 0;
							// Checks at most Length - 1 neighbours, so the item never links to
							// itself. For example, with 5 items at index 0, where item 4 is
							// disabled and item 3 is enabled, the search checks 4 and then 3, so
							// selectOnUp becomes item 3. If no other item is enabled, the link
							// stays null.
							while (loopCount < m_categoryParams[m_selectedCategoryId].m_items.Length - 1)
							{
								loopCount++;
								int nowIndex = index - loopCount;
								if (nowIndex < 0)
								{
									// Wraps backwards: from index 1, a step of 3 gives -2, which
									// becomes 3 for 5 items.
									nowIndex += m_categoryParams[m_selectedCategoryId].m_items.Length;
								}
								if (m_categoryParams[m_selectedCategoryId].m_items[nowIndex].IsEnableSelected())
								{
									selectableUp = m_categoryParams[m_selectedCategoryId].m_items[nowIndex].GetSelectable();
									break;
								}
							}

							loopCount = 0;
							while (loopCount < m_categoryParams[m_selectedCategoryId].m_items.Length - 1)
							{
								loopCount++;
								int nowIndex = index + loopCount;
								if (nowIndex >= m_categoryParams[m_selectedCategoryId].m_items.Length)
								{
									// Wraps forwards: from index 4, a step of 2 gives 6, which
									// becomes 1 for 5 items.
									nowIndex -= m_categoryParams[m_selectedCategoryId].m_items.Length;
								}
								if (m_categoryParams[m_selectedCategoryId].m_items[nowIndex].IsEnableSelected())
								{
									selectableDown = m_categoryParams[m_selectedCategoryId].m_items[nowIndex].GetSelectable();
									break;
								}
							}

							// Navigation is a struct, so it is copied, changed and assigned back.
							// Otherwise the change would not reach the Selectable.
							UnityEngine.UI.Navigation nav = m_categoryParams[m_selectedCategoryId].m_items[index].GetSelectable().navigation;
							nav.selectOnUp = selectableUp;
							nav.selectOnDown = selectableDown;
							m_categoryParams[m_selectedCategoryId].m_items[index].GetSelectable().navigation = nav;
						}
					}
				}

				// カテゴリ切り替え
				if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UIPrevTab"))
				{
					// The id can drop to -1 or reach Length. DecideCategory wraps it to the last
					// or first tab.
					DecideCategory(m_selectedCategoryId - 1);
				}
				else if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UINextTab"))
				{
					DecideCategory(m_selectedCategoryId + 1);
				}
				// 反映
				else if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UIApply"))
				{
					_Apply();
				}
				// 初期値に戻す
				else if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UIDefault"))
				{
					// Only the items of the open category are reset.
					_ResetToDefault();
				}
				// 閉じる
				else if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UICancel"))
				{
					SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cancel);
					
					// 値に変更がある場合、確認を出す
					if (m_isChange)
					{
						m_showConfirm = true;
						UIConfirm.ConfirmParam param = new UIConfirm.ConfirmParam();
						param.m_type = UIConfirm.ConfirmType.YesOrNo;
						param.m_keepMouseCursorNo = true;
						param.m_keepMouseCursorYes = true;
						param.m_keepShowingNo = false;
						param.m_keepShowingYes = false;
						SingletonMonoBehaviour<UIConfirm>.Instance.ShowConfirm(
							"",
							"SYS_CONFIRM_OPTION_CLOSE",
							param,
							true,
							false,
							TextManager.TextCategory.System
							);
					}
					else
					{
						// With no edits, the screen fades out straight away.
						_Hide();
					}
				}
			}
		}
	}

	//---------------------------------------------
	// Method
	//---------------------------------------------

	public void Show(float posX = 0)
	{
		// Player and camera locks stay set while the screen is open. _HideEnd releases them.
		SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
		SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);

		// 表示位置を調整する
		m_baseObj.SetLocalPositionX(posX);

		// Sets m_isInit first, so item callbacks fired while stored values are loaded do not count
		// as edits.
		_UpdateOptionItems();

		m_canvas.SetActive(true);
		// Blocks the normal input branch of Update until _ShowEnd clears it.
		m_nowFading = true;

		// 非表示状態でアイテムをスクロールするとスクロール位置がおかしくなるため、
		// 先にDecideCategoryを内部で呼んでいる_ShowEndへ処理を移動させた
		m_canvasGroup.DOFade(1, m_fadeTime)
			.SetUpdate(true)
			.OnComplete(_ShowEnd);

		IsShowing = true;
		// Both flags are consumed when _ShowEnd calls DecideCategory(0). The tab sound and the
		// cursor sound of the first item selection are both skipped.
		m_skipCursorSeFlag = true;
		m_skipCursorSeFlagTab = true;	// カテゴリ設定でSEが2回鳴らないように
		// Re-enables Update, which Init had turned off.
		enabled = true;
	}

	/// <summary>
	/// Runs when the show fade completes. Only from here on are tab buttons usable and normal input
	/// read.
	/// </summary>
	private void _ShowEnd()
	{
		SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor(true);
		m_nowFading = false;
		m_isInit = false;
		m_isChange = false;

		// ボタンの入力受付を許可
		foreach (CategoryParam categoryParam in m_categoryParams)
		{
			categoryParam.m_categoryButton.interactable = true;
		}

		// Opens the first tab. This works because Init left m_selectedCategoryId at -1.
		DecideCategory(0);
	}

	/// <summary>
	/// Starts the close fade. IsShowing stays true until _HideEnd calls Init. Until then
	/// m_nowFading keeps the normal input branch idle.
	/// </summary>
	private void _Hide()
	{
		m_nowFading = true;

		// ボタンの入力受付を禁止
		foreach (CategoryParam categoryParam in m_categoryParams)
		{
			categoryParam.m_categoryButton.interactable = false;
		}

		m_canvasGroup.DOFade(0, m_fadeTime)
			.SetUpdate(true)
			.OnComplete(_HideEnd);
	}

	/// <summary>
	/// Runs when the hide fade completes. It releases the control locks and resets every field
	/// through Init.
	/// </summary>
	private void _HideEnd()
	{
		SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);
		SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);

		// オプションを閉じた際の座標を調整する
		m_baseObj.SetLocalPositionX(0);

		Init();
	}

	/// <summary>
	/// Fires EventSelect again on the remembered item. The UnityEngine.Object bool conversion also
	/// treats a destroyed item as absent.
	/// </summary>
	public void DeselectCategory()
	{
		if (m_currentItem)
		{
			m_currentItem.EventSelect();
		}
	}

	/// <summary>
	/// Any negative id wraps to the last tab, and any id at or above the count wraps to 0. For
	/// example, with 4 tabs, 5 becomes 0 and -3 becomes 3. The comparison with the current id
	/// happens before wrapping.
	/// </summary>
	public void DecideCategory(int id)
	{
		// 選択中のカテゴリを触ったときは処理しない
		if (m_selectedCategoryId == id)
		{
			return;
		}

		// Consumes the tab flag set by Show, so only the first tab selection after opening is
		// silent.
		if (m_skipCursorSeFlagTab)
		{
			m_skipCursorSeFlagTab = false;
		}
		else
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
		}


		if (id < 0)
		{
			// カテゴリが０を未満になったら、最後のカテゴリを表示する
			id = m_categoryParams.Length - 1;
		}
		else if (id >= m_categoryParams.Length)
		{
			// カテゴリが最後を超えたら、最初のカテゴリを表示する
			id = 0;
		}

		m_selectedCategoryId = id;
		// Every tab is restyled on each call. Its tweens are killed first, so rapid switching
		// cannot leave two tweens working on the same target.
		for (int categoryId = 0; categoryId < m_categoryParams.Length; categoryId++)
		{
			DOTween.Kill(m_categoryParams[categoryId].m_categoryBar);
			DOTween.Kill(m_categoryParams[categoryId].m_categoryButtonCanvasGroup);
			DOTween.Kill(m_categoryParams[categoryId].m_categoryTextCanvasGroup);
			DOTween.Kill(m_categoryParams[categoryId].m_categoryText);

			if (categoryId == id)
			{
				// カテゴリボタン
				{
					ColorBlock cb;
					cb = new ColorBlock();
					cb.normalColor = Color.white;
					cb.highlightedColor = Color.white;
					cb.pressedColor = Color.white;
					cb.selectedColor = Color.white;
					cb.disabledColor = Color.white;
					cb.colorMultiplier = 1;
					cb.fadeDuration = SCROLL_MOVE_TIME;
					m_categoryParams[categoryId].m_categoryButton.colors = cb;
				}

				m_categoryParams[categoryId].m_categoryImage.sprite = m_categoryImageSelect;
				m_categoryParams[categoryId].m_categoryText.DOFontSize(CATEGORY_TEXT_SIZE_SELECT, SCROLL_MOVE_TIME).SetEase(Ease.OutQuad).SetUpdate(true);
				// The underline bar grows over 0.5 seconds, while the other tab transitions take
				// SCROLL_MOVE_TIME.
				m_categoryParams[categoryId].m_categoryBar.DOScaleX(1.0f, 0.5f).SetEase(Ease.OutQuad).SetUpdate(true);
				m_categoryParams[categoryId].m_categoryButtonCanvasGroup.DOFade(1f, SCROLL_MOVE_TIME).SetUpdate(true);
				m_categoryParams[categoryId].m_categoryTextCanvasGroup.DOFade(1f, SCROLL_MOVE_TIME).SetUpdate(true);
				m_categoryParams[categoryId].m_categoryObj.SetActive(true);

				// 先頭アイテムを選択し、先頭までスクロールする
				m_currentItem = m_categoryParams[categoryId].m_items[0];
				m_currentItem.EventSelect();
				// Centres instantly, with no animation, unlike the ScrollToCenteringMove calls
				// used during navigation.
				m_categoryParams[categoryId].m_scrollRect.ScrollToCentering(m_categoryParams[categoryId].m_items[0].gameObject);
			}
			else
			{
				// カテゴリボタン
				{
					ColorBlock cb;
					cb = new ColorBlock();
					cb.normalColor = Color.gray;
					cb.highlightedColor = new Color(CATEGORY_BUTTON_ALPHA, CATEGORY_BUTTON_ALPHA, CATEGORY_BUTTON_ALPHA, 1);
					cb.pressedColor = Color.white;
					cb.selectedColor = new Color(CATEGORY_BUTTON_ALPHA, CATEGORY_BUTTON_ALPHA, CATEGORY_BUTTON_ALPHA, 1);
					cb.normalColor = Color.gray;
					cb.disabledColor = Color.gray;
					cb.colorMultiplier = 1;
					cb.fadeDuration = SCROLL_MOVE_TIME;
					m_categoryParams[categoryId].m_categoryButton.colors = cb;
				}

				m_categoryParams[categoryId].m_categoryImage.sprite = m_categoryImageDeselect;
				m_categoryParams[categoryId].m_categoryText.DOFontSize(CATEGORY_TEXT_SIZE_DESELECT, SCROLL_MOVE_TIME).SetEase(Ease.OutQuad).SetUpdate(true);
				m_categoryParams[categoryId].m_categoryBar.DOScaleX(0, 0.5f).SetEase(Ease.OutQuad).SetUpdate(true);
				m_categoryParams[categoryId].m_categoryButtonCanvasGroup.DOFade(CATEGORY_BUTTON_ALPHA, SCROLL_MOVE_TIME).SetUpdate(true);
				m_categoryParams[categoryId].m_categoryTextCanvasGroup.DOFade(CATEGORY_TEXT_ALPHA, SCROLL_MOVE_TIME).SetUpdate(true);
				// Hides the content of every other tab, so only one category's items are active at
				// a time.
				m_categoryParams[categoryId].m_categoryObj.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Copies OptionData into the items. Bools become 1 or 0 and enums are cast to int. Items of
	/// types without a case keep their current value.
	/// </summary>
	private void _UpdateOptionItems()
	{
		m_isInit = true;
		for (int categoryId = 0; categoryId < m_categoryParams.Length; categoryId++)
		{
			foreach (UIPartsOptionItem item in m_categoryParams[categoryId].m_items)
			{
				switch (item.GetItemType())
				{
					case OptionItemType.TextLanguage:
						item.SetValue((int)SingletonMonoBehaviour<OptionData>.Instance.m_textLanguage);
						break;
					case OptionItemType.SubtitleTextSize:
						item.SetValue((int)SingletonMonoBehaviour<OptionData>.Instance.m_subtitleTextSize);
						break;
					case OptionItemType.SubtitleBackground:
						// For example, a stored true becomes 1 and false becomes 0. _Apply reads
						// the value back as true only when it is exactly 1.
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_subtitleBackground ? 1 : 0);
						break;
					case OptionItemType.CameraWobble:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_cameraShakeStrength);
						break;
					case OptionItemType.EventCameraWobble:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_enableEventCameraShake ? 1 : 0);
						break;
					case OptionItemType.CenterDot:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_enableCenterDot ? 1 : 0);
						break;
					case OptionItemType.RunType:
						item.SetValue((int)SingletonMonoBehaviour<OptionData>.Instance.m_runInputType);
						break;
					case OptionItemType.CrouchType:
						item.SetValue((int)SingletonMonoBehaviour<OptionData>.Instance.m_crouchInputType);
						break;
					case OptionItemType.InvertCamera:
						item.SetValue((int)SingletonMonoBehaviour<OptionData>.Instance.m_cameraInvertType);
						break;
					case OptionItemType.CameraSensitivityMouse:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_cameraSensitivityMouse);
						break;
					case OptionItemType.CameraSensitivityPad:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_cameraSensitivityController);
						break;
					case OptionItemType.ControllerVibration:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_enableVibration ? 1 : 0);
						break;
					case OptionItemType.MasterVolume:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_masterVolume);
						break;
					case OptionItemType.VoiceVolume:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_voiceVolume);
						break;
					case OptionItemType.BgmVolume:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_bgmVolume);
						break;
					case OptionItemType.SeVolume:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_soundEffectsVolume);
						break;
					case OptionItemType.SystemSeVolume:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_systemSoundEffectsVolume);
						break;
					case OptionItemType.MuteLisencedMusic:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_muteLisencedMusic ? 1 : 0);
						break;
					case OptionItemType.Resolution:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_screenResolution);
						break;
					case OptionItemType.FullScreen:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_fullscreen ? 1 : 0);
						break;
					case OptionItemType.FieldOfView:
						item.SetValue((int)SingletonMonoBehaviour<OptionData>.Instance.m_cameraFieldOfView);
						break;
					case OptionItemType.VSync:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_vsync ? 1 : 0);
						break;
					case OptionItemType.Brightness:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_brightness);
						break;
					case OptionItemType.FpsLimit:
						item.SetValue((int)SingletonMonoBehaviour<OptionData>.Instance.m_fpsLimit);
						break;
					case OptionItemType.DynamicResolution:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_dynamicResolution ? 1 : 0);
						break;
					case OptionItemType.RenderingQuality:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_renderingQuality);
						break;
					case OptionItemType.TextureQuality:
						item.SetValue((int)SingletonMonoBehaviour<OptionData>.Instance.m_textureQuality);
						break;
					case OptionItemType.TextureFiltering:
						item.SetValue((int)SingletonMonoBehaviour<OptionData>.Instance.m_textureFiltering);
						break;
					case OptionItemType.AntiAliasing:
						item.SetValue((int)SingletonMonoBehaviour<OptionData>.Instance.m_antialiasingType);
						break;
					case OptionItemType.ShadowQuality:
						item.SetValue((int)SingletonMonoBehaviour<OptionData>.Instance.m_shadowQuality);
						break;
					case OptionItemType.ContactShadowQuality:
						item.SetValue((int)SingletonMonoBehaviour<OptionData>.Instance.m_contactShadowQuality);
						break;
					case OptionItemType.AmbientOcclusionQuality:
						item.SetValue((int)SingletonMonoBehaviour<OptionData>.Instance.m_ambientOcclusionQuality);
						break;
					case OptionItemType.BloomQuality:
						item.SetValue((int)SingletonMonoBehaviour<OptionData>.Instance.m_bloomQuality);
						break;
					case OptionItemType.VolumeLight:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_volumeLight ? 1 : 0);
						break;
					case OptionItemType.MotionBlur:
						item.SetValue(SingletonMonoBehaviour<OptionData>.Instance.m_motionBlur ? 1 : 0);
						break;
				}
			}
		}
	}

	/// <summary>
	/// The cursor sound plays only when the flag is not pending and the item differs from the
	/// current one. Only the open category is searched. If selectItem is not in it, m_currentItem
	/// stays the same and every item is deselected.
	/// </summary>
	public void SelectOptionItem(UIPartsOptionItem selectItem)
	{
		if (m_skipCursorSeFlag)
		{
			m_skipCursorSeFlag = false;
		}
		else if (selectItem != m_currentItem)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
		}

		foreach (UIPartsOptionItem item in m_categoryParams[m_selectedCategoryId].m_items)
		{
			if (item == selectItem)
			{
				m_currentItem = selectItem;
				// The description shows the system text for the item's label key.
				_SetDescriptionText(m_currentItem.GetDescriptionLabel());
			}
			else
			{
				item.Deselect();
			}
		}
	}

	/// <summary>
	/// Writes every item of every category to OptionData, not only the edited ones, reversing the
	/// mapping in _UpdateOptionItems.
	/// </summary>
	private void _Apply()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);

		for (int categoryId = 0; categoryId < m_categoryParams.Length; categoryId++)
		{
			foreach (UIPartsOptionItem item in m_categoryParams[categoryId].m_items)
			{
				switch (item.GetItemType())
				{
					case OptionItemType.TextLanguage:
						SingletonMonoBehaviour<OptionData>.Instance.m_textLanguage = (OptionData.Languages)item.GetValue();
						break;
					case OptionItemType.SubtitleTextSize:
						SingletonMonoBehaviour<OptionData>.Instance.m_subtitleTextSize = (OptionData.SubtitleTextSize)item.GetValue();
						break;
					case OptionItemType.SubtitleBackground:
						// Any value other than 1 is stored as false.
						SingletonMonoBehaviour<OptionData>.Instance.m_subtitleBackground = item.GetValue() == 1;
						break;
					case OptionItemType.CameraWobble:
						SingletonMonoBehaviour<OptionData>.Instance.m_cameraShakeStrength = item.GetValue();
						break;
					case OptionItemType.EventCameraWobble:
						SingletonMonoBehaviour<OptionData>.Instance.m_enableEventCameraShake = item.GetValue() == 1;
						break;
					case OptionItemType.CenterDot:
						SingletonMonoBehaviour<OptionData>.Instance.m_enableCenterDot = item.GetValue() == 1;
						break;
					case OptionItemType.RunType:
						SingletonMonoBehaviour<OptionData>.Instance.m_runInputType = (OptionData.RunInputType)item.GetValue();
						break;
					case OptionItemType.CrouchType:
						SingletonMonoBehaviour<OptionData>.Instance.m_crouchInputType = (OptionData.CrouchInputType)item.GetValue();
						break;
					case OptionItemType.InvertCamera:
						SingletonMonoBehaviour<OptionData>.Instance.m_cameraInvertType = (OptionData.CameraInvertType)item.GetValue();
						break;
					case OptionItemType.CameraSensitivityMouse:
						SingletonMonoBehaviour<OptionData>.Instance.m_cameraSensitivityMouse = item.GetValue();
						break;
					case OptionItemType.CameraSensitivityPad:
						SingletonMonoBehaviour<OptionData>.Instance.m_cameraSensitivityController = item.GetValue();
						break;
					case OptionItemType.ControllerVibration:
						SingletonMonoBehaviour<OptionData>.Instance.m_enableVibration = item.GetValue() == 1;
						break;
					case OptionItemType.MasterVolume:
						SingletonMonoBehaviour<OptionData>.Instance.m_masterVolume = item.GetValue();
						break;
					case OptionItemType.VoiceVolume:
						SingletonMonoBehaviour<OptionData>.Instance.m_voiceVolume = item.GetValue();
						break;
					case OptionItemType.BgmVolume:
						SingletonMonoBehaviour<OptionData>.Instance.m_bgmVolume = item.GetValue();
						break;
					case OptionItemType.SeVolume:
						SingletonMonoBehaviour<OptionData>.Instance.m_soundEffectsVolume = item.GetValue();
						break;
					case OptionItemType.SystemSeVolume:
						SingletonMonoBehaviour<OptionData>.Instance.m_systemSoundEffectsVolume = item.GetValue();
						break;
					case OptionItemType.MuteLisencedMusic:
						SingletonMonoBehaviour<OptionData>.Instance.m_muteLisencedMusic = item.GetValue() == 1;
						break;
					case OptionItemType.Resolution:
						SingletonMonoBehaviour<OptionData>.Instance.m_screenResolution = item.GetValue();
						break;
					case OptionItemType.FullScreen:
						SingletonMonoBehaviour<OptionData>.Instance.m_fullscreen = item.GetValue() == 1;
						break;
					case OptionItemType.FieldOfView:
						SingletonMonoBehaviour<OptionData>.Instance.m_cameraFieldOfView = (OptionData.CameraFovType)item.GetValue();
						break;
					case OptionItemType.VSync:
						SingletonMonoBehaviour<OptionData>.Instance.m_vsync = item.GetValue() == 1;
						break;
					case OptionItemType.Brightness:
						SingletonMonoBehaviour<OptionData>.Instance.m_brightness = item.GetValue();
						break;
					case OptionItemType.FpsLimit:
						SingletonMonoBehaviour<OptionData>.Instance.m_fpsLimit = (OptionData.FpsLimit)item.GetValue();
						break;
					case OptionItemType.DynamicResolution:
						SingletonMonoBehaviour<OptionData>.Instance.m_dynamicResolution = item.GetValue() == 1;
						break;
					case OptionItemType.RenderingQuality:
						SingletonMonoBehaviour<OptionData>.Instance.m_renderingQuality = item.GetValue();
						break;
					case OptionItemType.TextureQuality:
						SingletonMonoBehaviour<OptionData>.Instance.m_textureQuality = (OptionData.TextureQuality)item.GetValue();
						break;
					case OptionItemType.TextureFiltering:
						SingletonMonoBehaviour<OptionData>.Instance.m_textureFiltering = (OptionData.TextureFiltering)item.GetValue();
						break;
					case OptionItemType.AntiAliasing:
						SingletonMonoBehaviour<OptionData>.Instance.m_antialiasingType = (OptionData.AntialiasingType)item.GetValue();
						break;
					case OptionItemType.ShadowQuality:
						SingletonMonoBehaviour<OptionData>.Instance.m_shadowQuality = (OptionData.ShadowQuality)item.GetValue();
						break;
					case OptionItemType.ContactShadowQuality:
						SingletonMonoBehaviour<OptionData>.Instance.m_contactShadowQuality = (OptionData.ContactShadowQuality)item.GetValue();
						break;
					case OptionItemType.AmbientOcclusionQuality:
						SingletonMonoBehaviour<OptionData>.Instance.m_ambientOcclusionQuality = (OptionData.AmbientOcclusionQuality)item.GetValue();
						break;
					case OptionItemType.BloomQuality:
						SingletonMonoBehaviour<OptionData>.Instance.m_bloomQuality = (OptionData.BloomQuality)item.GetValue();
						break;
					case OptionItemType.VolumeLight:
						SingletonMonoBehaviour<OptionData>.Instance.m_volumeLight = item.GetValue() == 1;
						break;
					case OptionItemType.MotionBlur:
						SingletonMonoBehaviour<OptionData>.Instance.m_motionBlur = item.GetValue() == 1;
						break;
				}
			}
		}

		// Saving and the save icon happen only when an edit was made. ApplyOptionData below runs
		// in every case.
		if (m_isChange)
		{
			m_isChange = false;
			// セーブアイコンを点滅させる
			SingletonMonoBehaviour<UISaveIcon>.Instance.ShowSavingIcon();
			// オプション設定をセーブデータに保存
			SingletonMonoBehaviour<OptionData>.Instance.SaveOptionData();
		}

		// オプション設定を再適応する
		SingletonMonoBehaviour<OptionData>.Instance.ApplyOptionData();

		// Opens the apply notice. Its OK is handled in Update's non-key-binding OK branch, which
		// keeps the screen open and restores focus.
		m_showConfirm = true;
		// クリック時の判定を避けるためにYESOrNOではなくOKを使用
		UIConfirm.ConfirmParam param = new UIConfirm.ConfirmParam();
		param.m_type = UIConfirm.ConfirmType.OK;
		param.m_keepMouseCursorOk = true;
		param.m_keepShowingOk = false;
		SingletonMonoBehaviour<UIConfirm>.Instance.ShowConfirm(
			"",
			"SYS_CONFIRM_OPTION_APPLY",
			param,
			true,
			false,
			TextManager.TextCategory.System
			);
	}

	/// <summary>
	/// Only items whose GetDefaultValue is 0 or greater are reset. A negative default leaves the
	/// item as it is.
	/// </summary>
	private void _ResetToDefault()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);

		m_resetToDefaultFlag = true;
		foreach (UIPartsOptionItem item in m_categoryParams[m_selectedCategoryId].m_items)
		{
			int defaultValue = item.GetDefaultValue();
			if (defaultValue >= 0)
			{
				// Set before each write, so a resulting SetChangeFlag call consumes it and stays
				// silent.
				m_skipCursorSeFlag = true;
				item.SetValue(defaultValue);
			}
		}
		// Clears both flags in case the last write did not consume the sound flag.
		m_skipCursorSeFlag = false;
		m_resetToDefaultFlag = false;
	}

	/// <summary>
	/// Called on item value changes. While m_isInit is set, the call is ignored. Some types take
	/// effect at once by writing OptionData and applying it for preview; the rest wait for _Apply.
	/// Because of these live writes, Update's YES branch reloads the saved data.
	/// </summary>
	public void SetChangeFlag(UIPartsOptionItem item)
	{
		if (m_isInit)
		{
			return;
		}

		if (m_skipCursorSeFlag)
		{
			m_skipCursorSeFlag = false;
		}
		else
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
		}

		m_isChange = true;
		OptionItemType type = item.GetItemType();
		// A language change updates the locale at once and refreshes the description and the text
		// of every item in every category.
		if (type == OptionItemType.TextLanguage)
		{
			SingletonMonoBehaviour<OptionData>.Instance.m_textLanguage = (OptionData.Languages)item.GetValue();
			SingletonMonoBehaviour<TextManager>.Instance.UpdateLocale();
			_SetDescriptionText(item.GetDescriptionLabel());

			// 全カテゴリのテキストを更新する
			for (int categoryId = 0; categoryId < m_categoryParams.Length; categoryId++)
			{
				foreach (UIPartsOptionItem categoryItem in m_categoryParams[categoryId].m_items)
				{
					categoryItem.UpdateText();
				}
			}
		}
		else if (type == OptionItemType.ControllerVibration)
		{
			// Plays a short vibration of 0.5 strength for 0.2 seconds on both motors. It plays
			// only when the user switches vibration on, not during _ResetToDefault.
			if (m_resetToDefaultFlag == false && item.GetValue() == 1)
			{
				SingletonMonoBehaviour<NsInputManager>.Instance.PlayVibration(0.5f, 0.2f, NsInputManager.VibrationMotorType.BOTH);
			}
		}
		else if (type == OptionItemType.MasterVolume)
		{
			// Every volume case writes the new value and then refreshes the mixer, so the change
			// can be heard before applying.
			SingletonMonoBehaviour<OptionData>.Instance.m_masterVolume = item.GetValue();
			SingletonMonoBehaviour<AudioManager>.Instance.UpdateAudioMixerVolume();
		}
		else if (type == OptionItemType.VoiceVolume)
		{
			SingletonMonoBehaviour<OptionData>.Instance.m_voiceVolume = item.GetValue();
			SingletonMonoBehaviour<AudioManager>.Instance.UpdateAudioMixerVolume();
		}
		else if (type == OptionItemType.BgmVolume)
		{
			SingletonMonoBehaviour<OptionData>.Instance.m_bgmVolume = item.GetValue();
			SingletonMonoBehaviour<AudioManager>.Instance.UpdateAudioMixerVolume();
		}
		else if (type == OptionItemType.SeVolume)
		{
			SingletonMonoBehaviour<OptionData>.Instance.m_soundEffectsVolume = item.GetValue();
			SingletonMonoBehaviour<AudioManager>.Instance.UpdateAudioMixerVolume();
		}
		else if (type == OptionItemType.SystemSeVolume)
		{
			SingletonMonoBehaviour<OptionData>.Instance.m_systemSoundEffectsVolume = item.GetValue();
			SingletonMonoBehaviour<AudioManager>.Instance.UpdateAudioMixerVolume();
		}
		else if (type == OptionItemType.FieldOfView)
		{
			SingletonMonoBehaviour<OptionData>.Instance.m_cameraFieldOfView = (OptionData.CameraFovType)item.GetValue();
			SingletonMonoBehaviour<OptionData>.Instance.ApplyCameraFov();
		}
		else if (type == OptionItemType.Brightness)
		{
			SingletonMonoBehaviour<OptionData>.Instance.m_brightness = item.GetValue();
			SingletonMonoBehaviour<OptionData>.Instance.ApplyBrightness();
		}
		else if (type == OptionItemType.VSync)
		{
			SingletonMonoBehaviour<OptionData>.Instance.m_vsync = item.GetValue() == 1;
			SingletonMonoBehaviour<OptionData>.Instance.ApplyRenderingQuality();
		}
		else if (type == OptionItemType.FpsLimit)
		{
			SingletonMonoBehaviour<OptionData>.Instance.m_fpsLimit = (OptionData.FpsLimit)item.GetValue();

			// フレームレートが無制限になると垂直同期を使用できないため、垂直同期のフラグを変更する
			if (item.GetValue() == (int)OptionData.FpsLimit.FPS_UNLIMITED)
			{
				SingletonMonoBehaviour<OptionData>.Instance.ApplyRenderingQuality();
			}
		}
		else if (type == OptionItemType.DynamicResolution)
		{
			SingletonMonoBehaviour<OptionData>.Instance.m_dynamicResolution = item.GetValue() == 1;

			// 動的解像度をOFFにした場合はレンダリング設定を再適用する
			if (item.GetValue() == 0)
			{
				SingletonMonoBehaviour<OptionData>.Instance.ApplyRenderingQuality();
			}
		}
		else if (type == OptionItemType.RenderingQuality)
		{
			SingletonMonoBehaviour<OptionData>.Instance.m_renderingQuality = item.GetValue();
			SingletonMonoBehaviour<OptionData>.Instance.ApplyRenderingQuality();
		}
	}

	/// <summary>
	/// Records a pending scroll in the open category without playing a sound, unlike the mouse and
	/// pad variants below.
	/// </summary>
	public void SetCursorMoveObjCategory(GameObject obj)
	{
		m_cursorMoveType = CursorMoveType.Category;
		m_cursorMoveObj = obj;
	}

	/// <summary>
	/// Records a pending scroll in key binding list 0 and plays the cursor sound unless the skip
	/// flag is pending.
	/// </summary>
	public void SetCursorMoveObjMouse(GameObject obj)
	{
		if (m_skipCursorSeFlag)
		{
			m_skipCursorSeFlag = false;
		}
		else
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
		}


		m_cursorMoveType = CursorMoveType.KeyboardAndMouse;
		m_cursorMoveObj = obj;
	}

	/// <summary>
	/// Records a pending scroll in key binding list 1, with the same sound rule as the mouse
	/// variant.
	/// </summary>
	public void SetCursorMoveObjPad(GameObject obj)
	{
		if (m_skipCursorSeFlag)
		{
			m_skipCursorSeFlag = false;
		}
		else
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
		}

		m_cursorMoveType = CursorMoveType.Pad;
		m_cursorMoveObj = obj;
	}

	/// <summary>
	/// Performs the pending scroll once with a SCROLL_MOVE_TIME animation and then clears it. The
	/// Category case needs m_selectedCategoryId to be a valid index.
	/// </summary>
	public void CursorMove()
	{
		if (m_cursorMoveObj)
		{
			switch (m_cursorMoveType)
			{
				case CursorMoveType.Category:
					m_categoryParams[m_selectedCategoryId].m_scrollRect.ScrollToCenteringMove(m_cursorMoveObj, SCROLL_MOVE_TIME);
					break;
				case CursorMoveType.KeyboardAndMouse:
					m_keybindParams[0].m_keybindScrollRect.ScrollToCenteringMove(m_cursorMoveObj, SCROLL_MOVE_TIME);
					break;
				case CursorMoveType.Pad:
					m_keybindParams[1].m_keybindScrollRect.ScrollToCenteringMove(m_cursorMoveObj, SCROLL_MOVE_TIME);
					break;
			}
			m_cursorMoveObj = null;
		}
	}

	/// <summary>
	/// Returns true only when the item value is exactly 1.
	/// </summary>
	public bool IsEnabledVSync()
	{
		if (m_vSyncItem.GetValue() != 1) return false;
		return true;
	}
	public bool IsFpsUnlimited()
	{
		// Compares against the int value of FPS_UNLIMITED, matching how _UpdateOptionItems and
		// _Apply cast the enum.
		if (m_fpsLimitItem.GetValue() != (int)OptionData.FpsLimit.FPS_UNLIMITED) return false;
		return true;
	}
	public bool IsEnabledDynamicResolution()
	{
		if (m_dynamicResolutionItem.GetValue() != 1) return false;
		return true;
	}


	/// <summary>
	/// Looks up the key in the System text category before displaying it.
	/// </summary>
	private void _SetDescriptionText(string keyLabel)
	{
		m_descriptionText.SetText(SingletonMonoBehaviour<TextManager>.Instance.GetText(TextManager.TextCategory.System, keyLabel));
	}

	/// <summary>
	/// Switches to the key binding screen: it hides the tabs, the description and category 1, and
	/// swaps the guides. From then on Update routes input to the key binding branch. isController
	/// is stored for use when closing and in the callbacks.
	/// </summary>
	public void OpenKeyBinding(bool isController)
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);

		// The selection of the first key button below then plays no cursor sound.
		m_skipCursorSeFlag = true;
		m_showKeyBind = true;
		m_keybindTempData.m_isController = isController;
		m_tabObj.SetActive(false);
		m_descriptionObj.SetActive(false);
		m_categoryParams[1].m_categoryObj.SetActive(false);
		m_controlGuideNormal.SetActive(false);
		m_controlGuideKeyBind.SetActive(true);
		if (isController)
		{
			// 全てのキーバインドボタンを初期化しておく(他のキーを変更した結果、表示が切り替わる可能性があるため)
			foreach (UIPartsKeyBindButton keyBindButton in m_keybindParams[1].m_keybindButtons)
			{
				// Refreshes every button on open, so each one reflects the current maps.
				keyBindButton.Init();
			}

			m_keybindParams[1].m_keybindObj.SetActive(true);

			EventSystem.current.SetSelectedGameObject(m_keybindParams[1].m_keybindButtons[0].GetButton().gameObject);
			m_keybindParams[1].m_keybindScrollRect.ScrollToCentering(m_keybindParams[1].m_keybindButtons[0].gameObject);
		}
		else
		{
			// 全てのキーバインドボタンを初期化しておく(他のキーを変更した結果、表示が切り替わる可能性があるため)
			foreach (UIPartsKeyBindButton keyBindButton in m_keybindParams[0].m_keybindButtons)
			{
				keyBindButton.Init();
			}

			m_keybindParams[0].m_keybindObj.SetActive(true);

			EventSystem.current.SetSelectedGameObject(m_keybindParams[0].m_keybindButtons[0].GetButton().gameObject);
			m_keybindParams[0].m_keybindScrollRect.ScrollToCentering(m_keybindParams[0].m_keybindButtons[0].gameObject);
		}
	}

	/// <summary>
	/// A normal close saves the bindings. warningEnd reloads them from save instead. Both paths
	/// restore the normal layout and focus m_currentItem, or item 0 when it is null.
	/// </summary>
	private void _CloseKeyBinding(bool isController, bool warningEnd = false)
	{
		if (warningEnd)
		{
			SingletonMonoBehaviour<OptionData>.Instance.LoadKeyBindData();
		}
		else
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cancel);
			// セーブアイコンを点滅させる
			SingletonMonoBehaviour<UISaveIcon>.Instance.ShowSavingIcon();
			// キーバインド設定をセーブデータに保存
			SingletonMonoBehaviour<OptionData>.Instance.SaveKeyBindData();
		}

		m_showKeyBind = false;
		m_tabObj.SetActive(true);
		m_descriptionObj.SetActive(true);
		// Shows category 1 again, mirroring OpenKeyBinding, even if another tab was open before.
		m_categoryParams[1].m_categoryObj.SetActive(true);
		m_controlGuideNormal.SetActive(true);
		m_controlGuideKeyBind.SetActive(false);
		if (isController)
		{
			m_keybindParams[1].m_keybindObj.SetActive(false);
		}
		else
		{
			m_keybindParams[0].m_keybindObj.SetActive(false);
		}

		// キーバインドに入る前に有効になっていた設定項目を有効にする
		if (m_currentItem == null)
		{
			m_currentItem = m_categoryParams[m_selectedCategoryId].m_items[0];
		}
		m_skipCursorSeFlag = true;
		m_currentItem.EventSelect();
	}

	/// <summary>
	/// Returns true when every button in the list is assigned, which includes an empty list.
	/// </summary>
	private bool _CheckAssignedAllKeys(bool isController)
	{
		foreach (UIPartsKeyBindButton keyBindButton in m_keybindParams[isController ? 1 : 0].m_keybindButtons)
		{
			if (!keyBindButton.IsAssigned())
			{
				return false;
			}
		}
		return true;
	}

	// 指定したActionにキーバインドを行う
	public void BeginKeyBinding(UIPartsKeyBindButton bindButton, bool isController, int actionId, AxisRange axisRange, int actionElementMapToReplaceId)
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);
		// インプットを受け付けないようにする
		SingletonMonoBehaviour<NsInputManager>.Instance.GetPlayer().controllers.maps.SetMapsEnabled(false, "UI");
		m_keybindRaycastBlock.SetActive(true);

		if (isController)
		{
			// Uses the joystick map of the current controller id, under the "Default" category and
			// layout.
			ControllerMap controllerMap = SingletonMonoBehaviour<NsInputManager>.Instance.GetPlayer().controllers.maps.GetMap(ControllerType.Joystick, SingletonMonoBehaviour<NsInputManager>.Instance.GetCurrentControllerId(), "Default", "Default");
			ControllerMap controllerMap2 = null;

			m_keybindTempData.m_bindButton = bindButton;
			// On the controller path the stored map is null. OnInputMapped's cross-map delete runs
			// only for keyboard and mouse, so it is never needed here.
			m_keybindTempData.m_controllerMap = controllerMap2;
			// バインド操作に失敗した場合に使用
			m_keybindTempData.m_actionElementMapId = actionElementMapToReplaceId;

			StartCoroutine(WaitKeyBindingPad(actionId, axisRange, actionElementMapToReplaceId, controllerMap));
			return;
		}

		else
		{
			// マウスとキーボードで入力を分離しているため、それぞれ取得する
			ControllerMap keyboardControllerMap = SingletonMonoBehaviour<NsInputManager>.Instance.GetPlayer().controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default");
			ControllerMap mouseControllerMap = SingletonMonoBehaviour<NsInputManager>.Instance.GetPlayer().controllers.maps.GetMap(ControllerType.Mouse, 0, "Default", "Default");
			ControllerMap controllerMap = null;

			// 置き換え対象がキーボードとマウスのどちらのマップにあるかを調べる
			if (keyboardControllerMap.ContainsElementMap(actionElementMapToReplaceId))
			{
				controllerMap = keyboardControllerMap;
			}
			else if (mouseControllerMap.ContainsElementMap(actionElementMapToReplaceId))
			{
				controllerMap = mouseControllerMap;
			}
			else
			{
				controllerMap = null;
			}

			m_keybindTempData.m_bindButton = bindButton;
			m_keybindTempData.m_controllerMap = controllerMap;
			// バインド操作に失敗した場合に使用
			m_keybindTempData.m_actionElementMapId = actionElementMapToReplaceId;

			// Both the keyboard and mouse mappers are started, so the new binding may land in
			// either map.
			StartCoroutine(WaitKeyBindingMouse(actionId, axisRange, actionElementMapToReplaceId, keyboardControllerMap, mouseControllerMap));
		}
	}

	// キーボードとマウスの入力待ちをそれぞれ開始する
	private IEnumerator WaitKeyBindingMouse(int actionId, AxisRange axisRange, int actionElementMapToReplaceId, ControllerMap keyboardMap, ControllerMap mouseMap)
	{
		// オプション画面のスクロール移動に時間がかかるためカーソルを見やすくする変更
		yield return new WaitForSecondsRealtime(SCROLL_MOVE_TIME);

		// キーボードのマップが無い場合は停止扱いにする
		if (keyboardMap != null)
		{
			m_inputMapper_keyboard.Start(new InputMapper.Context
			{
				actionId = actionId,
				controllerMap = keyboardMap,
				actionRange = axisRange,
				actionElementMapToReplace = keyboardMap.GetElementMap(actionElementMapToReplaceId),
			});
		}
		else
		{
			OnStopped(null);
		}

		// マウスのマップが無い場合は停止扱いにする
		if (mouseMap != null)
		{
			m_inputMapper_mouse.Start(new InputMapper.Context
			{
				actionId = actionId,
				controllerMap = mouseMap,
				actionRange = axisRange,
				actionElementMapToReplace = mouseMap.GetElementMap(actionElementMapToReplaceId),
			});
		}
		else
		{
			OnStopped(null);
		}
	}

	// コントローラーの入力待ちを開始する
	private IEnumerator WaitKeyBindingPad(int actionId, AxisRange axisRange, int actionElementMapToReplaceId, ControllerMap padMap)
	{
		// オプション画面のスクロール移動に時間がかかるためカーソルを見やすくする変更
		yield return new WaitForSecondsRealtime(SCROLL_MOVE_TIME);

		// コントローラーのマップが無い場合は停止扱いにする
		if (padMap != null)
		{
			m_inputMapper_controller.Start(new InputMapper.Context
			{
				actionId = actionId,
				controllerMap = padMap,
				actionRange = axisRange,
				actionElementMapToReplace = padMap.GetElementMap(actionElementMapToReplaceId),
			});
		}
		else
		{
			OnStopped(null);
		}
	}

	/// <summary>
	/// Loads the default maps for the device type or types of the open list and refreshes the
	/// buttons. Nothing is saved here.
	/// </summary>
	private void _ResetToDefaultKeyBinding(bool isController)
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);

		if (isController)
		{
			SingletonMonoBehaviour<NsInputManager>.Instance.GetPlayer().controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
		}
		else
		{
			SingletonMonoBehaviour<NsInputManager>.Instance.GetPlayer().controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
			SingletonMonoBehaviour<NsInputManager>.Instance.GetPlayer().controllers.maps.LoadDefaultMaps(ControllerType.Mouse);
		}

		foreach (UIPartsKeyBindButton keyBindButton in m_keybindParams[isController ? 1 : 0].m_keybindButtons)
		{
			keyBindButton.Init();
		}
	}

	/// <summary>
	/// Handles the first successful mapping. It stops all three mappers so the other listener
	/// cannot also bind, and refreshes every button in the open list. Re-enabling UI input is left
	/// to OnStopped.
	/// </summary>
	private void OnInputMapped(InputMapper.InputMappedEventData data)
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Decide);

		// keyBindButton.Init()内でボタンカーソルのSEが鳴らないように
		m_skipCursorSeFlag = true;
		m_inputMapper_keyboard.Stop();
		m_inputMapper_mouse.Stop();
		m_inputMapper_controller.Stop();


		if (m_keybindTempData.m_isController)
		{
			foreach (UIPartsKeyBindButton keyBindButton in m_keybindParams[1].m_keybindButtons)
			{
				keyBindButton.Init();
			}
		}
		else
		{
			// 元とは別のマップに割り当てられた場合は、元のマップの割り当てを削除する
			if (m_keybindTempData.m_controllerMap != null && data.actionElementMap.controllerMap != m_keybindTempData.m_controllerMap)
			{
				m_keybindTempData.m_controllerMap.DeleteElementMap(m_keybindTempData.m_actionElementMapId);
			}

			foreach (UIPartsKeyBindButton keyBindButton in m_keybindParams[0].m_keybindButtons)
			{
				keyBindButton.Init();
			}
		}

		m_leftClickInterval = true;
	}

	/// <summary>
	/// Ends a session: it refreshes and refocuses the button being bound, re-enables the UI map and
	/// removes the raycast block. The data argument is ignored, so it is also called with null. It
	/// relies on m_bindButton having been set by BeginKeyBinding.
	/// </summary>
	private void OnStopped(InputMapper.StoppedEventData data)
	{
		m_keybindTempData.m_bindButton.Init();
		EventSystem.current.SetSelectedGameObject(m_keybindTempData.m_bindButton.GetButton().gameObject);
		SingletonMonoBehaviour<NsInputManager>.Instance.GetPlayer().controllers.maps.SetMapsEnabled(true, "UI");
		m_keybindRaycastBlock.SetActive(false);

		m_leftClickInterval = true;
	}

	/// <summary>
	/// マッピング可能な情報か
	/// </summary>
	private bool OnIsElementAllowed(ControllerPollingInfo info)
	{
		if (info.controllerType != ControllerType.Mouse)
		{
			if (info.controllerType == ControllerType.Keyboard)
			{
				if (!SingletonMonoBehaviour<NsInputManager>.Instance.IsExistButtonIconByIdentifierName(info.elementIdentifierName, NsInputManager.ControllerKind.MOUSE_KEYBOARD))
				{
					return false;
				}
			}
			else if (info.controllerType == ControllerType.Joystick)
			{
				if (!Mathf.Approximately(SingletonMonoBehaviour<NsInputManager>.Instance.GetAxis("MoveHorizontal"), 0f) ||
					!Mathf.Approximately(SingletonMonoBehaviour<NsInputManager>.Instance.GetAxis("MoveVertical"), 0f) ||
					!Mathf.Approximately(SingletonMonoBehaviour<NsInputManager>.Instance.GetAxis("CameraHorizontal"), 0f) ||
					!Mathf.Approximately(SingletonMonoBehaviour<NsInputManager>.Instance.GetAxis("CameraVertical"), 0f)
					)
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Checked elsewhere to know whether the mouse button from the last binding is still held.
	/// </summary>
	public bool IsLeftClickInterval()
	{
		return m_leftClickInterval;
	}

	/// <summary>
	/// Acts only while the controller key binding list is visible. It cancels an active controller
	/// listen and refreshes every button, so the labels follow the newly connected device.
	/// </summary>
	public void OnConnectController()
	{
		if (m_showKeyBind && m_keybindParams[1].m_keybindObj.activeInHierarchy)
		{
			if (m_inputMapper_controller.status == InputMapper.Status.Listening)
			{
				m_inputMapper_controller.Stop();
				OnStopped(null);
			}

			foreach (UIPartsKeyBindButton keyBindButton in m_keybindParams[1].m_keybindButtons)
			{
				keyBindButton.Init();
			}
		}
	}

	/// <summary>
	/// While the controller list is visible, it cancels an active listen and shows a warning. Its
	/// OK is handled in Update, which closes the screen with warningEnd, so unsaved controller
	/// bindings are reloaded from save.
	/// </summary>
	public void OnDisconnectController()
	{
		if (m_showKeyBind && m_keybindParams[1].m_keybindObj.activeInHierarchy)
		{
			if (m_inputMapper_controller.status == InputMapper.Status.Listening)
			{
				m_inputMapper_controller.Stop();
				OnStopped(null);
			}

			SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Error);
			m_showConfirm = true;
			m_showConfirmPadDisconnect = true;
			// クリック時の判定を避けるためにYESOrNOではなくOKを使用
			UIConfirm.ConfirmParam param = new UIConfirm.ConfirmParam();
			param.m_type = UIConfirm.ConfirmType.OK;
			param.m_keepMouseCursorOk = true;
			param.m_keepShowingOk = false;
			SingletonMonoBehaviour<UIConfirm>.Instance.ShowConfirm(
				"SYS_CONFIRM_OPTION_WARNING",
				"SYS_CONFIRM_OPTION_PAD_DISCONNECT",
				param,
				true,
				false,
				TextManager.TextCategory.System
				);
		}
	}

	/// <summary>
	/// 現在の透明度の値
	/// </summary>
	public float GetAlpha()
	{
		if (m_canvas.activeInHierarchy)
		{
			return m_canvasGroup.alpha;
		}
		return 0;
	}
}
