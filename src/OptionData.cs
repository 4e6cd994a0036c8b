/*
 * Holds the player's option settings, saves them to two Easy Save files (options and Rewired key
 * bindings), and pushes them into rendering, audio, text, camera and UI systems. Init runs first:
 * it builds the brightness baseline list, then either loads both files or picks first-run defaults
 * and saves them, and finally calls ApplyOptionData. The Load methods set fields, the Save methods
 * write the fields, and ApplyOptionData reads the fields and sets engine state. Each frame, Update
 * estimates the frame rate and eases a dynamic resolution scale toward a goal. It does this only
 * when vsync is off, dynamic resolution is on and the FPS limit is finite.
 */
using ES3Internal;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using Cinemachine;
using Rewired;

/// <summary>
/// A single instance holds every option as a public field, so other systems read the current values
/// straight off OptionData.Instance.
/// </summary>
public class OptionData : SingletonMonoBehaviour<OptionData>
{
	/// <summary>
	/// One selectable screen size. It is serializable so the list can be filled in the inspector; a
	/// new entry defaults to 1280x720.
	/// </summary>
	[Serializable]
	public class ScreenResolutionData
	{
		public int width;
		public int height;

		public ScreenResolutionData()
		{
			width = 1280;
			height = 720;
		}
	}

	/// <summary>
	/// Pairs a LiftGammaGain override found in a scene volume with the gamma and gain w values it
	/// had when first found. ApplyBrightness offsets from these stored values, so applying
	/// brightness again replaces the old offset instead of adding to it.
	/// </summary>
	public class LiftGammaGainData
	{
		public LiftGammaGain m_liftGammaGain;
		public float m_gammaValue;
		public float m_gainValue;

		public LiftGammaGainData()
		{
			m_liftGammaGain = null;
			m_gammaValue = 1.0f;
			m_gainValue = 1.0f;
		}
	}

	/// <summary>
	/// Indexed by CameraFovType, so entry order must match FOV_70 through FOV_90. The array has
	/// five entries, so MAX_NUM is not a valid index.
	/// </summary>
	private readonly float[] CAMERA_FOV = new float[]
	{//16:9で水平fovが70／75／80／85／90の時の垂直方向fov
		42.9956664462496f,
		46.69212f,
		50.53402f,
		54.53644f,
		58.71551f
	};
	/// <summary>
	/// Init and IsEnableMuteLicencedMusic both read this value, and Init copies it into
	/// m_muteLisencedMusic after loading, so the saved mute value never survives into play.
	/// </summary>
	private const bool ENABLE_MUTE_LICENCED_MUSIC = false; //ライセンス楽曲をミュートする
	/// <summary>
	/// Only written to the file. LoadOptionData checks that the key exists and never compares its
	/// value.
	/// </summary>
	private const int OPTION_DATA_VERSION = 1;
	private const string OPTION_DATA_NAME = "option.sav";
	private const string KEYBIND_DATA_NAME = "keybind.sav";
	/// <summary>
	/// The frame rate is measured once the window passes 1/4 second, so about four times a second.
	/// </summary>
	private const int FPS_UPDATE_RATE = 4;
	/// <summary>
	/// Update adds 10 (big) or 3 (small) per qualifying frame, and raises the scale goal once the
	/// counter reaches 300. With the big step that takes 30 frames in a row without a drop in
	/// between.
	/// </summary>
	private const int ScaleRaiseCounterLimit = 300;
	private const int ScaleRaiseCounterSmallIncrement = 3;
	private const int ScaleRaiseCounterBigIncrement = 10;
	/// <summary>
	/// Both values are fractions of the frame-time goal. The small raise step needs at least 10%
	/// spare time per measured frame and a current frame under 5% of the goal.
	/// </summary>
	private const float HeadroomThreshold = 0.1f;
	private const float DeltaThreshold = 0.05f;
	/// <summary>
	/// Each raise adds between 0.025 (0.05 × 0.5) and 0.05 (0.05 × 1.0) to the scale goal,
	/// depending on where spare time / goal falls in 0.5..1.0.
	/// </summary>
	private const float ScaleIncreaseBasis = 0.05f;
	private const float ScaleHeadroomClampMin = 0.5f;
	private const float ScaleHeadroomClampMax = 1.0f;
	private const float ScaleIncreaseSmallFactor = 0.5f;
	private const float ScaleIncreaseBigFactor = 1.0f;
	public enum Languages
	{
		JAPANESE,
		ENGLISH,
		CHINESE_SIMPLIFIED,
		KOREAN,
		GERMAN,
		ITALIAN,
		RUSSIAN,
		INDONESIAN,
		BRAZILIAN,
		/// <summary>
		/// Count sentinel, not a selectable language.
		/// </summary>
		MAX_NUM,
	}

	[Header("言語ID")]
	public Languages m_textLanguage = Languages.ENGLISH;

	public enum SubtitleTextSize
	{
		EXTRA_SMALL,
		SMALL,
		MEDIUM,
		LARGE,
		EXTRA_LARGE,
	}

	[Header("字幕サイズ")]
	public SubtitleTextSize m_subtitleTextSize = SubtitleTextSize.MEDIUM;

	[Header("字幕の背景表示")]
	public bool m_subtitleBackground = true;

	public enum RunInputType
	{
		TOGGLE,
		HOLD,
		MAX_NUM
	}

	[Header("走り操作タイプ")]
	public RunInputType m_runInputType = RunInputType.HOLD;

	public enum CrouchInputType
	{
		TOGGLE,
		HOLD,
		MAX_NUM
	}

	[Header("しゃがみ操作タイプ")]
	public CrouchInputType m_crouchInputType = CrouchInputType.HOLD;

	public enum CameraInvertType
	{
		NONE,
		VERTICAL,
		HORIZONTAL,
		BOTH,
		MAX_NUM,
	}

	[Header("カメラ操作反転")]
	public CameraInvertType m_cameraInvertType = CameraInvertType.NONE;

	[Header("カメラ感度(マウス)")]
	public int m_cameraSensitivityMouse = 5;

	[Header("カメラ感度(コントローラー)")]
	public int m_cameraSensitivityController = 5;

	public enum CameraFovType
	{
		FOV_70,
		FOV_75,
		FOV_80,
		FOV_85,
		FOV_90,
		MAX_NUM
	}

	[Header("カメラFOV")]
	public CameraFovType m_cameraFieldOfView = CameraFovType.FOV_80;

	[Header("カメラ揺れ表現")]
	public bool m_enableCameraShake = true;

	[Header("カメラ揺れの強さ")]
	[SerializeField]
	public int m_cameraShakeStrength = 10;

	[Header("イベントカメラ揺れ表現")]
	public bool m_enableEventCameraShake = true;

	[Header("画面中央の点表示")]
	public bool m_enableCenterDot = false;

	[Header("コントローラー振動")]
	public bool m_enableVibration = true;

	[Header("マスター音量")]
	public int m_masterVolume = 8;

	[Header("ボイス音量")]
	public int m_voiceVolume = 8;

	[Header("BGM音量")]
	public int m_bgmVolume = 8;

	[Header("SE音量")]
	public int m_soundEffectsVolume = 8;

	[Header("システムSE音量")]
	public int m_systemSoundEffectsVolume = 8;

	[Header("ライセンス楽曲をミュートする")]
	public bool m_muteLisencedMusic = false;

	[Header("対応解像度一覧")]
	public ScreenResolutionData[] m_supportScreenResolutions;

	[Header("解像度ID")]
	public int m_screenResolution;

	[Header("全画面表示")]
	public bool m_fullscreen;

	[Header("垂直同期")]
	public bool m_vsync;

	[Header("明るさ")]
	public int m_brightness = 10;

	public enum FpsLimit
	{
		FPS_30,
		FPS_60,
		FPS_120,
		FPS_UNLIMITED
	}

	[Header("FPS")]
	public FpsLimit m_fpsLimit = FpsLimit.FPS_60;
	/// <summary>
	/// Frames per second from the last completed measuring window. -1 means no measurement yet, and
	/// Update skips scaling while it is not positive.
	/// </summary>
	private float m_currentFrameRate = -1.0f;

	[Header("動的解像度")]
	[SerializeField]
	public bool m_dynamicResolution = true;
	/// <summary>
	/// The value handed to HDRP as a min/max lerp factor. It moves toward
	/// m_dynamicResolutionScaleGoal by at most 1.0 per unscaled second; both stay within 0..1
	/// through Clamp01 on the goal.
	/// </summary>
	private float m_dynamicResolutionScale = 1.0f;
	private float m_dynamicResolutionScaleGoal = 1.0f;

	[Header("レンダリング品質")]
	[SerializeField]
	public int m_renderingQuality = 5;
	/// <summary>
	/// Created in Init before InitLiftGammaGain fills it, so ApplyBrightness should not run before
	/// Init.
	/// </summary>
	private List<LiftGammaGainData> m_liftGammaGainList;

	public enum TextureQuality
	{
		LOW,
		MEDIUM,
		HIGH,
		MAX_NUM,
	}

	[Header("テクスチャ品質")]
	public TextureQuality m_textureQuality = TextureQuality.HIGH;

	public enum TextureFiltering
	{
		NONE,
		LOW,
		HIGH,
		MAX_NUM,
	}

	[Header("テクスチャフィルタリング")]
	public TextureFiltering m_textureFiltering = TextureFiltering.LOW;

	public enum AntialiasingType
	{
		NONE,
		FXAA,
		TAA,
		SMAA,
		MAX_NUM,
	}

	[Header("アンチエイリアス")]
	public AntialiasingType m_antialiasingType = AntialiasingType.TAA;

	public enum ShadowQuality
	{
		LOW,
		MEDIUM,
		HIGH,
		ULTRA,
		MAX_NUM,
	}

	[Header("影品質")]
	public ShadowQuality m_shadowQuality = ShadowQuality.HIGH;

	public enum ContactShadowQuality
	{
		NONE,
		LOW,
		MEDIUM,
		HIGH,
		MAX_NUM,
	}

	[Header("コンタクトシャドウ")]
	public ContactShadowQuality m_contactShadowQuality = ContactShadowQuality.MEDIUM;

	public enum AmbientOcclusionQuality
	{
		NONE,
		LOW,
		MEDIUM,
		HIGH,
		MAX_NUM,
	}

	[Header("アンビエントオクルージョン")]
	public AmbientOcclusionQuality m_ambientOcclusionQuality = AmbientOcclusionQuality.MEDIUM;

	public enum BloomQuality
	{
		NONE,
		LOW,
		MEDIUM,
		HIGH,
		MAX_NUM,
	}

	[Header("ブルーム")]
	public BloomQuality m_bloomQuality = BloomQuality.MEDIUM;

	[Header("ボリュームライト")]
	public bool m_volumeLight = true;

	[Header("モーションブラー")]
	public bool m_motionBlur = true;

	/// <summary>
	/// Frame count and elapsed unscaled time for the current measuring window.
	/// </summary>
	private int m_fpsFrameCount;
	/// <summary>
	/// Number of raise points earned since the last raise or the last over-budget measurement.
	/// </summary>
	private int m_scaleRaiseCounter;
	private float m_fpsDeltaTime;

	/// <summary>
	/// The three early returns match the conditions under which ApplyRenderingQuality installs the
	/// fixed quality scaler instead, so exactly one of the two scalers is driven.
	/// </summary>
	void Update()
	{
		if(m_vsync) return;
		if(!m_dynamicResolution) return;
		if(m_fpsLimit == FpsLimit.FPS_UNLIMITED) return;
		// While the scene-change blackout is up, all measuring state and the scale go back to full
		// size. This keeps load hitches out of the next measurement and makes a new scene start at
		// 1.0.
		if(TemporaryData.Instance.m_isChangeSceneBlackOut)
		{
			m_fpsFrameCount = 0;
            m_fpsDeltaTime = 0.0f;
			m_currentFrameRate = -1.0f;
			m_dynamicResolutionScale = 1.0f;
			m_dynamicResolutionScaleGoal = 1.0f;
			DynamicResolutionHandler.SetDynamicResScaler(GetDynamicResolutionScale, DynamicResScalePolicyType.ReturnsMinMaxLerpFactor);
			return;
		}
		
		// Unscaled time keeps measuring correctly when the game is paused or slowed through
		// timeScale.
		float unscalDeltaTime = Time.unscaledDeltaTime;
		m_fpsDeltaTime += unscalDeltaTime;
		m_fpsFrameCount++;

		if(m_fpsDeltaTime > 1.0f / FPS_UPDATE_RATE) //1秒に4回計測
        {
            // Example: 15 frames over 0.26 s gives about 57.7 fps. The window then restarts at
            // zero.
            m_currentFrameRate = m_fpsFrameCount / m_fpsDeltaTime;
            m_fpsFrameCount = 0;
            m_fpsDeltaTime = 0.0f;
        }		
		
		if(m_currentFrameRate <= 0.0f)
		{
			return;
		}

		// Goals sit 5 fps under each cap (25/55/115) so that frames locked at the cap still count
		// as having headroom. FPS_UNLIMITED never gets here because of the early return above.
		float frameRateGoal = 0.0f;
		switch(m_fpsLimit)
		{
		case FpsLimit.FPS_30:  frameRateGoal = 1.0f/25.0f;  break;
		case FpsLimit.FPS_60:  frameRateGoal = 1.0f/55.0f;  break;
		case FpsLimit.FPS_120: frameRateGoal = 1.0f/115.0f; break;
		}
		
		// Per-frame time at the measured rate. deltaTime below is the spare time per frame:
		// positive means faster than the goal.
		float currentFrameRateSecond = 1.0f / m_currentFrameRate;

		//frameRateGoalからcurrentFrameRateSecondを引いた値がマイナスかどうか
		float deltaTime = frameRateGoal - currentFrameRateSecond;
		// Over budget: the goal drops in proportion to the shortfall and raise progress resets.
		// Example at FPS_60: goal 1/55 ≈ 0.01818 s, measured 45 fps ≈ 0.02222 s, deltaTime ≈
		// -0.00404, ratio ≈ -0.222, so a goal of 1.0 becomes about 0.778. The same measurement
		// lowers the goal again every frame until a new window completes.
		if(deltaTime < 0.0f)
		{
			m_scaleRaiseCounter = 0;
			float ratio = deltaTime / frameRateGoal;
			m_dynamicResolutionScaleGoal = Mathf.Clamp01(m_dynamicResolutionScaleGoal + ratio);
		}else
		{
			// Compares this frame's raw duration with the measured spare time. Example: 60 fps
			// measured against the 55 goal leaves about 0.0015 s spare, and a normal 0.0167 s
			// frame exceeds that, so the big step applies.
			if(unscalDeltaTime > deltaTime)
			{
				m_scaleRaiseCounter += ScaleRaiseCounterBigIncrement;
			}else
			{
				float headroomThreshold = frameRateGoal * HeadroomThreshold;
				float headroomDelta = frameRateGoal * DeltaThreshold;
				// The small step applies only when the spare time exceeds 10% of the goal and this
				// frame took under 5% of the goal.
				if(deltaTime > headroomThreshold  && unscalDeltaTime < headroomDelta)
				{
					m_scaleRaiseCounter += ScaleRaiseCounterSmallIncrement;
				}
			}
			
			if(m_scaleRaiseCounter >= ScaleRaiseCounterLimit){
				m_scaleRaiseCounter = 0;
				// Maps spare time / goal from 0.5..1.0 onto 0..1, clamping outside. Example: 60
				// fps against the 55 goal gives about 0.083, which clamps to 0.5 and gives factor
				// 0, so the increase is 0.05 × 0.5 = 0.025.
				float headroomFactor = (Mathf.Clamp(deltaTime / frameRateGoal, ScaleHeadroomClampMin, ScaleHeadroomClampMax) - ScaleHeadroomClampMin) / (ScaleHeadroomClampMax - ScaleHeadroomClampMin);
				var scaleIncrease = ScaleIncreaseBasis * Mathf.Lerp(ScaleIncreaseSmallFactor, ScaleIncreaseBigFactor, headroomFactor);
				m_dynamicResolutionScaleGoal = Mathf.Clamp01(m_dynamicResolutionScaleGoal + scaleIncrease);
			}
		}
		// Limits the change to 1.0 per second. At about 0.02 s per frame the scale moves at most
		// about 0.02 per frame, even when the goal jumps.
		m_dynamicResolutionScale = Mathf.MoveTowards(m_dynamicResolutionScale, m_dynamicResolutionScaleGoal, 1.0f * unscalDeltaTime);
		// Installed again every frame so the handler always uses this scaler after anything else
		// swapped it out.
		DynamicResolutionHandler.SetDynamicResScaler(GetDynamicResolutionScale, DynamicResScalePolicyType.ReturnsMinMaxLerpFactor);
	}

	/// <summary>
	/// The brightness list must exist before ApplyOptionData runs, because ApplyBrightness walks
	/// it.
	/// </summary>
	public void Init()
	{
		m_liftGammaGainList = new List<LiftGammaGainData>();
		InitLiftGammaGain();

		// On a first run the language comes from the OS and the remaining fields keep their
		// inspector defaults. Both files are then written right away, so the next launch takes the
		// load path.
		if(ES3.FileExists(OPTION_DATA_NAME))
		{
			LoadOptionData();
			LoadKeyBindData();
		}
		else
		{
			//デフォルトの言語を設定
			switch(Application.systemLanguage)
			{
				//ボイスが適用された言語
				case SystemLanguage.Japanese:
					m_textLanguage = Languages.JAPANESE;
					break;
				case SystemLanguage.Chinese:
				case SystemLanguage.ChineseSimplified:
					m_textLanguage = Languages.CHINESE_SIMPLIFIED;
					break;
				case SystemLanguage.Korean:
					m_textLanguage = Languages.KOREAN;
					break;
				case SystemLanguage.German:
					m_textLanguage = Languages.GERMAN;
					break;
				case SystemLanguage.Italian:
					m_textLanguage = Languages.ITALIAN;
					break;
				case SystemLanguage.Russian:
					m_textLanguage = Languages.RUSSIAN;
					break;
				case SystemLanguage.Indonesian:
					m_textLanguage = Languages.INDONESIAN;
					break;
				case SystemLanguage.Portuguese:
					m_textLanguage = Languages.BRAZILIAN;
					break;
				//Default
				default:
					m_textLanguage = Languages.ENGLISH;
					break;
			}

			// On a Steam Deck the Steam client language replaces the OS choice, and larger
			// subtitles, resolution index 1, fullscreen, vsync off and medium shadows become the
			// first-run defaults.
			if(GameObject.FindWithTag("SteamWorks"))
			{
				if(SteamManager.Initialized)
				{
					if(SteamManager.IsSteamRunningOnSteamDeck())
					{
						string steamLanguage = SteamManager.GetSteamLanguage();
						//https://partner.steamgames.com/doc/store/localization/languages
						switch(steamLanguage)
						{
							case "japanese":               m_textLanguage = Languages.JAPANESE; break;
							case "schinese":
							case "tchinese":               m_textLanguage = Languages.CHINESE_SIMPLIFIED; break;
							case "koreana":                m_textLanguage = Languages.KOREAN; break;
							case "german":                 m_textLanguage = Languages.GERMAN; break;
							case "italian":                m_textLanguage = Languages.ITALIAN; break;
							case "russian":                m_textLanguage = Languages.RUSSIAN; break;
							case "indonesian":             m_textLanguage = Languages.INDONESIAN; break;
							case "brazilian":              m_textLanguage = Languages.BRAZILIAN; break;
							default:                       m_textLanguage = Languages.ENGLISH; break;
						}
						m_subtitleTextSize      = OptionData.SubtitleTextSize.EXTRA_LARGE;
						m_screenResolution      = 1;
						m_fullscreen            = true;
						m_vsync                 = false;
						m_shadowQuality         = OptionData.ShadowQuality.MEDIUM;
					}
				}
			}

			SaveOptionData();
			SaveKeyBindData();
		}

		// Applied after both load and first-run paths, so the constant always wins over the stored
		// or default field value.
		m_muteLisencedMusic = ENABLE_MUTE_LICENCED_MUSIC;
		ApplyOptionData();
	}

	/// <summary>
	/// Writes every key into Easy Save's in-memory cache and then stores the file once, instead of
	/// writing to disk for each key.
	/// </summary>
	public void SaveOptionData()
	{
		ES3Settings settings = new ES3Settings(new Enum[] { ES3.Location.Cache });
		string fileName = OPTION_DATA_NAME;

		//オプションデータを読み込むためのマスターキー
		ES3.Save<string>("master_option_nasus", "dummy", fileName, settings);
		ES3.Save<int>("version", OPTION_DATA_VERSION, fileName, settings);

		ES3.Save<Languages>("textLanguage", m_textLanguage, fileName, settings);

		ES3.Save<SubtitleTextSize>("subtitleTextSize", m_subtitleTextSize, fileName, settings);

		ES3.Save<bool>("subtitleBackground", m_subtitleBackground, fileName, settings);

		ES3.Save<FpsLimit>("fpsLimit", m_fpsLimit, fileName, settings);

		ES3.Save<RunInputType>("runInputType", m_runInputType, fileName, settings);

		ES3.Save<CrouchInputType>("crouchInputType", m_crouchInputType, fileName, settings);

		ES3.Save<CameraInvertType>("cameraInvertType", m_cameraInvertType, fileName, settings);

		ES3.Save<int>("cameraSensitivityMouse", m_cameraSensitivityMouse, fileName, settings);

		ES3.Save<int>("cameraSensitivityController", m_cameraSensitivityController, fileName, settings);

		ES3.Save<CameraFovType>("cameraFieldOfView", m_cameraFieldOfView, fileName, settings);

		ES3.Save<bool>("enableCameraShake", m_enableCameraShake, fileName, settings);

		ES3.Save<int>("cameraShakeStrength", m_cameraShakeStrength, fileName, settings);
		
		ES3.Save<bool>("enableEventCameraShake", m_enableEventCameraShake, fileName, settings);

		ES3.Save<bool>("enableCenterDot", m_enableCenterDot, fileName, settings);

		ES3.Save<bool>("enableVibration", m_enableVibration, fileName, settings);

		ES3.Save<int>("masterVolume", m_masterVolume, fileName, settings);

		ES3.Save<int>("voiceVolume", m_voiceVolume, fileName, settings);

		ES3.Save<int>("bgmVolume", m_bgmVolume, fileName, settings);

		ES3.Save<int>("soundEffectsVolume", m_soundEffectsVolume, fileName, settings);

		ES3.Save<int>("systemSoundEffectsVolume", m_systemSoundEffectsVolume, fileName, settings);

		ES3.Save<bool>("muteLisencedMusic", m_muteLisencedMusic, fileName, settings);

		ES3.Save<int>("screenResolution", m_screenResolution, fileName, settings);

		ES3.Save<bool>("fullscreen", m_fullscreen, fileName, settings);

		ES3.Save<bool>("vsync", m_vsync, fileName, settings);

		ES3.Save<int>("brightness", m_brightness, fileName, settings);

		ES3.Save<bool>("dynamicResolution", m_dynamicResolution, fileName, settings);
		ES3.Save<int>("renderingQuality", m_renderingQuality, fileName, settings);

		ES3.Save<TextureQuality>("textureQuality", m_textureQuality, fileName, settings);

		ES3.Save<TextureFiltering>("textureFiltering", m_textureFiltering, fileName, settings);

		ES3.Save<AntialiasingType>("antialiasingType", m_antialiasingType, fileName, settings);

		ES3.Save<ShadowQuality>("shadowQuality", m_shadowQuality, fileName, settings);

		ES3.Save<ContactShadowQuality>("contactShadowQuality", m_contactShadowQuality, fileName, settings);

		ES3.Save<AmbientOcclusionQuality>("ambientOcclusionQuality", m_ambientOcclusionQuality, fileName, settings);

		ES3.Save<BloomQuality>("bloomQuality", m_bloomQuality, fileName, settings);

		ES3.Save<bool>("volumeLight", m_volumeLight, fileName, settings);

		ES3.Save<bool>("motionBlur", m_motionBlur, fileName, settings);

		ES3.StoreCachedFile(fileName);

		Debug.Log("オプションデータを保存しました.");
	}

	/// <summary>
	/// Returns false after recreating the data when the file is missing or the marker or version
	/// key is absent. Otherwise each option loads if its key exists. If not, the current field
	/// value is written straight to the file (not the cache) so older files gain new keys over
	/// time.
	/// </summary>
	public bool LoadOptionData()
	{
		string fileName = OPTION_DATA_NAME;
		if(!ES3.FileExists(fileName))
		{
			Debug.Log("オプションデータが見つかりません.");
			// Init reaches this method only when the file exists, so the missing-file path serves
			// other callers.
			_RecreateOptionData(false);
			return false;
		}

		if(!ES3.KeyExists("master_option_nasus", fileName))
		{
			Debug.Log("オプションデータが破損しています.");
			_RecreateOptionData(true);
			return false;
		}

		if(!ES3.KeyExists("version", fileName))
		{
			Debug.Log("オプションデータが破損しています.");
			_RecreateOptionData(true);
			return false;
		}

		if(ES3.KeyExists("textLanguage", fileName))
		{
			m_textLanguage = ES3.Load<Languages>("textLanguage", fileName);
		}
		else
		{
			ES3.Save<Languages>("textLanguage", m_textLanguage, fileName);
		}

		if(ES3.KeyExists("subtitleTextSize", fileName))
		{
			m_subtitleTextSize = ES3.Load<SubtitleTextSize>("subtitleTextSize", fileName);
		}
		else
		{
			ES3.Save<SubtitleTextSize>("subtitleTextSize", m_subtitleTextSize, fileName);
		}

		if(ES3.KeyExists("subtitleBackground", fileName))
		{
			m_subtitleBackground = ES3.Load<bool>("subtitleBackground", fileName);
		}
		else
		{
			ES3.Save<bool>("subtitleBackground", m_subtitleBackground, fileName);
		}

		if(ES3.KeyExists("fpsLimit", fileName))
		{
			m_fpsLimit = ES3.Load<FpsLimit>("fpsLimit", fileName);
		}
		else
		{
			ES3.Save<FpsLimit>("fpsLimit", m_fpsLimit, fileName);
		}

		if(ES3.KeyExists("runInputType", fileName))
		{
			m_runInputType = ES3.Load<RunInputType>("runInputType", fileName);
		}
		else
		{
			ES3.Save<RunInputType>("runInputType", m_runInputType, fileName);
		}

		if(ES3.KeyExists("crouchInputType", fileName))
		{
			m_crouchInputType = ES3.Load<CrouchInputType>("crouchInputType", fileName);
		}
		else
		{
			ES3.Save<CrouchInputType>("crouchInputType", m_crouchInputType, fileName);
		}

		if(ES3.KeyExists("cameraInvertType", fileName))
		{
			m_cameraInvertType = ES3.Load<CameraInvertType>("cameraInvertType", fileName);
		}
		else
		{
			ES3.Save<CameraInvertType>("cameraInvertType", m_cameraInvertType, fileName);
		}

		if(ES3.KeyExists("cameraSensitivityMouse", fileName))
		{
			m_cameraSensitivityMouse = ES3.Load<int>("cameraSensitivityMouse", fileName);
		}
		else
		{
			ES3.Save<int>("cameraSensitivityMouse", m_cameraSensitivityMouse, fileName);
		}

		if(ES3.KeyExists("cameraSensitivityController", fileName))
		{
			m_cameraSensitivityController = ES3.Load<int>("cameraSensitivityController", fileName);
		}
		else
		{
			ES3.Save<int>("cameraSensitivityController", m_cameraSensitivityController, fileName);
		}

		if(ES3.KeyExists("cameraFieldOfView", fileName))
		{
			m_cameraFieldOfView = ES3.Load<CameraFovType>("cameraFieldOfView", fileName);
		}
		else
		{
			ES3.Save<CameraFovType>("cameraFieldOfView", m_cameraFieldOfView, fileName);
		}

		if(ES3.KeyExists("enableCameraShake", fileName))
		{
			m_enableCameraShake = ES3.Load<bool>("enableCameraShake", fileName);
		}
		else
		{
			ES3.Save<bool>("enableCameraShake", m_enableCameraShake, fileName);
		}

		if(ES3.KeyExists("cameraShakeStrength", fileName))
		{
			m_cameraShakeStrength = ES3.Load<int>("cameraShakeStrength", fileName);
		}
		else
		{
			ES3.Save<int>("cameraShakeStrength", m_cameraShakeStrength, fileName);
		}
		
		if(ES3.KeyExists("enableEventCameraShake", fileName))
		{
			m_enableEventCameraShake = ES3.Load<bool>("enableEventCameraShake", fileName);
		}
		else
		{
			ES3.Save<bool>("enableEventCameraShake", m_enableEventCameraShake, fileName);
		}

		if(ES3.KeyExists("enableCenterDot", fileName))
		{
			m_enableCenterDot = ES3.Load<bool>("enableCenterDot", fileName);
		}
		else
		{
			ES3.Save<bool>("enableCenterDot", m_enableCenterDot, fileName);
		}

		if(ES3.KeyExists("enableVibration", fileName))
		{
			m_enableVibration = ES3.Load<bool>("enableVibration", fileName);
		}
		else
		{
			ES3.Save<bool>("enableVibration", m_enableVibration, fileName);
		}

		if(ES3.KeyExists("masterVolume", fileName))
		{
			m_masterVolume = ES3.Load<int>("masterVolume", fileName);
		}
		else
		{
			ES3.Save<int>("masterVolume", m_masterVolume, fileName);
		}

		if(ES3.KeyExists("voiceVolume", fileName))
		{
			m_voiceVolume = ES3.Load<int>("voiceVolume", fileName);
		}
		else
		{
			ES3.Save<int>("voiceVolume", m_voiceVolume, fileName);
		}

		if(ES3.KeyExists("bgmVolume", fileName))
		{
			m_bgmVolume = ES3.Load<int>("bgmVolume", fileName);
		}
		else
		{
			ES3.Save<int>("bgmVolume", m_bgmVolume, fileName);
		}

		if(ES3.KeyExists("soundEffectsVolume", fileName))
		{
			m_soundEffectsVolume = ES3.Load<int>("soundEffectsVolume", fileName);
		}
		else
		{
			ES3.Save<int>("soundEffectsVolume", m_soundEffectsVolume, fileName);
		}

		if(ES3.KeyExists("systemSoundEffectsVolume", fileName))
		{
			m_systemSoundEffectsVolume = ES3.Load<int>("systemSoundEffectsVolume", fileName);
		}
		else
		{
			ES3.Save<int>("systemSoundEffectsVolume", m_systemSoundEffectsVolume, fileName);
		}

		if(ES3.KeyExists("muteLisencedMusic", fileName))
		{
			m_muteLisencedMusic = ES3.Load<bool>("muteLisencedMusic", fileName);
		}
		else
		{
			ES3.Save<bool>("muteLisencedMusic", m_muteLisencedMusic, fileName);
		}

		if(ES3.KeyExists("screenResolution", fileName))
		{
			m_screenResolution = ES3.Load<int>("screenResolution", fileName);
		}
		else
		{
			ES3.Save<int>("screenResolution", m_screenResolution, fileName);
		}

		if(ES3.KeyExists("fullscreen", fileName))
		{
			m_fullscreen = ES3.Load<bool>("fullscreen", fileName);
		}
		else
		{
			ES3.Save<bool>("fullscreen", m_fullscreen, fileName);
		}

		if(ES3.KeyExists("vsync", fileName))
		{
			m_vsync = ES3.Load<bool>("vsync", fileName);
		}
		else
		{
			ES3.Save<bool>("vsync", m_vsync, fileName);
		}

		if(ES3.KeyExists("brightness", fileName))
		{
			m_brightness = ES3.Load<int>("brightness", fileName);
		}
		else
		{
			ES3.Save<int>("brightness", m_brightness, fileName);
		}

		if(ES3.KeyExists("dynamicResolution", fileName))
		{
			m_dynamicResolution = ES3.Load<bool>("dynamicResolution", fileName);
		}
		else
		{
			ES3.Save<bool>("dynamicResolution", m_dynamicResolution, fileName);
		}
		if(ES3.KeyExists("renderingQuality", fileName))
		{
			m_renderingQuality = ES3.Load<int>("renderingQuality", fileName);
		}
		else
		{
			ES3.Save<int>("renderingQuality", m_renderingQuality, fileName);
		}

		if(ES3.KeyExists("textureQuality", fileName))
		{
			m_textureQuality = ES3.Load<TextureQuality>("textureQuality", fileName);
		}
		else
		{
			ES3.Save<TextureQuality>("textureQuality", m_textureQuality, fileName);
		}

		if(ES3.KeyExists("textureFiltering", fileName))
		{
			m_textureFiltering = ES3.Load<TextureFiltering>("textureFiltering", fileName);
		}
		else
		{
			ES3.Save<TextureFiltering>("textureFiltering", m_textureFiltering, fileName);
		}

		if(ES3.KeyExists("antialiasingType", fileName))
		{
			m_antialiasingType = ES3.Load<AntialiasingType>("antialiasingType", fileName);
		}
		else
		{
			ES3.Save<AntialiasingType>("antialiasingType", m_antialiasingType, fileName);
		}

		if(ES3.KeyExists("shadowQuality", fileName))
		{
			m_shadowQuality = ES3.Load<ShadowQuality>("shadowQuality", fileName);
		}
		else
		{
			ES3.Save<ShadowQuality>("shadowQuality", m_shadowQuality, fileName);
		}

		if(ES3.KeyExists("contactShadowQuality", fileName))
		{
			m_contactShadowQuality = ES3.Load<ContactShadowQuality>("contactShadowQuality", fileName);
		}
		else
		{
			ES3.Save<ContactShadowQuality>("contactShadowQuality", m_contactShadowQuality, fileName);
		}

		if(ES3.KeyExists("ambientOcclusionQuality", fileName))
		{
			m_ambientOcclusionQuality = ES3.Load<AmbientOcclusionQuality>("ambientOcclusionQuality", fileName);
		}
		else
		{
			ES3.Save<AmbientOcclusionQuality>("ambientOcclusionQuality", m_ambientOcclusionQuality, fileName);
		}

		if(ES3.KeyExists("bloomQuality", fileName))
		{
			m_bloomQuality = ES3.Load<BloomQuality>("bloomQuality", fileName);
		}
		else
		{
			ES3.Save<BloomQuality>("bloomQuality", m_bloomQuality, fileName);
		}

		if(ES3.KeyExists("volumeLight", fileName))
		{
			m_volumeLight = ES3.Load<bool>("volumeLight", fileName);
		}
		else
		{
			ES3.Save<bool>("volumeLight", m_volumeLight, fileName);
		}

		if(ES3.KeyExists("motionBlur", fileName))
		{
			m_motionBlur = ES3.Load<bool>("motionBlur", fileName);
		}
		else
		{
			ES3.Save<bool>("motionBlur", m_motionBlur, fileName);
		}

		Debug.Log("オプションデータを読み込みました.");
		return true;
	}

	/// <summary>
	/// Pushes every option into its system. Call it after any field change; the fields themselves
	/// affect only the dynamic resolution loop in Update.
	/// </summary>
	public void ApplyOptionData()
	{
		SingletonMonoBehaviour<TextManager>.Instance.UpdateLocale();
		SingletonMonoBehaviour<AudioManager>.Instance.UpdateAudioMixerVolume();
		_ApplyScreenResolution();
		// Vsync and the frame cap are mutually exclusive here: with vsync on, the target rate is
		// -1 and the FPS limit is ignored.
		QualitySettings.vSyncCount = m_vsync ? 1 : 0;
		if(m_vsync)
		{
			Application.targetFrameRate = -1;
		}else
		{
			switch(m_fpsLimit)
			{
				case FpsLimit.FPS_30:        Application.targetFrameRate = 30;  break;
				case FpsLimit.FPS_60:        Application.targetFrameRate = 60;  break;
				case FpsLimit.FPS_120:       Application.targetFrameRate = 120;  break;
				case FpsLimit.FPS_UNLIMITED: Application.targetFrameRate = -1; break;
			}
		}
		
		ApplyBrightness();

		ApplyRenderingQuality();
		foreach(HeadController player in ObjectExtension.GetComponentsInActiveScene<HeadController>(true))
		{
			player.UpdateCameraShakeStrength();
		}

		// HIGH (2) gives limit 0 (full-size textures), MEDIUM gives 1 (half size), LOW gives 2
		// (quarter size). Reordering TextureQuality would change this mapping.
		QualitySettings.masterTextureLimit = 2 - (int) m_textureQuality;

		switch(m_textureFiltering)
		{
			case TextureFiltering.NONE: QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;   break;
			case TextureFiltering.LOW:  QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable; break;
			case TextureFiltering.HIGH: QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable; break;
		}

		ApplyOptionVolume();
		
		//プレイヤーが生成されていたらカメラ挙動を再度反映
		ApplyVirtualCamera();
		ApplyCameraFov();

		//オプション更新を表示中GUIにも反映
		if (!!UICaptionAndChoices.Instance)
		{
			UICaptionAndChoices.Instance.UpdateOption();
			UICaptionAndChoices.Instance.UpdateCenterDot();
		}
	}

	/// <summary>
	/// Stores Rewired maps from the Default category and layout for keyboard 0, mouse 0 and the
	/// current joystick. Any map that is null is left out of the file.
	/// </summary>
	public void SaveKeyBindData()
	{
		ES3Settings settings = new ES3Settings(new Enum[] { ES3.Location.Cache });
		string fileName = KEYBIND_DATA_NAME;

		ControllerMap keyboardMap = NsInputManager.Instance.GetPlayer().controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default");
		ControllerMap mouseMap = NsInputManager.Instance.GetPlayer().controllers.maps.GetMap(ControllerType.Mouse, 0, "Default", "Default");
		ControllerMap padMap = NsInputManager.Instance.GetPlayer().controllers.maps.GetMap(ControllerType.Joystick, NsInputManager.Instance.GetCurrentControllerId(), "Default", "Default");

		//キーバインドデータを読み込むためのマスターキー
		ES3.Save<string>("master_keybind_nasus", "dummy", fileName, settings);
		if(keyboardMap != null)
		{
			ES3.Save<string>("keyboardMap", keyboardMap.ToJsonString(), fileName, settings);
		}
		if(mouseMap != null)
		{
			ES3.Save<string>("mouseMap", mouseMap.ToJsonString(), fileName, settings);
		}
		if(padMap != null)
		{
			// The pad map is saved together with its hardware GUID so that a load can tell whether
			// the same controller model is attached.
			string padGuid = padMap.hardwareGuid.ToString();
			ES3.Save<string>("padGuid", padGuid, fileName, settings);
			ES3.Save<string>("padMap", padMap.ToJsonString(), fileName, settings);
		}

		ES3.StoreCachedFile(fileName);

		Debug.Log("キーバインドデータを保存しました.");
	}

	/// <summary>
	/// Like LoadOptionData, returns false and rewrites the file when it is missing or lacks its
	/// marker key. A device's maps are cleared and rebuilt only when stored JSON for it is present
	/// and not empty.
	/// </summary>
	public bool LoadKeyBindData()
	{
		string fileName = KEYBIND_DATA_NAME;
		if(!ES3.FileExists(fileName))
		{
			Debug.Log("キーバインドデータが見つかりません.");
			_RecreateKeyBindData(false);
			return false;
		}

		if(!ES3.KeyExists("master_keybind_nasus", fileName))
		{
			Debug.Log("キーバインドデータが破損しています.");
			_RecreateKeyBindData(true);
			return false;
		}

		if(ES3.KeyExists("keyboardMap", fileName))
		{
			string keyboardMapJson = ES3.Load<string>("keyboardMap", fileName);
			if(!string.IsNullOrEmpty(keyboardMapJson))
			{
				NsInputManager.Instance.GetPlayer().controllers.maps.ClearMaps(ControllerType.Keyboard, true);
				NsInputManager.Instance.GetPlayer().controllers.maps.AddMapFromJson(ControllerType.Keyboard, 0, keyboardMapJson);
			}
		}

		if(ES3.KeyExists("mouseMap", fileName))
		{
			string mouseMapJson = ES3.Load<string>("mouseMap", fileName);
			if(!string.IsNullOrEmpty(mouseMapJson))
			{
				NsInputManager.Instance.GetPlayer().controllers.maps.ClearMaps(ControllerType.Mouse, true);
				NsInputManager.Instance.GetPlayer().controllers.maps.AddMapFromJson(ControllerType.Mouse, 0, mouseMapJson);
			}
		}

		// Both pad keys must be present. With only one of them, the joystick keeps whatever map it
		// currently has.
		if(ES3.KeyExists("padGuid", fileName) && ES3.KeyExists("padMap", fileName))
		{
			ControllerMap padMap = NsInputManager.Instance.GetPlayer().controllers.maps.GetMap(ControllerType.Joystick, NsInputManager.Instance.GetCurrentControllerId(), "Default", "Default");
			if(padMap != null)
			{
				if(ES3.Load<string>("padGuid", fileName) == padMap.hardwareGuid.ToString())
				{
					string padMapJson = ES3.Load<string>("padMap", fileName);
					if(!string.IsNullOrEmpty(padMapJson))
					{
						NsInputManager.Instance.GetPlayer().controllers.maps.ClearMaps(ControllerType.Joystick, true);
						NsInputManager.Instance.GetPlayer().controllers.maps.AddMapFromJson(ControllerType.Joystick, NsInputManager.Instance.GetCurrentControllerId(), padMapJson);
					}
				}else
				{
					//保存時と別のコントローラーならデフォルトに戻す
					NsInputManager.Instance.GetPlayer().controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
				}
			}
		}

		Debug.Log("キーバインドデータを読み込みました.");
		return true;
	}

	/// <summary>
	/// Returns the vertical FOV for a setting. Example: FOV_80 (index 2) gives about 50.53.
	/// </summary>
	public float GetCamereFov(CameraFovType fovType)
	{
		return CAMERA_FOV[(int)fovType];
	}

	/// <summary>
	/// Expects at least one supported resolution and an in-range m_screenResolution; neither is
	/// checked. The monitor maximum starts from entry 0, so entry 0 is always treated as fitting.
	/// </summary>
	private void _ApplyScreenResolution()
	{
		Resolution[] resList = Screen.resolutions;
		int maxWidth  = m_supportScreenResolutions[0].width ; //m_supportScreenResolutionに対応する解像度候補
		int maxHeight = m_supportScreenResolutions[0].height;

		// Width and height maxima are taken separately, so they can come from different monitor
		// modes.
		if(resList.Length > 0)
		{
			//モニターが対応している最大解像度は
			foreach(var item in resList)
            {
                if (item.width > maxWidth) {
                    maxWidth = item.width;
                }
                if (item.height > maxHeight) {
                    maxHeight = item.height;
                }
			}
		}

		//最大解像度を超えた場合はスキップする
		while(m_screenResolution > 0 && (m_supportScreenResolutions[m_screenResolution].width > maxWidth || m_supportScreenResolutions[m_screenResolution].height > maxHeight))
		{
			// Steps down to the largest lower entry that fits. Example: entries 1280x720,
			// 1920x1080, 2560x1440 with a 1920x1080 monitor turn index 2 into 1.
			--m_screenResolution;
		}
		Screen.SetResolution(m_supportScreenResolutions[m_screenResolution].width, m_supportScreenResolutions[m_screenResolution].height, m_fullscreen);
	}

	/// <summary>
	/// True when height/width is about 10/16. Example: 1920x1200 gives 0.625 and returns true;
	/// 1920x1080 gives 0.5625 and returns false.
	/// </summary>
	public bool GetAspectRatioFlag()
	{
		//解像度16：10かどうか
		if(Mathf.Approximately((float)m_supportScreenResolutions[m_screenResolution].height / (float)m_supportScreenResolutions[m_screenResolution].width, (10f / 16f)))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Clears the list first so repeated calls do not add duplicates. Only LiftGammaGain overrides
	/// on Volume-tagged objects existing at call time are captured, and each one's current gamma
	/// and gain w values are recorded as the baseline.
	/// </summary>
	public void InitLiftGammaGain()
	{
		m_liftGammaGainList.Clear();
		GameObject[] gameObjectArray = GameObject.FindGameObjectsWithTag("Volume");
		foreach(GameObject thisObject in gameObjectArray)
		{
			LiftGammaGain liftGammaGain;
			thisObject.GetComponent<Volume>().profile.TryGet(out liftGammaGain);
			if(!!liftGammaGain)//リフトガンマゲインのPostProcessデータが見つかった
			{
				LiftGammaGainData liftGammaGainData = new LiftGammaGainData();
				liftGammaGainData.m_liftGammaGain = liftGammaGain;
				liftGammaGainData.m_gammaValue = liftGammaGain.gamma.value.w;
				liftGammaGainData.m_gainValue = liftGammaGain.gain.value.w;
				m_liftGammaGainList.Add(liftGammaGainData);
			}
		}
	}

	public void ApplyBrightness()
	{
		//RenderingQualityに依存しない
		foreach(LiftGammaGainData liftGammaGainData in m_liftGammaGainList)
		{
			// Mathf.Lerp clamps its factor, so whatever MathExtension.Percentile returns, the
			// offset added to the stored baseline w stays within -0.5..0.5. Gain receives the same
			// offset on the next line.
			liftGammaGainData.m_liftGammaGain.gamma.value = new Vector4(liftGammaGainData.m_liftGammaGain.gamma.value.x, liftGammaGainData.m_liftGammaGain.gamma.value.y, liftGammaGainData.m_liftGammaGain.gamma.value.z, liftGammaGainData.m_gammaValue + Mathf.Lerp(-0.5f, 0.5f, MathExtension.Percentile(m_brightness, 0, 20)));
			liftGammaGainData.m_liftGammaGain.gain.value = new Vector4(liftGammaGainData.m_liftGammaGain.gain.value.x, liftGammaGainData.m_liftGammaGain.gain.value.y, liftGammaGainData.m_liftGammaGain.gain.value.z, liftGammaGainData.m_gainValue + Mathf.Lerp(-0.5f, 0.5f, MathExtension.Percentile(m_brightness, 0, 20)));
		}
	}

	/// <summary>
	/// When Update's dynamic loop is off, the scaler returns a fixed factor derived from
	/// m_renderingQuality. When the loop is on, Update installs its own scaler every frame.
	/// </summary>
	public void ApplyRenderingQuality()
	{
		//動的解像度が働かない条件の時のみレンダリング品質を適用する
		if(m_vsync || !m_dynamicResolution || m_fpsLimit == FpsLimit.FPS_UNLIMITED)
		{
			DynamicResolutionHandler.SetDynamicResScaler(GetRenderingQualityScale, DynamicResScalePolicyType.ReturnsMinMaxLerpFactor);
		}
	}

	//DynamicResolutionHandler.SetDynamicResScalerで使う用
	public float GetRenderingQualityScale()
	{
		return MathExtension.Percentile(m_renderingQuality, 0, 5);
	}

	//動的解像度レンダリング品質変更時に使う
	public float GetDynamicResolutionScale()
	{
		return m_dynamicResolutionScale;
	}

	/// <summary>
	/// Light shadow levels follow the ShadowQuality order (LOW 0 through ULTRA 3). The
	/// post-processing settings apply only if an OptionVolume-tagged object exists.
	/// </summary>
	public void ApplyOptionVolume()
	{
		//対象方向ライトを取得
		foreach(HDAdditionalLightData lightData in ObjectExtension.GetComponentsInActiveScene<HDAdditionalLightData>(true))
		{
			lightData.SetShadowResolutionLevel((int)m_shadowQuality);
			
			//ライト設定初期化
			LightInitialValueData lightInitial = lightData.GetComponent<LightInitialValueData>();
			if(!lightInitial)
			{
				lightInitial = lightData.gameObject.AddComponent<LightInitialValueData>();
				lightInitial.m_volumetric = lightData.affectsVolumetric;
            }
			//ボリュームライト設定でボリュームを切り替える
			if(m_volumeLight)
			{
				lightData.affectsVolumetric = lightInitial.m_volumetric;
			}else
			{
				lightData.affectsVolumetric = false;
			}
		}
		
		GameObject volumeObject = GameObject.FindWithTag("OptionVolume");
		if(!!volumeObject)
		{
			UnityEngine.Rendering.Volume volume = volumeObject.GetComponent<Volume>();
			ContactShadows contactShadows;
			volume.profile.TryGet(out contactShadows);
			if(m_contactShadowQuality == ContactShadowQuality.NONE)
			{
				contactShadows.enable.value = false;
			}else
			{
				contactShadows.enable.value = true;
				// Quality levels are enum values minus one because NONE takes slot 0: LOW → 0,
				// MEDIUM → 1, HIGH → 2. Ambient occlusion and bloom below use the same mapping.
				contactShadows.quality.value = (int)m_contactShadowQuality - 1;
			}

			AmbientOcclusion ambientOcclusion;
			volume.profile.TryGet(out ambientOcclusion);
			if(m_ambientOcclusionQuality == AmbientOcclusionQuality.NONE)
			{
				// NONE forces intensity to 0 by overriding it. Any other level releases the
				// override, so intensity falls back to what lower-priority volumes or defaults
				// provide.
				ambientOcclusion.intensity.overrideState = true;
				ambientOcclusion.intensity.value = 0.0f;
			}else
			{
				ambientOcclusion.intensity.overrideState = false;
				ambientOcclusion.quality.value = (int)m_ambientOcclusionQuality - 1;
			}

			Bloom bloom;
			volume.profile.TryGet(out bloom);
			if(m_bloomQuality == BloomQuality.NONE)
			{
				bloom.intensity.overrideState = true;
				bloom.intensity.value = 0.0f;
			}else
			{
				bloom.intensity.overrideState = false;
				bloom.quality.value = (int)m_bloomQuality - 1;
			}

			MotionBlur motionBlur;
			volume.profile.TryGet(out motionBlur);
			if(m_motionBlur)
			{
				motionBlur.intensity.overrideState = false;
			}else
			{
				motionBlur.intensity.overrideState = true;
				motionBlur.intensity.value = 0.0f;
			}
		}
	}

	/// <summary>
	/// The first visit records whether each virtual camera has Perlin noise and what its gains
	/// were. Later calls either restore those gains or zero them, so turning event shake off and on
	/// again gives back the original values.
	/// </summary>
	public void ApplyVirtualCamera()
	{
		foreach(CinemachineVirtualCamera virtualCamera in ObjectExtension.GetComponentsInActiveScene<CinemachineVirtualCamera>(true))
		{
			//初期化パラメータ設定できているかどうか
			VirtualCameraInitialValueData virtualCameraInitialValueData = virtualCamera.GetComponent<VirtualCameraInitialValueData>();
			if(!virtualCameraInitialValueData)
			{
				virtualCameraInitialValueData = virtualCamera.gameObject.AddComponent<VirtualCameraInitialValueData>();
				CinemachineBasicMultiChannelPerlin perlin = virtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
				if(!!perlin)
				{
					virtualCameraInitialValueData.m_useNoise = true;
					virtualCameraInitialValueData.m_noiseAmplitudeGain = perlin.m_AmplitudeGain;
					virtualCameraInitialValueData.m_noiseFrequencyGain = perlin.m_FrequencyGain;
				}else
				{
					// A camera is marked without noise only on its first visit, so Perlin noise
					// added to that camera later is never adjusted here.
					virtualCameraInitialValueData.m_useNoise = false;
				}
			}

            //カメラノイズ有効化している場合のみ、カメラの挙動の強さを変える
			if(virtualCameraInitialValueData.m_useNoise)
			{
				CinemachineBasicMultiChannelPerlin cameraNoise = virtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
				if(m_enableEventCameraShake)
				{
					cameraNoise.m_AmplitudeGain = virtualCameraInitialValueData.m_noiseAmplitudeGain;
					cameraNoise.m_FrequencyGain = virtualCameraInitialValueData.m_noiseFrequencyGain;
				}else
				{
					cameraNoise.m_AmplitudeGain = 0.0f;
					cameraNoise.m_FrequencyGain = 0.0f;
				}
			}
		}
	}

	public void ApplyCameraFov()
	{
		if(!!TemporaryData.Instance && TemporaryData.Instance.m_mainCameraControl)
		{
			TemporaryData.Instance.m_mainCameraControl.UpdateFov();
		}
		foreach(VirtualCameraParamFix virtualCameraPara in ObjectExtension.GetComponentsInActiveScene<VirtualCameraParamFix>(true))
		{
			virtualCameraPara.UpdateParams();
		}
	}

	/// <summary>
	/// Only the language is reset; every other field keeps its current in-memory value, which is
	/// then saved and applied.
	/// </summary>
	private void _RecreateOptionData(bool deleteFlag)
	{
		if(deleteFlag)
		{
			ES3.DeleteFile(OPTION_DATA_NAME);
			Debug.Log("オプションデータを削除しました.");
		}

		switch(Application.systemLanguage)
		{
			//ボイスが適用された言語
			case SystemLanguage.Japanese:
				m_textLanguage = Languages.JAPANESE;
				break;
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseSimplified:
				m_textLanguage = Languages.CHINESE_SIMPLIFIED;
				break;
			case SystemLanguage.Korean:
				m_textLanguage = Languages.KOREAN;
				break;
			case SystemLanguage.German:
				m_textLanguage = Languages.GERMAN;
				break;
			case SystemLanguage.Italian:
				m_textLanguage = Languages.ITALIAN;
				break;
			case SystemLanguage.Russian:
				m_textLanguage = Languages.RUSSIAN;
				break;
			case SystemLanguage.Indonesian:
				m_textLanguage = Languages.INDONESIAN;
				break;
			case SystemLanguage.Portuguese:
				m_textLanguage = Languages.BRAZILIAN;
				break;
			//Default
			default:
				m_textLanguage = Languages.ENGLISH;
				break;
		}

		SaveOptionData();
		ApplyOptionData();
		Debug.Log("オプションデータを再生成しました.");
	}

	/// <summary>
	/// Writes whatever key bindings are currently active as the new file.
	/// </summary>
	private void _RecreateKeyBindData(bool deleteFlag)
	{
		if(deleteFlag)
		{
			ES3.DeleteFile(KEYBIND_DATA_NAME);
			Debug.Log("キーバインドデータを削除しました.");
		}

		SaveKeyBindData();
		Debug.Log("キーバインドデータを再生成しました.");
	}

	/// <summary>
	/// Reports the compile-time mute switch rather than the m_muteLisencedMusic field.
	/// </summary>
	public bool IsEnableMuteLicencedMusic()
	{
		return ENABLE_MUTE_LICENCED_MUSIC;
	}
}
