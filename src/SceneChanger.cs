/*
 * Runs every scene transition as one coroutine: ChangeScene moves to a named scene with a given
 * player pose, LoadGame restores a save slot, and ReturnToTitle goes back to the title scene. Each
 * public entry checks TemporaryData.m_isChangeScene and starts its coroutine. The coroutine locks
 * input, fades out, passes through the small loading scene to reset UI and free assets, and loads
 * the target asynchronously while a progress bar and dot animation show on this object's
 * CanvasGroup. It activates the scene only after the bar and any start SE finish, then places the
 * player and camera, fades back in and clears the flag. Update runs only while the loading icon is
 * shown.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

/// <summary>
/// Shared singleton; its coroutines run on this object, and TemporaryData.m_isChangeScene stays
/// true from a coroutine's first step until its fade-in ends.
/// </summary>
public class SceneChanger : SingletonMonoBehaviour<SceneChanger> {
    /// <summary>
    /// The three system switch IDs index SystemData.m_switches, which ReturnToTitle sets when it
    /// shows an unlock message.
    /// </summary>
    private const int CLEAR_SYSTEM_SWITCH_ID = 30;//クリア後再開始フラグ
    private const int BONUS_ITEM_A_SYSTEM_SWITCH_ID = 78;//アイテムボーナスAフラグ
    private const int UNLOCK_NIGHTMARE_SYSTEM_SWITCH_ID = 31;//ナイトメア解禁フラグ
    /// <summary>
    /// These index PlayerData.m_variables_int; the talisman range is inclusive, so a retry
    /// difficulty change rewrites nine entries, 25 through 33.
    /// </summary>
    private const int DIFFICULTY_VARIABLE_ID = 9;
    private const int TALISMAN_VARIABLE_ID_BEGIN = 25;//タリスマンの林檎
    private const int TALISMAN_VARIABLE_ID_END = 33;//プレイヤーのドーナツ
    /// <summary>
    /// Index into PlayerData.m_switches that allows the recovery item bonus after a retry;
    /// RECOVERY_ITEM_ID is the item that is granted.
    /// </summary>
    private const int BONUS_RECOVERY_ITEM_SWITCH_ID = 10;
    private const int RECOVERY_ITEM_ID = 2;
    private const float RETURN_TO_TITLE_FADE_TIME = 1.0f;
    /// <summary>
    /// Scene loaded synchronously between fade-out and the async load, so the old scene is gone
    /// before UI reset and asset unloading.
    /// </summary>
    private const string LOADING_SCENE_NAME = "sys_loading";
    private const string TITLE_SCENE_NAME = "00_test00_title";

    [Header("インジケータ進捗遷移時間")]
    [SerializeField] private float m_indicatorMoveTime;
    [Header("インジケータ完了後待機時間")]
    [SerializeField] private float m_indicatorWaitTime;
    [Header("点アイコンの表示間隔")]
    [SerializeField] private float m_dotIconInterval;
    [Header("アイコンオブジェクト(白)")]
    [SerializeField] private GameObject m_iconWhite;
    [Header("進捗バー(白)")]
    [SerializeField] private Image m_progressBarWhite;
    [Header("点アイコン(白)")]
    [SerializeField] private GameObject[] m_dotIconsWhite;
    [Header("アイコンオブジェクト(黒)")]
    [SerializeField] private GameObject m_iconBlack;
    [Header("進捗バー(黒)")]
    [SerializeField] private Image m_progressBarBlack;
    [Header("点アイコン(黒)")]
    [SerializeField] private GameObject[] m_dotIconsBlack;
    [Header("移動開始SE用オーディオソース")]
    [SerializeField] private AudioSource m_startAudioSource;
    [Header("移動終了SE用オーディオソース")]
    [SerializeField] private AudioSource m_endAudioSource;
	
	/// <summary>
	/// Holds the target scene load from LoadSceneAsync until it has activated, then set back to
	/// null.
	/// </summary>
	private AsyncOperation m_asyncOperation;

	/// <summary>
	/// Its alpha shows the whole loading indicator (1) or hides it (0); it is set from GetComponent
	/// in Init, so Init must run before any transition.
	/// </summary>
	private CanvasGroup m_canvasGroup;
	
	/// <summary>
	/// Number of dots lit; a transition sets it to -1 so the first tick brings it to 0 and shows no
	/// dots.
	/// </summary>
	private int m_dotCount;
	
	/// <summary>
	/// Unscaled time since the last dot step; reset to 0 each time it reaches m_dotIconInterval.
	/// </summary>
	private float m_dotTimer;
	
	//===================================
	//初期化処理.
	//===================================
	public void Init() {
        // Disabling the component stops Update until a transition shows the loading icon and turns
        // it back on.
        enabled = false;
		m_canvasGroup = GetComponent<CanvasGroup>();
		m_canvasGroup.alpha = 0.0f;
		m_dotCount = 0;
		m_dotTimer = 0.0f;
	}
	
	//===================================
	//毎フレーム呼び出される処理.
	//===================================
	void Update() {

		//ドット切り替え.
		m_dotTimer += Time.unscaledDeltaTime;
		// Once per interval the dot count goes up by one, not once per frame; leftover time past
		// the interval is dropped when the timer resets to 0.
		if(m_dotTimer >= m_dotIconInterval) {
			m_dotTimer = 0.0f;
			m_dotCount++;
			if(m_iconWhite.activeInHierarchy) {
                // Counts run 0..Length and then wrap; with 3 dots the shown sequence is 0,1,2,3
                // lit, then 4 becomes 0 and all go dark again. Each pass sets every dot, lighting
                // index i only when i < m_dotCount.
                if (m_dotCount > m_dotIconsWhite.Length) {
                    m_dotCount = 0;
                }
                for (int i = 0; i < m_dotIconsWhite.Length; i++) {
                    if (i < m_dotCount) {
                        m_dotIconsWhite[i].SetActive(true);
                    } else {
                        m_dotIconsWhite[i].SetActive(false);
                    }
                }
			} else if(m_iconBlack.activeInHierarchy) {
                if (m_dotCount > m_dotIconsBlack.Length) {
                    m_dotCount = 0;
                }
                for (int i = 0; i < m_dotIconsBlack.Length; i++) {
                    if (i < m_dotCount) {
                        m_dotIconsBlack[i].SetActive(true);
                    } else {
                        m_dotIconsBlack[i].SetActive(false);
                    }
                }
            }
		}
	}
	
	//===================================
    //シーンを切り替えを開始する
    //@param sceneName 切り替え先のシーン名
	//@param easeType フェードに使用するEase
	//@param fadeTime フェードに使用する遷移時間
    //@param fadeColor フェードカバーの色
	//@param startSound シーン切り替え開始時に再生するSE(nullの場合は無音)
	//@param startSoundVol シーン切り替え開始時に再生するSEの音量
	//@param startSoundPit シーン切り替え開始時に再生するSEのピッチ
	//@param endSound シーン切り替え終了時に再生するSE(nullの場合は無音)
	//@param endSoundVol シーン切り替え終了時に再生するSEの音量
	//@param endSoundPit シーン切り替え終了時に再生するSEのピッチ
	//@param showLoadingIcon ローディングアイコンを表示するか
	//@param stopBgm BGMを停止するかどうか
	//@param playerPos プレイヤーの座標
	//@param playerRot プレイヤーの向き
	//@param cameraRot カメラの向き
	//@return なし
	//===================================
	public void ChangeScene(
		string sceneName,
		Ease easeType,
		float fadeTime,
		Color fadeColor,
		AudioClip startSound,
		float startSoundVol,
		float startSoundPit,
		AudioClip endSound,
		float endSoundVol,
		float endSoundPit,
		bool showLoadingIcon,
		bool stopBgm,
		Vector3 playerPos,
		float playerRot,
		Vector2 cameraRot
	) {
        //シーン遷移が重複して実行されないようにする
        if (!TemporaryData.Instance.m_isChangeScene) {
            // StartCoroutine runs _ChangeScene up to its first yield before returning, so
            // m_isChangeScene is already true and a second call in the same frame is rejected.
            StartCoroutine(_ChangeScene(sceneName, easeType, fadeTime, fadeColor, startSound, startSoundVol, startSoundPit, endSound, endSoundVol, endSoundPit, showLoadingIcon, stopBgm, playerPos, playerRot, cameraRot));
        } else {
            Debug.LogWarning("シーン切り替えが重複して呼び出されました.");
        }
	}
	
	//===================================
    //ChangeSceneを処理するコルーチン
    //@param sceneName 切り替え先のシーン名
	//@param easeType フェードに使用するEase
	//@param fadeTime フェードに使用する遷移時間
    //@param fadeColor フェードカバーの色
	//@param startSound シーン切り替え開始時に再生するSE(nullの場合は無音)
	//@param startSoundVol シーン切り替え開始時に再生するSEの音量
	//@param startSoundPit シーン切り替え開始時に再生するSEのピッチ
	//@param endSound シーン切り替え終了時に再生するSE(nullの場合は無音)
	//@param endSoundVol シーン切り替え終了時に再生するSEの音量
	//@param endSoundPit シーン切り替え終了時に再生するSEのピッチ
	//@param showLoadingIcon ローディングアイコンを表示するか
	//@param stopBgm BGMを停止するかどうか
	//@param playerPos プレイヤーの座標
	//@param playerRot プレイヤーの向き
	//@param cameraRot カメラの向き
	//@return コルーチン
	//===================================
	private IEnumerator _ChangeScene(
		string sceneName,
		Ease easeType,
		float fadeTime,
		Color fadeColor,
		AudioClip startSound,
		float startSoundVol,
		float startSoundPit,
		AudioClip endSound,
		float endSoundVol,
		float endSoundPit,
		bool showLoadingIcon,
		bool stopBgm,
		Vector3 playerPos,
		float playerRot,
		Vector2 cameraRot
	) {
		// Set before any yield so the guard in all three public entry points takes effect at once;
		// player, camera and pause-menu locks hold until the fade-in ends.
		TemporaryData.Instance.m_isChangeScene = true;
		TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);
		
		//シーン終了SEを停止.
		if(AudioManager.Instance.IsPlaySystemSe(null, null, "SceneChangeEndSound")) {
			// An end SE from a previous transition may still be playing; it is faded out over the
			// same fadeTime as the screen.
			AudioManager.Instance.StopSystemSe(null, null, "SceneChangeEndSound", fadeTime);
		}
		
		//オーディオをフェードアウト.
		AudioManager.Instance.FadeOutAudioMixerVolumeRatio(false, true, false, false, true, false, fadeTime);
		
		//BGMを停止.
		if(stopBgm) {
            // BGM is stopped with a fade only when asked; BGS, SE and voice are stopped without a
            // fade after the screen is covered.
            AudioManager.Instance.StopBgm(fadeTime, 0.0f);
			AudioManager.Instance.StopAllBgmSe(fadeTime);
		}
		
		//シーン開始SEを再生.
		if(startSound) {
			// The start SE uses its own AudioSource; the coroutine later waits for it to finish
			// before activating the new scene.
			m_startAudioSource.Stop();
			m_startAudioSource.clip = startSound;
			m_startAudioSource.volume = startSoundVol;
			m_startAudioSource.pitch = startSoundPit;
			m_startAudioSource.Play();
		}
		
		//フェードアウト.
        FadeController.Instance.FadeOut(easeType, true, fadeTime, fadeColor);
        // Polled each frame until FadeController reports the fade-out done; only then is the
        // screen treated as blacked out.
        while (FadeController.Instance.IsFading) {
            yield return null;
        }
		
		//シーン遷移判定.
		TemporaryData.Instance.m_isChangeSceneBlackOut = true;
		
		//オーディオを停止.
		AudioManager.Instance.StopBgs(0.0f, 0.0f);
		// With the screen covered, the remaining audio is cut at once rather than faded.
		AudioManager.Instance.StopAllSeAndVoice();
		
		//切り替え先シーンを読み込む.
		SceneManager.LoadScene(LOADING_SCENE_NAME);
		// LoadScene finishes on the next frame, so this yield lets the loading scene replace the
		// old one before tweens are cleared and unused assets unloaded.
		yield return null;
		
		//キャッシュしたTweenを削除.
		DOTween.ClearCachedTweens();
		
		//ロード処理.
		Resources.UnloadUnusedAssets();
		
		//システム系初期化処理.
		TemporaryData.Instance.m_isEvent = false;
		// Resets every persistent UI singleton, effects and volume overrides, so nothing from the
		// old scene carries into the new one.
		UIActionIcon.Instance.Init();
		UIPicture.Instance.HideAllPictures();
		UIItemSimple.Instance.Init();
		UITutorialSimple.Instance.Init();
        UICaptionAndChoices.Instance.Init();
        UIPause.Instance.Init();
        UILoadSave.Instance.Init();
        UIGameOver.Instance.Init();
        UIConfirm.Instance.Init();
		EffectManager.Instance.StopAllEffects();
		VolumeController.Instance.ResetAll();
		
		// Without the icon, enabled and the CanvasGroup alpha stay unchanged and the dots do not
		// animate.
		if (showLoadingIcon) {
            enabled = true;
            m_dotCount = -1;
			m_dotTimer = 0.0f;
			// Picks the icon that contrasts with the fade color by its mean RGB: black (0,0,0)
			// gives 0 and the white icon, white (1,1,1) gives 1 and the black icon, and mid grey
			// 0.5 still gives white.
			if((fadeColor.r + fadeColor.g + fadeColor.b) / 3.0f <= 0.5f) {
				m_iconWhite.SetActive(true);
				m_iconBlack.SetActive(false);
				m_progressBarWhite.fillAmount = 0.0f;
				foreach(GameObject i in m_dotIconsWhite) {
					i.SetActive(false);
				}
			} else {
				m_iconWhite.SetActive(false);
				m_iconBlack.SetActive(true);
				m_progressBarBlack.fillAmount = 0.0f;
				foreach(GameObject i in m_dotIconsBlack) {
					i.SetActive(false);
				}
			}
			// Shown only after the matching icon, empty bar and dark dots are set, so no stale
			// state shows on the first frame.
			m_canvasGroup.alpha = 1.0f;
		}

        // The load starts while the loading scene is active; activation is held back until the bar
        // and the start SE are done.
        m_asyncOperation = SceneManager.LoadSceneAsync(sceneName);
        // With activation held back, Unity stops the load's progress at 0.9, which is why the
        // loops below wait for 0.9 and not 1.
        m_asyncOperation.allowSceneActivation = false;

        yield return null;
		
		// Each frame starts a new fill tween toward the current progress, so the bar eases after
		// the real value instead of jumping.
		while(m_asyncOperation.progress < 0.9f) {
			if (showLoadingIcon) {
                if (m_iconWhite.activeInHierarchy) {
                    // SetUpdate(true) makes the tween ignore Time.timeScale, matching the unscaled
                    // waits used throughout.
                    m_progressBarWhite.DOFillAmount(m_asyncOperation.progress, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuint);
                } else {
                    m_progressBarBlack.DOFillAmount(m_asyncOperation.progress, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuint);
                }
            }
			yield return null;
		}
		
		// When loading is finished up to activation, the bar is eased to 0.9 and the realtime wait
		// lets that tween end before activation.
		if (showLoadingIcon) {
            if (m_iconWhite.activeInHierarchy) {
                m_progressBarWhite.DOFillAmount(0.9f, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuad);
            } else {
                m_progressBarBlack.DOFillAmount(0.9f, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuad);
            }
            // A realtime wait, so it is not stretched or frozen by the current time scale.
            yield return new WaitForSecondsRealtime(m_indicatorMoveTime);
        }
		
		if(startSound) {
			// The start SE must finish before the scene activates; a long clip delays the
			// transition by its full length.
			while(m_startAudioSource.isPlaying) {
				yield return null;
			}
		}

        // The scene activates only now; the loop below then waits frame by frame until the new
        // scene is the active one by name.
        m_asyncOperation.allowSceneActivation = true;
		yield return null;
		// Compares by scene name, so sceneName must match the name of the loaded scene for this
		// loop to end.
		while(SceneManager.GetActiveScene().name != sceneName) {
			yield return null;
		}

        // The operation is done; null marks that no scene load is pending.
        m_asyncOperation = null;
		yield return null;
		
		if(showLoadingIcon) {
            if (m_iconWhite.activeInHierarchy) {
                // DOKill stops any fill tweens still running so they cannot pull the bar back
                // below 1 after this final tween starts.
                m_progressBarWhite.DOKill();
                m_progressBarWhite.DOFillAmount(1.0f, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuad);
            } else {
                m_progressBarBlack.DOKill();
                m_progressBarBlack.DOFillAmount(1.0f, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuad);
            }
		}
		
		//シーン遷移直後呼び出し.
		_EndChangeSceneCallback();
		
		// The player is looked up by tag in the new scene; if there is none, placement and the
		// later re-enable are both skipped.
		GameObject player = GameObject.FindWithTag("Player");
		if(player) {
			// CharacterController and NavMeshAgent are turned off so the direct transform write
			// below is not overridden, and the flashlight collider stays off until the player is
			// re-enabled.
			player.GetComponent<CharacterController>().enabled = false;
			player.GetComponent<NavMeshAgent>().enabled = false;
            FlashLightController flashLightController = player.GetComponent<PlayerControl>().GetFlashLightController();
            if (flashLightController) {
                flashLightController.SetEnableLightCollider(false);
            }
            // Position and yaw come from the caller's arguments; LoadGame uses the values stored
            // in PlayerData instead.
            player.transform.position = playerPos;
			player.transform.SetEulerAnglesY(playerRot);
		}
		GameObject playerCamera = GameObject.FindWithTag("PlayerCamera");
		if(playerCamera) {
			MainCameraControl mainCameraControl = playerCamera.GetComponent<MainCameraControl>();
			if(mainCameraControl) {
				// Camera rotation is applied only when an object tagged PlayerCamera with a
				// MainCameraControl exists.
				mainCameraControl.SetCameraRot(cameraRot.x, cameraRot.y);
			}
		}
		GameObject cameraInitPositions = GameObject.FindWithTag("CameraInitPositions");
		if(cameraInitPositions) {
			if(cameraInitPositions.activeInHierarchy) {
				// Each child is turned on for a tenth of m_indicatorMoveTime and off again, one at
				// a time; with 0.5 s and 4 children that is 0.2 s. The parent is then destroyed.
				foreach(Transform child in cameraInitPositions.transform) {
					child.gameObject.SetActive(true);
					// Realtime wait per child, so the pass runs the same whatever the time scale.
					yield return new WaitForSecondsRealtime(m_indicatorMoveTime * 0.1f);
					child.gameObject.SetActive(false);
				}
			} else {
				// If the object is inactive or missing, a single m_indicatorMoveTime wait takes
				// the place of the per-child pass, matching the final fill tween's duration.
				yield return new WaitForSecondsRealtime(m_indicatorMoveTime);
			}
			Destroy(cameraInitPositions);
		} else {
			yield return new WaitForSecondsRealtime(m_indicatorMoveTime);
		}
		
		//シーン遷移判定.
		TemporaryData.Instance.m_isChangeSceneBlackOut = false;
		
		//シーン終了SEを再生.
		if(endSound) {
			// The end SE plays while the screen is still covered, before the loading icon is
			// hidden.
			m_endAudioSource.Stop();
			m_endAudioSource.clip = endSound;
			m_endAudioSource.volume = endSoundVol;
			m_endAudioSource.pitch = endSoundPit;
			m_endAudioSource.Play();
		}
		
		// Added pause so the full bar stays on screen before the icon is hidden.
		yield return new WaitForSecondsRealtime(m_indicatorWaitTime);
		
		if (showLoadingIcon) {
			// Hides the indicator and turns off Update, returning to the state Init left.
			m_canvasGroup.alpha = 0.0f;
			m_iconWhite.SetActive(false);
			m_iconBlack.SetActive(false);
            enabled = false;
		}
		
		if(player) {
			// The movement components and the flashlight collider are turned back on only after
			// the pose is set and the waits are over.
			player.GetComponent<CharacterController>().enabled = true;
			player.GetComponent<NavMeshAgent>().enabled = true;
            FlashLightController flashLightController = player.GetComponent<PlayerControl>().GetFlashLightController();
            if (flashLightController) {
                flashLightController.SetEnableLightCollider(true);
            }
        }
		
		//オーディオをフェードイン.
		AudioManager.Instance.FadeInAudioMixerVolumeRatio(false, true, false, false, true, false, fadeTime);
		
		//フェードイン.
		FadeController.Instance.FadeIn(easeType, true, fadeTime, fadeColor);
        // The fade-in uses the same ease, time and color as the fade-out; locks are released only
        // when it ends.
        while (FadeController.Instance.IsFading) {
            yield return null;
        }

        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);
        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);
        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);
        // Cleared last, so a new transition can be started only after input is unlocked.
        TemporaryData.Instance.m_isChangeScene = false;
    }
	
	//===================================
	//ロードを開始する
	//@param slot スロット番号
	//@param easeType フェードに使用するEase
	//@param fadeTime フェードに使用する遷移時間
	//@param fadeColor フェードカバーの色
	//@param showLoadingIcon ローディングアイコンを表示するか
	//@param retryFlag リトライしてきた場合はtrue
	//@param checkPointFlag チェックポイント地点からはじめる場合はtrue
	//@return なし
	//===================================
	public void LoadGame(
		int slot,
		Ease easeType,
		float fadeTime,
		Color fadeColor,
		bool showLoadingIcon,
		bool retryFlag,
		bool checkPointFlag = false
	) {
		//シーン遷移が重複して実行されないようにする
        if (!TemporaryData.Instance.m_isChangeScene) {
            // As with ChangeScene, the flag is set in the coroutine's first synchronous step, so a
            // call in the same frame is rejected.
            StartCoroutine(_LoadGame(slot, easeType, fadeTime, fadeColor, showLoadingIcon, retryFlag, checkPointFlag));
        } else {
            Debug.LogWarning("シーン切り替えが重複して呼び出されました.");
        }
	}
	
	//===================================
    //LoadGameを処理するコルーチン
	//@param slot スロット番号
	//@param easeType フェードに使用するEase
	//@param fadeTime フェードに使用する遷移時間
	//@param fadeColor フェードカバーの色
	//@param showLoadingIcon ローディングアイコンを表示するか
	//@param retryFlag リトライしてきた場合はtrue
	//@param checkPointFlag チェックポイント地点からはじめる場合はtrue
	//@return コルーチン
	//===================================
	private IEnumerator _LoadGame(
		int slot,
		Ease easeType,
		float fadeTime,
		Color fadeColor,
		bool showLoadingIcon,
		bool retryFlag,
		bool checkPointFlag
	) {
		// Unlike ChangeScene, every control lock is cleared first, so lock types left set before
		// the load do not survive it; then the three transition locks are set.
		TemporaryData.Instance.m_isChangeScene = true;
        // Clears every lock type before the three transition locks are set again.
        TemporaryData.Instance.ResetAllControlLock();
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);
		
		//死亡シーンのオーディオフェードアウト用処理
		if(TemporaryData.Instance.m_gameOverAudioFadeOutFlag){
			// The flag is consumed once: when it is set, the audio fade-out is skipped and the
			// flag is cleared for later transitions.
			TemporaryData.Instance.m_gameOverAudioFadeOutFlag = false;
		}else{
			//オーディオをフェードアウト.
			AudioManager.Instance.FadeOutAudioMixerVolumeRatio(false, true, true, false, true, false, fadeTime);
		}
		
		//フェードアウト.
		FadeController.Instance.FadeOut(easeType, true, fadeTime, fadeColor);
        // Waits for the fade-out before cutting audio and changing scenes, as in ChangeScene.
        while (FadeController.Instance.IsFading) {
            yield return null;
        }
		
		//シーン遷移判定.
		TemporaryData.Instance.m_isChangeSceneBlackOut = true;
		
		//BGMを停止.
		AudioManager.Instance.StopBgm(0.0f, 0.0f);
		
		//オーディオを停止.
		AudioManager.Instance.StopBgs(0.0f, 0.0f);
		AudioManager.Instance.StopAllSeAndVoice();
		// BGM, BGS, SE, voice and BGM SE all stop at once here, whereas ChangeScene keeps BGM
		// unless told to stop it.
		AudioManager.Instance.StopAllBgmSe(0.0f);
		
		//切り替え先シーンを読み込む.
		SceneManager.LoadScene(LOADING_SCENE_NAME);
		// One frame lets the loading scene replace the current scene before cleanup.
		yield return null;
		
		//キャッシュしたTweenを削除.
		DOTween.ClearCachedTweens();
		
		//ロード処理.
		Resources.UnloadUnusedAssets();
		
		//システム系初期化処理.
		TemporaryData.Instance.m_isEvent = false;
		UIActionIcon.Instance.Init();
		UIPicture.Instance.HideAllPictures();
		UIItemSimple.Instance.Init();
		UITutorialSimple.Instance.Init();
        UICaptionAndChoices.Instance.Init();
        UIPause.Instance.Init();
        UILoadSave.Instance.Init();
        UIGameOver.Instance.Init();
        UIConfirm.Instance.Init();
		EffectManager.Instance.StopAllEffects();
		VolumeController.Instance.ResetAll();
		
		string sceneName = "";
		
		// When the slot loads, its saved scene name becomes the target; when it fails, the title
		// scene is loaded after an error prompt.
		if(PlayerData.Instance.LoadPlayerData(slot)) {
			sceneName = PlayerData.Instance.m_sceneName;
			
			//リトライの場合、難易度調整を行う.
			if(retryFlag) {
				if (TemporaryData.Instance.m_reserveChangeDifficulty) {
					// Only a retry with m_reserveChangeDifficulty set moves the saved difficulty
					// down one step and rewrites the difficulty variable and nine talisman
					// variables; EASY has no case, so it stays as it is.
					switch (PlayerData.Instance.m_difficulty) {
						case PlayerData.Difficulty.NORMAL://ノーマル→イージー
							PlayerData.Instance.m_difficulty = PlayerData.Difficulty.EASY;
							PlayerData.Instance.m_variables_int[DIFFICULTY_VARIABLE_ID] = (int)PlayerData.Difficulty.EASY;
							// Inclusive bounds: j runs 25..33, nine entries, each set to 2 for
							// EASY, or to 1 in the HARD and NORMAL cases below.
							for (int j = TALISMAN_VARIABLE_ID_BEGIN; j <= TALISMAN_VARIABLE_ID_END; j++) {
								PlayerData.Instance.m_variables_int[j] = 2;
							}
							break;
						case PlayerData.Difficulty.HARD://ハード→ノーマル
							PlayerData.Instance.m_difficulty = PlayerData.Difficulty.NORMAL;
							PlayerData.Instance.m_variables_int[DIFFICULTY_VARIABLE_ID] = (int)PlayerData.Difficulty.NORMAL;
							for (int j = TALISMAN_VARIABLE_ID_BEGIN; j <= TALISMAN_VARIABLE_ID_END; j++) {
								PlayerData.Instance.m_variables_int[j] = 1;
							}
							break;
						case PlayerData.Difficulty.NIGHTMARE://ナイトメア→ハード
							PlayerData.Instance.m_difficulty = PlayerData.Difficulty.HARD;
							PlayerData.Instance.m_variables_int[DIFFICULTY_VARIABLE_ID] = (int)PlayerData.Difficulty.HARD;
							for (int j = TALISMAN_VARIABLE_ID_BEGIN; j <= TALISMAN_VARIABLE_ID_END; j++) {
								PlayerData.Instance.m_variables_int[j] = 1;
							}
							break;
					}
				}
			} else {
				// A load that is not a retry drops any reserved difficulty change; a retry keeps
				// the flag as it is.
				TemporaryData.Instance.m_reserveChangeDifficulty = false;
			}
		} else {
			// When loading fails, the error message is shown over the loading scene and the title
			// is loaded afterwards.
			sceneName = TITLE_SCENE_NAME;
						
			AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Error);
			
			// A fade-in of zero time uncovers the screen at once so the error confirm can be seen.
			FadeController.Instance.FadeIn(Ease.Linear, true, 0.0f, fadeColor);
			UIConfirm.ConfirmParam param = new UIConfirm.ConfirmParam();
            param.m_type = UIConfirm.ConfirmType.OK;
            param.m_keepMouseCursorOk = false;
			param.m_keepShowingOk = false;
			UIConfirm.Instance.ShowConfirm("SYS_CONFIRM_LOAD_ERROR1", "SYS_CONFIRM_LOAD_ERROR2", param, true, false, TextManager.TextCategory.System);
            // Do-while yields at least one frame before checking, then waits until TemporaryData
            // reports OK.
            do {
                yield return null;
            } while (TemporaryData.Instance.m_confirmStatus != TemporaryData.ConfirmStatus.OK);
            
			// Starts covering the screen again over m_indicatorWaitTime; the coroutine goes on to
			// the icon and the load without waiting for it.
			FadeController.Instance.FadeOut(Ease.Linear, true, m_indicatorWaitTime, fadeColor);
		}
		
		// Same icon setup as ChangeScene: dots reset to -1, and the icon is chosen by the fade
		// color's mean RGB.
		if (showLoadingIcon) {
            enabled = true;
            m_dotCount = -1;
			m_dotTimer = 0.0f;
			if((fadeColor.r + fadeColor.g + fadeColor.b) / 3.0f <= 0.5f) {
				m_iconWhite.SetActive(true);
				m_iconBlack.SetActive(false);
				m_progressBarWhite.fillAmount = 0.0f;
				foreach(GameObject i in m_dotIconsWhite) {
					i.SetActive(false);
				}
			} else {
				m_iconWhite.SetActive(false);
				m_iconBlack.SetActive(true);
				m_progressBarBlack.fillAmount = 0.0f;
				foreach(GameObject i in m_dotIconsBlack) {
					i.SetActive(false);
				}
			}
			m_canvasGroup.alpha = 1.0f;
		}

        // sceneName is either the saved scene or the title scene, picked above.
        m_asyncOperation = SceneManager.LoadSceneAsync(sceneName);
        m_asyncOperation.allowSceneActivation = false;

        yield return null;
		
		// Same 0.9 wait as ChangeScene, since activation is held back.
		while(m_asyncOperation.progress < 0.9f) {
			if (showLoadingIcon) {
                if (m_iconWhite.activeInHierarchy) {
                    m_progressBarWhite.DOFillAmount(m_asyncOperation.progress, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuint);
                } else {
                    m_progressBarBlack.DOFillAmount(m_asyncOperation.progress, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuint);
                }
            }
			yield return null;
		}
		
		if (showLoadingIcon) {
            if (m_iconWhite.activeInHierarchy) {
                m_progressBarWhite.DOFillAmount(0.9f, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuad);
            } else {
                m_progressBarBlack.DOFillAmount(0.9f, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuad);
            }
            yield return new WaitForSecondsRealtime(m_indicatorMoveTime);
        }

        // There is no start SE here, so activation follows the 0.9 bar tween directly.
        m_asyncOperation.allowSceneActivation = true;
		yield return null;
		while(SceneManager.GetActiveScene().name != sceneName) {
			yield return null;
		}

        m_asyncOperation = null;
		yield return null;

		//リトライの場合、移動時間を短くする.
		if(retryFlag) {
			// A retry fades in four times faster: fadeTime 2.0 becomes 0.5 for both the audio and
			// the screen fade-in.
			fadeTime *= 0.25f;
		}
		
		if(showLoadingIcon) {
            if (m_iconWhite.activeInHierarchy) {
                m_progressBarWhite.DOKill();
                m_progressBarWhite.DOFillAmount(1.0f, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuad);
            } else {
                m_progressBarBlack.DOKill();
                m_progressBarBlack.DOFillAmount(1.0f, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuad);
            }
		}
		
		//シーン遷移直後呼び出し.
		_EndChangeSceneCallback();

        // Time scale goes back to 1 at once (zero transition time); the waits and tweens here are
        // unscaled, so they were not stopped by a zero scale.
        TimeController.Instance.ChangeTimeScale(1.0f, 0.0f);
		
		GameObject player = GameObject.FindWithTag("Player");
		if(player) {
			player.GetComponent<CharacterController>().enabled = false;
			player.GetComponent<NavMeshAgent>().enabled = false;
            FlashLightController flashLightController = player.GetComponent<PlayerControl>().GetFlashLightController();
            if (flashLightController) {
                flashLightController.SetEnableLightCollider(false);
            }
            // Pose comes from the loaded PlayerData, not from arguments; the footstep ID is
            // restored as well.
            player.transform.position = PlayerData.Instance.m_playerPos;
			player.transform.SetEulerAnglesY(PlayerData.Instance.m_playerRot);
			// Assumes the player has a FootstepPlayer component.
			player.GetComponent<FootstepPlayer>().SetFootstepId(PlayerData.Instance.m_footstepId);
		}
		GameObject playerCamera = GameObject.FindWithTag("PlayerCamera");
		if(playerCamera) {
			MainCameraControl mainCameraControl = playerCamera.GetComponent<MainCameraControl>();
			if(mainCameraControl) {
				mainCameraControl.SetCameraRot(PlayerData.Instance.m_cameraRot.x, PlayerData.Instance.m_cameraRot.y);
			}
		}
		GameObject cameraInitPositions = GameObject.FindWithTag("CameraInitPositions");
		if(cameraInitPositions) {
			if(cameraInitPositions.activeInHierarchy) {
				// Same per-child camera position pass as ChangeScene, a tenth of
				// m_indicatorMoveTime per child.
				foreach(Transform child in cameraInitPositions.transform) {
					child.gameObject.SetActive(true);
					yield return new WaitForSecondsRealtime(m_indicatorMoveTime * 0.1f);
					child.gameObject.SetActive(false);
				}
			} else {
				yield return new WaitForSecondsRealtime(m_indicatorMoveTime);
            }
			Destroy(cameraInitPositions);
		} else {
			yield return new WaitForSecondsRealtime(m_indicatorMoveTime);
        }
        //シーン遷移判定.
        TemporaryData.Instance.m_isChangeSceneBlackOut = false;

        // The blackout flag is cleared before this pause, so code that checks it sees the
        // transition as done while the screen is still covered.
        yield return new WaitForSecondsRealtime(m_indicatorWaitTime);

        if (showLoadingIcon) {
			m_canvasGroup.alpha = 0.0f;
			m_iconWhite.SetActive(false);
			m_iconBlack.SetActive(false);
            enabled = false;
		}
		
		// Re-enables the movement components and flashlight collider that were turned off for
		// placement.
		if(player) {
			player.GetComponent<CharacterController>().enabled = true;
			player.GetComponent<NavMeshAgent>().enabled = true;
            FlashLightController flashLightController = player.GetComponent<PlayerControl>().GetFlashLightController();
            if (flashLightController) {
                flashLightController.SetEnableLightCollider(true);
            }
        }
		
		//オーディオをフェードイン.
		AudioManager.Instance.FadeInAudioMixerVolumeRatio(false, true, true, false, true, false, fadeTime);
		
		//フェードイン.
		FadeController.Instance.FadeIn(easeType, true, fadeTime, fadeColor);
        // Locks are released and the flag cleared only after this fade-in ends.
        while (FadeController.Instance.IsFading) {
            yield return null;
        }

        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);
        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);
        TemporaryData.Instance.ResetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);
        // Cleared before the retry bonus check below, so the bonus runs with input and transitions
        // already allowed.
        TemporaryData.Instance.m_isChangeScene = false;
		
		// The bonus applies only to a retry that is not from a checkpoint, at a difficulty at or
		// below NORMAL, with the bonus switch on and the item not already held; then one item is
		// shown and added.
		if(retryFlag && !checkPointFlag) {
			if(PlayerData.Instance.m_difficulty <= PlayerData.Difficulty.NORMAL) {
				if(PlayerData.Instance.m_switches[BONUS_RECOVERY_ITEM_SWITCH_ID]) {
					if(!PlayerData.Instance.HaveItem(RECOVERY_ITEM_ID)) {
						// The notice is shown before the item is added, with a count of one.
						UIItemSimple.Instance.Show(RECOVERY_ITEM_ID, 1);
						PlayerData.Instance.GetItem(RECOVERY_ITEM_ID, 1);
					}
				}
			}
		}
    }
	
	//===================================
    //タイトル画面に戻ることを開始する
	//@param easeType フェードに使用するEase
	//@param fadeTime フェードに使用する遷移時間
	//@param fadeColor フェードカバーの色
	//@param showLoadingIcon ローディングアイコンを表示するか
	//@return なし
	//===================================
	public void ReturnToTitle(
		Ease easeType,
		float fadeTime,
		Color fadeColor,
		bool showLoadingIcon
	) {
		//シーン遷移が重複して実行されないようにする
        if (!TemporaryData.Instance.m_isChangeScene) {
            // Same single-transition guard as the other two entry points.
            StartCoroutine(_ReturnToTitle(easeType, fadeTime, fadeColor, showLoadingIcon));
        } else {
            Debug.LogWarning("シーン切り替えが重複して呼び出されました.");
        }
	}
	
	//===================================
    //ReturnToTitleを処理するコルーチン
	//@param easeType フェードに使用するEase
	//@param fadeTime フェードに使用する遷移時間
	//@param fadeColor フェードカバーの色
	//@param showLoadingIcon ローディングアイコンを表示するか
	//@return コルーチン
	//===================================
	private IEnumerator _ReturnToTitle(Ease easeType, float fadeTime, Color fadeColor, bool showLoadingIcon) {
		// Same start as LoadGame: all locks cleared, then player, camera and pause locks set. At
		// the end of this coroutine only m_isChangeScene is cleared and the locks are not reset.
		TemporaryData.Instance.m_isChangeScene = true;
        TemporaryData.Instance.ResetAllControlLock();
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);
        TemporaryData.Instance.SetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);
		
		//死亡シーンのオーディオフェードアウト用処理
		if(TemporaryData.Instance.m_gameOverAudioFadeOutFlag){
			// Consumes the game-over flag in the same way as LoadGame.
			TemporaryData.Instance.m_gameOverAudioFadeOutFlag = false;
		}else{
			//オーディオをフェードアウト.
			AudioManager.Instance.FadeOutAudioMixerVolumeRatio(false, true, true, false, true, false, fadeTime);
		}
		
		//フェードアウト.
		FadeController.Instance.FadeOut(easeType, true, fadeTime, fadeColor);
		while(FadeController.Instance.IsFading) {
			yield return null;
		}
		
		//シーン遷移判定.
		TemporaryData.Instance.m_isChangeSceneBlackOut = true;
		
		//BGMを停止.
		AudioManager.Instance.StopBgm(0.0f, 0.0f);
		
		//オーディオを停止.
		AudioManager.Instance.StopBgs(0.0f, 0.0f);
		AudioManager.Instance.StopAllSeAndVoice();
		AudioManager.Instance.StopAllBgmSe(0.0f);
		
		//切り替え先シーンを読み込む.
		SceneManager.LoadScene(LOADING_SCENE_NAME);
		yield return null;
		
		//キャッシュしたTweenを削除.
		DOTween.ClearCachedTweens();
		
		//ロード処理.
		Resources.UnloadUnusedAssets();
		
		//システム系初期化処理.
		TemporaryData.Instance.m_isEvent = false;
		UIActionIcon.Instance.Init();
		UIPicture.Instance.HideAllPictures();
		UIItemSimple.Instance.Init();
		UITutorialSimple.Instance.Init();
        UICaptionAndChoices.Instance.Init();
        UIPause.Instance.Init();
		UILoadSave.Instance.Init();
        UIGameOver.Instance.Init();
        UIConfirm.Instance.Init();
        // Besides Init, caption and choices are also hidden at once for the title.
        UICaptionAndChoices.Instance.SetVisible(false, 0.0f);
        EffectManager.Instance.StopAllEffects();
		VolumeController.Instance.ResetAll();
		
		//ゲームクリア後にタイトルに戻ってきたかどうかを判定する.
		if(TemporaryData.Instance.m_isClearReturnToTitle) {
			//クリア後にリトライフラグをOFFにしておく.
			TemporaryData.Instance.m_isClearReturnToTitle = false;
			
			//SteamWorksのアチーブメントをアンロック.
			if(TemporaryData.Instance.m_steamWorksObj) {
				// Achievements are unlocked only when m_steamWorksObj exists; the achievement
				// component is taken from it.
				SteamAchievement steamAchievement = SingletonMonoBehaviour<TemporaryData>.Instance.m_steamWorksObj.GetComponent<SteamAchievement>();
                // Ending IDs 0..3 map to ACH_A..ACH_D; other IDs unlock none of these.
                switch (TemporaryData.Instance.m_isClearEndingId) {
					case 0://A
						steamAchievement.UnlockAchievement("ACH_A");
						break;
					case 1://B
						steamAchievement.UnlockAchievement("ACH_B");
						break;
					case 2://C
						steamAchievement.UnlockAchievement("ACH_C");
						break;
					case 3://D
						steamAchievement.UnlockAchievement("ACH_D");
						break;
				}
                //Nightmareモード中にA~C系統のエンディングにクリアしていたらNightmareアチーブメント解放
                if (TemporaryData.Instance.m_isClearEndingId <= 2 && PlayerData.Instance.m_difficulty == PlayerData.Difficulty.NIGHTMARE) {
                    // An extra achievement when the cleared ending ID is 2 or below and the save's
                    // difficulty is NIGHTMARE.
                    steamAchievement.UnlockAchievement("ACH_K");
                }
            }
			
			// The first clear sets this system switch once and shows a confirm; later clears skip
			// it because the switch stays set.
			if(!SystemData.Instance.m_switches[CLEAR_SYSTEM_SWITCH_ID]) {
				FadeController.Instance.FadeIn(Ease.Linear, true, 0.1f, fadeColor);
				// Each unlock prompt follows the same order: fade in 0.1 s, wait until cleared,
				// set the switch, mark system data for saving, show the confirm, wait for OK, fade
				// out 0.1 s and wait until covered.
				while(!FadeController.Instance.IsCleared()) {
					yield return null;
				}
				
				// m_isUpdateSystemData is set next to each switch change, so the new unlock is
				// flagged in TemporaryData.
				SystemData.Instance.m_switches[CLEAR_SYSTEM_SWITCH_ID] = true;
                TemporaryData.Instance.m_isUpdateSystemData = true;
                AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Tutorial);
				UIConfirm.ConfirmParam param = new UIConfirm.ConfirmParam();
				param.m_type = UIConfirm.ConfirmType.OK;
                param.m_keepMouseCursorOk = false;
                param.m_keepShowingOk = false;
                UIConfirm.Instance.ShowConfirm("SYS_CONFIRM_UNLOCK_SHOP1", "SYS_CONFIRM_UNLOCK_SHOP2", param, false, false, TextManager.TextCategory.System);
                do {
                    yield return null;
                } while (TemporaryData.Instance.m_confirmStatus != TemporaryData.ConfirmStatus.OK);
                
				// Covering the screen again before the next prompt or the title load keeps the
				// loading scene hidden between prompts.
				FadeController.Instance.FadeOut(Ease.Linear, true, 0.1f, fadeColor);
				while(!FadeController.Instance.IsCovered()) {
					yield return null;
				}
			}
			
			//FINALに到達でアイテムボーナスAが未解禁の場合
			if(TemporaryData.Instance.m_isClearEndingId == 3 && !SystemData.Instance.m_switches[BONUS_ITEM_A_SYSTEM_SWITCH_ID]) {
				FadeController.Instance.FadeIn(Ease.Linear, true, 0.1f, fadeColor);
				while(!FadeController.Instance.IsCleared()) {
					yield return null;
				}
				
				SystemData.Instance.m_switches[BONUS_ITEM_A_SYSTEM_SWITCH_ID] = true;
                TemporaryData.Instance.m_isUpdateSystemData = true;
				AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Tutorial);
				UIConfirm.ConfirmParam param = new UIConfirm.ConfirmParam();
				param.m_type = UIConfirm.ConfirmType.OK;
                param.m_keepMouseCursorOk = false;
                param.m_keepShowingOk = false;
                UIConfirm.Instance.ShowConfirm("SYS_CONFIRM_GET_BONUS", "SYS_CONFIRM_GET_BONUS_TINFOILHAT", param, false, false, TextManager.TextCategory.System);
                do {
                    yield return null;
                } while (TemporaryData.Instance.m_confirmStatus != TemporaryData.ConfirmStatus.OK);
                
				FadeController.Instance.FadeOut(Ease.Linear, true, 0.1f, fadeColor);
				while(!FadeController.Instance.IsCovered()) {
					yield return null;
				}
			}
			
			//ナイトメア未解禁
			if(!SystemData.Instance.m_switches[UNLOCK_NIGHTMARE_SYSTEM_SWITCH_ID]) {
                //ノーマル以上で遊んでいたら解禁
                if (PlayerData.Instance.m_difficulty >= PlayerData.Difficulty.NORMAL) {
					// Third prompt: the Nightmare switch is set only when the cleared save's
					// difficulty is NORMAL or above; a lower difficulty leaves it off.
					FadeController.Instance.FadeIn(Ease.Linear, true, 0.1f, fadeColor);
					while(!FadeController.Instance.IsCleared()) {
						yield return null;
					}
					
					SystemData.Instance.m_switches[UNLOCK_NIGHTMARE_SYSTEM_SWITCH_ID] = true;
                    TemporaryData.Instance.m_isUpdateSystemData = true;
                    AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Tutorial);
					UIConfirm.ConfirmParam param = new UIConfirm.ConfirmParam();
					param.m_type = UIConfirm.ConfirmType.OK;
                    param.m_keepMouseCursorOk = false;
                    param.m_keepShowingOk = false;
                    UIConfirm.Instance.ShowConfirm("SYS_CONFIRM_UNLOCK_NIGHTMARE1", "SYS_CONFIRM_UNLOCK_NIGHTMARE2", param, false, false, TextManager.TextCategory.System);
                    do {
                        yield return null;
                    } while (TemporaryData.Instance.m_confirmStatus != TemporaryData.ConfirmStatus.OK);
                    
					FadeController.Instance.FadeOut(Ease.Linear, true, 0.1f, fadeColor);
					while(!FadeController.Instance.IsCovered()) {
						yield return null;
					}
				}
			}
		}
		
		// The loading icon appears only after all clear prompts are closed.
		if (showLoadingIcon) {
            enabled = true;
            m_dotCount = -1;
			m_dotTimer = 0.0f;
			if((fadeColor.r + fadeColor.g + fadeColor.b) / 3.0f <= 0.5f) {
				m_iconWhite.SetActive(true);
				m_iconBlack.SetActive(false);
				m_progressBarWhite.fillAmount = 0.0f;
				foreach(GameObject i in m_dotIconsWhite) {
					i.SetActive(false);
				}
			} else {
				m_iconWhite.SetActive(false);
				m_iconBlack.SetActive(true);
				m_progressBarBlack.fillAmount = 0.0f;
				foreach(GameObject i in m_dotIconsBlack) {
					i.SetActive(false);
				}
			}
			m_canvasGroup.alpha = 1.0f;
		}

        // The target is always the fixed title scene; the code below matches the other coroutines.
        m_asyncOperation = SceneManager.LoadSceneAsync(TITLE_SCENE_NAME);
        m_asyncOperation.allowSceneActivation = false;

        yield return null;
		
		while(m_asyncOperation.progress < 0.9f) {
			if (showLoadingIcon) {
                if (m_iconWhite.activeInHierarchy) {
                    m_progressBarWhite.DOFillAmount(m_asyncOperation.progress, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuint);
                } else {
                    m_progressBarBlack.DOFillAmount(m_asyncOperation.progress, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuint);
                }
            }
			yield return null;
		}
		
		if (showLoadingIcon) {
            if (m_iconWhite.activeInHierarchy) {
                m_progressBarWhite.DOFillAmount(0.9f, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuad);
            } else {
                m_progressBarBlack.DOFillAmount(0.9f, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuad);
            }
            yield return new WaitForSecondsRealtime(m_indicatorMoveTime);
        }

        m_asyncOperation.allowSceneActivation = true;
		yield return null;
		// The wait ends when the active scene's name equals TITLE_SCENE_NAME.
		while(SceneManager.GetActiveScene().name != TITLE_SCENE_NAME) {
			yield return null;
		}

        m_asyncOperation = null;
		yield return null;
		
		if(showLoadingIcon) {
            if (m_iconWhite.activeInHierarchy) {
                m_progressBarWhite.DOKill();
                m_progressBarWhite.DOFillAmount(1.0f, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuad);
            } else {
                m_progressBarBlack.DOKill();
                m_progressBarBlack.DOFillAmount(1.0f, m_indicatorMoveTime).SetUpdate(true).SetEase(Ease.OutQuad);
            }
        }

		//シーン遷移直後呼び出し.
		_EndChangeSceneCallback();

        // Time scale goes back to 1 before the title scene runs.
        TimeController.Instance.ChangeTimeScale(1.0f, 0.0f);

        //シーン遷移判定.
        TemporaryData.Instance.m_isChangeSceneBlackOut = false;
		
		// Player placement and the camera init pass are skipped here, so two realtime waits give
		// the final fill tween time to finish and then hold the full bar.
		yield return new WaitForSecondsRealtime(m_indicatorMoveTime);
		yield return new WaitForSecondsRealtime(m_indicatorWaitTime);
		
		if (showLoadingIcon) {
			m_canvasGroup.alpha = 0.0f;
			m_iconWhite.SetActive(false);
			m_iconBlack.SetActive(false);
            enabled = false;
		}
		
		// Added half-second realtime pause after the icon is hidden and before the fade-in.
		yield return new WaitForSecondsRealtime(0.5f);
		
		//オーディオをフェードイン.
		AudioManager.Instance.FadeInAudioMixerVolumeRatio(false, true, true, false, true, false, fadeTime);
		
		//フェードイン.
		FadeController.Instance.FadeIn(easeType, true, RETURN_TO_TITLE_FADE_TIME, fadeColor);
        // The screen fade uses the fixed RETURN_TO_TITLE_FADE_TIME (1.0 s) while the audio fade-in
        // uses fadeTime; the flag is cleared only after the screen fade ends.
        while (FadeController.Instance.IsFading) {
            yield return null;
        }
		
		//操作不能解除.
		TemporaryData.Instance.m_isChangeScene = false;
    }

    //===================================
    //シーン遷移終了時に呼び出されるコールバック
    //@param なし
    //@return なし
    //===================================
    private void _EndChangeSceneCallback(){
        //全域調整反映
        OptionData.Instance.InitLiftGammaGain();
        // Called after the new scene is active, so gamma, brightness, volume and camera options
        // are applied again for the new scene.
        OptionData.Instance.ApplyBrightness();

        //音量調整反映
        OptionData.Instance.ApplyOptionVolume();

        //カメラ設定反映
        OptionData.Instance.ApplyVirtualCamera();
        // FOV is applied after the virtual camera settings, keeping the order used in every
        // transition.
        OptionData.Instance.ApplyCameraFov();
    }
}
