/*
 * Sets the game up on Awake: turns Unity logging off, then initializes the input, volume, option,
 * system, player, temporary, text, fade and scene-change singletons one after another in that
 * order.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// ゲーム管理
/// </summary>
public class GameManager : MonoBehaviour
{
	private void Awake()
	{
		Debug.unityLogger.logEnabled = false;

		InitGameManager();
	}

	public void InitGameManager()
	{
		// 入力管理クラスの初期化
		SingletonMonoBehaviour<NsInputManager>.Instance.Init();

		// 音量管理クラスの初期化
		SingletonMonoBehaviour<VolumeController>.Instance.Init();

		//オプションデータの初期化
		SingletonMonoBehaviour<OptionData>.Instance.Init();

		//システムデータの初期化
		SingletonMonoBehaviour<SystemData>.Instance.Init();

        //プレイヤーデータの初期化
        SingletonMonoBehaviour<PlayerData>.Instance.Init();

        //テンポラリデータの初期化
        SingletonMonoBehaviour<TemporaryData>.Instance.Init();

        //テキスト管理クラスの初期化
        SingletonMonoBehaviour<TextManager>.Instance.Init();

        // フェードのオブジェクトの初期化
        SingletonMonoBehaviour<FadeController>.Instance.Init();

		// シーンチェンジャーの初期化
		SingletonMonoBehaviour<SceneChanger>.Instance.Init();
	}

	/// <summary>
	/// Stops every running DOTween tween, not only this object's, so none keep animating after this
	/// manager is disabled.
	/// </summary>
	private void OnDisable()
	{
		// DT全キル
		DOTween.KillAll();
	}
}
