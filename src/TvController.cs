/*
 * Drives an in-game television: its screen and noise layers (materials tweened with DOTween, Unity
 * VideoPlayers), its lights, and its program sound. Start caches the materials. When saved
 * PlayerData says the set was left on, Start restores it at once through TurnOnImmediate. TurnOn,
 * TurnOff and ChangeChannel are the public entry points: each picks a program, starts or stops
 * video and sound, and runs the matching screen, noise and light sequences. Update tracks the
 * player through two EventColliders to ramp program volume and show timed captions, and counts
 * viewing time toward a scripted face sequence run as a coroutine. The fields m_isTurnOn,
 * m_channelId, m_firstTurnOnFlag and m_isHorrorFace are shared by all these paths and decide which
 * branch each one takes.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Video;

public class TvController : MonoBehaviour
{
    /// <summary>
    /// One timed caption. m_captionLabel is passed to the caption UI while the program video's time
    /// in seconds lies inside m_captionTime, with x as start and y as end, both inclusive.
    /// </summary>
    [System.Serializable]
    public class TvCaptionData
    {
        public string m_captionLabel;
        public Vector2 m_captionTime;
    }

    /// <summary>
    /// One entry of the program list, indexed by m_channelId. When m_specialSwitchId is above zero
    /// and that PlayerData switch is on, the special clip, audio and captions replace the normal
    /// ones. Zero or less means the channel only has its normal variant.
    /// </summary>
    [System.Serializable]
    public class TvProgramData
    {
        public VideoClip m_normalVideoClip;
        public DataTable.AudioPlayData m_normalAudioClip;

        public int m_specialSwitchId;
        public VideoClip m_specialVideoClip;
        public DataTable.AudioPlayData m_specialAudioClip;

        public TvCaptionData[] m_normalCaptionData;
        public TvCaptionData[] m_specialCaptionData;
    }

    [SerializeField, Header("画面ベースオブジェクト")]
    GameObject m_displayBaseObj;
    [SerializeField, Header("画面オブジェクト")]
    GameObject m_displayObj;
    [SerializeField, Header("画面ノイズオブジェクト")]
    GameObject m_displayNoiseObj;
    [SerializeField, Header("画面怖い顔オブジェクト")]
    GameObject m_displayFaceObj;

    /// <summary>
    /// Delay added before the screen fade, lights and program audio on the first TurnOn only. Later
    /// turn-ons skip it because m_firstTurnOnFlag is then true.
    /// </summary>
    [SerializeField, Header("電源オンのディレイ")]
    float m_delayOn;
    [SerializeField, Header("フェード時間(オン)")]
    float m_fadeTimeOn;
    [SerializeField, Header("フェードタイプ(オン)")]
    Ease m_fadeEaseTypeOn;
    [SerializeField, Header("フェード時間(オフ)")]
    float m_fadeTimeOff;
    [SerializeField, Header("フェードタイプ(オフ)")]
    Ease m_fadeEaseTypeOff;

    [SerializeField, Header("番組の不透明度")]
    float m_videoAlpha = 0.78125f;
    [SerializeField, Header("ノイズの不透明度")]
    float m_noiseAlpha = 0.25f;

    /// <summary>
    /// Int bounds for how many quick offset jumps TurnOnSequence makes. The max is inclusive
    /// because one is added before Random.Range, whose int upper bound is exclusive; with 2 and 4
    /// it picks 2, 3 or 4.
    /// </summary>
    [SerializeField, Header("電源オン時のズレ回数(最小)")]
    int m_offsetNumMinOn;
    [SerializeField, Header("電源オン時のズレ回数(最大)")]
    int m_offsetNumMaxOn;
    [SerializeField, Header("チャンネル切替時のズレ回数(最小)")]
    int m_offsetNumMinChange;
    [SerializeField, Header("チャンネル切替時のズレ回数(最大)")]
    int m_offsetNumMaxChange;
    /// <summary>
    /// Wait before each quick jump. With 3 jumps and 0.05 the jitter phase lasts 0.15 seconds.
    /// </summary>
    [SerializeField, Header("オフセット変更の間隔")]
    float m_offsetInterval;
    /// <summary>
    /// In this and the next two Vector2 fields, x and y are the min and max of a random float pick,
    /// not a 2D offset.
    /// </summary>
    [SerializeField, Header("電源オン時のオフセット移動時間")]
    Vector2 m_offsetMoveTimeOn;
    [SerializeField, Header("電源オン時のオフセット移動範囲")]
    Vector2 m_offsetMoveRangeOn;
    [SerializeField, Header("チャンネル切替時の戻り時間")]
    Vector2 m_offsetMoveTimeChange;

    /// <summary>
    /// Rest texture offset of the screen material. Each jitter adds a Y shift to it, and the
    /// turn-on and channel-change sequences end by easing back to exactly this value.
    /// </summary>
    readonly Vector2 DISPLAY_OFFSET = new Vector2(-0.02f, -0.11f);

    [SerializeField, Header("番組表")]
    TvProgramData[] m_tvProgramDatas;

    [SerializeField, Header("音声の再生位置")]
    Transform m_audioPos;
    [SerializeField, Header("音声用イベントコライダ")]
    EventCollider m_eventCollider;
    [SerializeField, Header("字幕用イベントコライダ")]
    EventCollider m_captionCollider;

    /// <summary>
    /// Parallel to m_lightInitIntensitys: entry i there is the resting intensity of m_lights[i], so
    /// it needs at least as many entries. The noise sounds are placed at m_lights[0], so at least
    /// one light is required.
    /// </summary>
    [SerializeField, Header("ライト")]
    Light[] m_lights;
    [SerializeField, Header("ライトの基本の明るさ")]
    float[] m_lightInitIntensitys;
    /// <summary>
    /// The flicker swings intensity between base plus and base minus this amplitude, one full swing
    /// per m_lightIntensityPeriod seconds.
    /// </summary>
    [SerializeField, Header("ライトの点滅強さ")]
    float m_lightIntensityAmplitude;
    [SerializeField, Header("ライトの点滅速度")]
    float m_lightIntensityPeriod;

    /// <summary>
    /// False until the first TurnOnImmediate or TurnOff. While it is false, TurnOn delays the
    /// screen, lights and audio by m_delayOn.
    /// </summary>
    bool m_firstTurnOnFlag = false;
    VideoPlayer m_videoPlayer;
    Material m_displayBaseMaterial;
    Material m_displayMaterial;

    /// <summary>
    /// Screen offset jitter. It is killed and rebuilt by each turn-on, channel change and face
    /// sequence, so an older jitter stops before a new one starts.
    /// </summary>
    Sequence m_displaySequence;

    VideoPlayer m_videoPlayerNoise;
    Material m_noiseMaterial;
    Sequence m_noiseSequence;

    [SerializeField, Header("ノイズSE")]
    AudioClip[] m_noiseSe;
    [SerializeField, Header("ノイズSEの音量")]
    float m_noiseSeVolume;

    /// <summary>
    /// One slot per light, same index as m_lights. Slots start null and are filled by the light
    /// sequences.
    /// </summary>
    Sequence[] m_lightSequences;

    bool m_isTurnOn;    // 電源が入っているか
    bool m_isShowCaption;   // 字幕を表示しているか
    bool m_disableCaptionFlag;  // 字幕の表示を無効にするか
    int m_channelId;    // 受信しているチャンネルのID
    bool m_isRange;     // TV視聴可能範囲に入っているか

    [SerializeField, Header("怖い顔ノイズSE")]
    DataTable.AudioPlayData m_faceNoiseSe;

    [SerializeField, Header("怖い顔視界内オブジェクト")]
    GameObject m_faceInsightObj;

    [SerializeField, Header("怖い顔のタイリング(最小)")]
    Vector2 m_faceTilingMin;
    [SerializeField, Header("怖い顔のオフセット(最小)")]
    Vector2 m_faceOffsetMin;
    [SerializeField, Header("怖い顔のタイリング(最大)")]
    Vector2 m_faceTilingMax;
    [SerializeField, Header("怖い顔のオフセット(最大)")]
    Vector2 m_faceOffsetMax;
    [SerializeField, Header("怖い顔のオフセット振幅")]
    Vector2 m_faceOffsetAmplitude;
    [SerializeField, Header("怖い顔のオフセット周期")]
    Vector2 m_faceOffsetPeriod;
    [SerializeField, Header("怖い顔の拡大時間")]
    float m_faceExpandTime;

    bool m_isHorrorFace;    // 怖い顔フラグ
    bool m_isHorrorFaceFade;    // 怖い顔のフェード
    Material m_faceMaterial;    // 怖い顔画面のマテリアル
    float m_resumeTime;     // 怖い顔ノイズ再生前の時間
    float m_faceTimer;      // 怖い顔タイマー

    /// <summary>
    /// Indices into PlayerData.m_switches and m_variables_int. A value n other than 0 at
    /// CHANNEL_VARIABLE_ID restores program index n-1 in Start; 0 means nothing is restored.
    /// </summary>
    const int TURN_OFF_SWITCH_ID = 10;
    const int CHANNEL_VARIABLE_ID = 17;
    const int DATE_VARIABLE_ID = 10;
    const int CAT_DAY_SWITCH_ID = 49;

    const int HORROR_FACE_SWITCH_ID = 550;
    const int HORROR_FACE_SYSTEM_SWITCH_ID = 37;
    const int CLEAR_SYSTEM_SWITCH_ID = 30;
    /// <summary>
    /// Seconds of qualifying viewing, summed across frames in Update, before the face sequence
    /// begins.
    /// </summary>
    const float HORROR_FACE_TIME = 120;

    // Start is called before the first frame update
    void Start()
    {
        // 猫の日フラグ
        if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[DATE_VARIABLE_ID] == 222)
        {
            // This switch is rewritten on every Start from the variable: set when it equals 222,
            // cleared otherwise, so a previous value is not kept.
            SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CAT_DAY_SWITCH_ID] = true;
        }
        else
        {
            SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CAT_DAY_SWITCH_ID] = false;
        }

        m_firstTurnOnFlag = false;

        // All slots start null; the ?.Kill calls elsewhere tolerate that.
        m_lightSequences = new Sequence[m_lights.Length];

        for(int i = 0; i < m_lights.Length; i++)
        {
            // Lights stay inactive until TurnOnLightSequence activates them, and
            // TurnOffLightSequence deactivates them again.
            m_lights[i].gameObject.SetActive(false);
        }

        m_videoPlayer = m_displayObj.GetComponent<VideoPlayer>();
        m_displayBaseMaterial = m_displayBaseObj.GetComponent<Renderer>().material;
        m_displayMaterial = m_displayObj.GetComponent<Renderer>().material;
        // アルファ値
        m_displayMaterial.SetColor("_BaseColor", new Color(0, 0, 0, 0));

        // The noise layer also starts fully transparent. Only the noise sequences and the face
        // sequence raise its alpha.
        m_videoPlayerNoise = m_displayNoiseObj.GetComponent<VideoPlayer>();
        m_noiseMaterial = m_displayNoiseObj.GetComponent<Renderer>().material;
        m_noiseMaterial.SetColor("_BaseColor", new Color(0, 0, 0, 0));

        // 怖い顔有りならば
        if (m_displayFaceObj)
        {
            m_faceMaterial = m_displayFaceObj.GetComponent<Renderer>().material;
            // The face material starts opaque black. The face sequence brightens it to grey and
            // sets it back to black when it finishes.
            m_faceMaterial.SetColor("_BaseColor", new Color(0, 0, 0, 1));
        }

        // Runtime state always starts off whatever the save says. Only the restore below turns the
        // set on.
        m_isTurnOn = false;
        m_isShowCaption = false;
        m_channelId = 0;
        m_isRange = false;

        m_faceTimer = 0;
        
        // TVの電源が入っていてチャンネルが0でない場合はセットする
        if (!SingletonMonoBehaviour<PlayerData>.Instance.m_switches[TURN_OFF_SWITCH_ID]
            && SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CHANNEL_VARIABLE_ID] != 0)
        {
            // Subtracting one turns the stored value into a program index, so stored 2 restores
            // m_tvProgramDatas[1]. TurnOnImmediate skips all fades.
            TurnOnImmediate(SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[CHANNEL_VARIABLE_ID] - 1);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Everything below runs only while on, so captions, volume ramps and the face timer stop
        // updating once TurnOff clears m_isTurnOn.
        if(m_isTurnOn)
        {
            // 怖い顔有りならば
            if (m_displayFaceObj)
            {
                // ちゃんと切れた状態の場合
                if (SingletonMonoBehaviour<SystemData>.Instance.m_switches[CLEAR_SYSTEM_SWITCH_ID]
                    && !SingletonMonoBehaviour<PlayerData>.Instance.m_switches[HORROR_FACE_SWITCH_ID])
                {
                    // 怖い顔の視界内にオブジェクトがある、かつ音声がループ再生されている場合
                    if (SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraStatus.IsInsight(m_faceInsightObj)
                        && SingletonMonoBehaviour<AudioManager>.Instance.IsPlaySe(null, m_audioPos, ""))
                    {
                        // Time adds up only on frames where both conditions hold, and it is not
                        // reset when they fail. So 60 seconds now and 60 seconds later still reach
                        // HORROR_FACE_TIME.
                        m_faceTimer += Time.deltaTime;

                        if (m_faceTimer >= HORROR_FACE_TIME)
                        {
                            // スイッチをONにする
                            SingletonMonoBehaviour<PlayerData>.Instance.m_switches[HORROR_FACE_SWITCH_ID] = true;
                            // ちゃんと切れた状態の時のフラグスイッチをONにする
                            if (!SingletonMonoBehaviour<SystemData>.Instance.m_switches[HORROR_FACE_SYSTEM_SWITCH_ID])
                            {
                                SingletonMonoBehaviour<SystemData>.Instance.m_switches[HORROR_FACE_SYSTEM_SWITCH_ID] = true;
                                SingletonMonoBehaviour<TemporaryData>.Instance.m_isUpdateSystemData = true;
                            }

                            // Reset here because the face branch below reuses m_faceTimer. Once
                            // the face switch is set this branch is no longer entered, so the
                            // timer stays at zero until the fade flag starts the zoom.
                            m_faceTimer = 0;
                            BeginHorrorFace();
                        }
                    }
                }
                else if (m_displayFaceObj.activeInHierarchy)
                {
                    if (m_isHorrorFaceFade)
                    {
                        // The Perlin input runs along the diagonal at the period rate. The result,
                        // roughly 0 to 1, is rescaled to roughly -1 to 1. For example, noise 0.75
                        // gives 0.5, and with amplitude.x 0.02 that adds 0.01 to the X offset.
                        m_faceTimer += Time.deltaTime;

                        // オフセットの算出
                        float offsetArgX = Mathf.PerlinNoise(m_faceOffsetPeriod.x * m_faceTimer, m_faceOffsetPeriod.x * m_faceTimer) * 2.0f - 1.0f;
                        float offsetArgY = Mathf.PerlinNoise(m_faceOffsetPeriod.y * m_faceTimer, m_faceOffsetPeriod.y * m_faceTimer) * 2.0f - 1.0f;

                        // 描画範囲の変更
                        float t = MathExtension.Percentile(m_faceTimer, 0, m_faceExpandTime);
                        // t grows with m_faceTimer over m_faceExpandTime and drives both Lerps, so
                        // tiling and offset move from their min toward their max values while the
                        // wobble rides on top of the offset.
                        m_faceMaterial.mainTextureScale = Vector2.Lerp(m_faceTilingMin, m_faceTilingMax, t);
                        m_faceMaterial.mainTextureOffset = Vector2.Lerp(m_faceOffsetMin, m_faceOffsetMax, t) + (new Vector2(offsetArgX * m_faceOffsetAmplitude.x, offsetArgY * m_faceOffsetAmplitude.y));
                    }
                }
            }

            // 視聴範囲にいるか
            if(m_eventCollider.IsInsideObject("Player"))
            {
                // Edge detection: the volume ramp is issued only on the frame the player crosses
                // into or out of the collider, not every frame. m_isRange starts false, so a
                // player already inside gets the ramp on the first frame after turning on.
                if(!m_isRange)
                {
                    m_isRange = true;

                    // 特殊放送ならば
                    if(m_tvProgramDatas[m_channelId].m_specialSwitchId > 0 
                        && SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_tvProgramDatas[m_channelId].m_specialSwitchId])
                    {
                        // Ramps the sound at m_audioPos to the playing variant's volume over 2
                        // seconds. The variant is chosen by the same switch test that chose the
                        // clip given to PlaySe.
                        SingletonMonoBehaviour<AudioManager>.Instance.ChangeSeVolume(null, m_audioPos, "", m_tvProgramDatas[m_channelId].m_specialAudioClip.volume, 2.0f);
                    }
                    else
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.ChangeSeVolume(null, m_audioPos, "", m_tvProgramDatas[m_channelId].m_normalAudioClip.volume, 2.0f);
                    }
                }
            }
            else
            {
                if(m_isRange)
                {
                    m_isRange = false;

                    // 特殊放送ならば
                    if (m_tvProgramDatas[m_channelId].m_specialSwitchId > 0
                        && SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_tvProgramDatas[m_channelId].m_specialSwitchId])
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.ChangeSeVolume(null, m_audioPos, "", m_tvProgramDatas[m_channelId].m_specialAudioClip.pitch, 2.0f);
                    }
                    else
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.ChangeSeVolume(null, m_audioPos, "", m_tvProgramDatas[m_channelId].m_normalAudioClip.pitch, 2.0f);
                    }
                }
            }

            // 字幕表示を無効
            if (m_disableCaptionFlag)
            {
                // While captions are disabled, a shown caption is hidden once and nothing new is
                // shown.
                if (m_isShowCaption)
                {
                    m_isShowCaption = false;
                    SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideObjectCaptionStable();
                }
            }
            else
            {
                // 字幕を表示しているかを判定
                if (m_captionCollider.IsInsideObject("Player"))
                {
                    // 特殊放送ならば
                    if (m_tvProgramDatas[m_channelId].m_specialSwitchId > 0
                        && SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_tvProgramDatas[m_channelId].m_specialSwitchId])
                    {
                        // Entries are checked in array order. The first window holding the video
                        // time is shown and ends the loop, and a non-matching entry met while a
                        // caption is shown hides it. For example, at 5.0 s with windows [0,3] and
                        // [4,6], the first hides and the second shows. An empty array changes
                        // nothing.
                        foreach (var captionData in m_tvProgramDatas[m_channelId].m_specialCaptionData)
                        {
                            if (captionData.m_captionTime.x <= m_videoPlayer.time && m_videoPlayer.time <= captionData.m_captionTime.y)
                            {
                                m_isShowCaption = true;
                                SingletonMonoBehaviour<UICaptionAndChoices>.Instance.ShowObjectCaptionStable(captionData.m_captionLabel);
                                break;
                            }
                            else
                            {
                                if (m_isShowCaption)
                                {
                                    m_isShowCaption = false;
                                    SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideObjectCaptionStable();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Same selection as the special branch, over the normal captions.
                        foreach (var captionData in m_tvProgramDatas[m_channelId].m_normalCaptionData)
                        {
                            if (captionData.m_captionTime.x <= m_videoPlayer.time && m_videoPlayer.time <= captionData.m_captionTime.y)
                            {
                                m_isShowCaption = true;
                                SingletonMonoBehaviour<UICaptionAndChoices>.Instance.ShowObjectCaptionStable(captionData.m_captionLabel);
                                break;
                            }
                            else
                            {
                                if (m_isShowCaption)
                                {
                                    m_isShowCaption = false;
                                    SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideObjectCaptionStable();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Leaving the caption collider hides a shown caption.
                    if (m_isShowCaption)
                    {
                        m_isShowCaption = false;
                        SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideObjectCaptionStable();
                    }
                }
            }
        }
    }

    /// <summary>
    /// 無効になったとき
    /// </summary>
    private void OnDisable()
    {
        // Stops the stored screen, noise and light sequences while disabled. The next turn-on or
        // channel change builds new ones.
        m_displaySequence?.Kill();
        m_noiseSequence?.Kill();
        foreach (var seq in m_lightSequences)
        {
            seq?.Kill();
        }
    }

    /// <summary>
    /// TVを付ける
    /// </summary>
    public void TurnOn()
    {
        // テレビの電源が入っていない場合は無視する
        if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[TURN_OFF_SWITCH_ID])
        {
            // While the switch at TURN_OFF_SWITCH_ID is on, TurnOn does nothing and m_isTurnOn
            // stays as it was.
            return;
        }

        m_isTurnOn = true;
        m_isShowCaption = false;

        // The three sequences and the noise sound start together. Only the screen and light
        // sequences honour the first-time delay.
        TurnOnSequence();
        // ノイズシーケンスのスタート
        TurnOnNoiseSequence();
        // ライトシーケンスのスタート
        TurnOnLightSequence();

        // ノイズSEの再生
        PlayNoiseSe();
        

        // とりあえず先頭から
        m_channelId = 0;

        // ビデオを再生する
        VideoClip videoClip = null;
        // 特殊放送ならば
        if (m_tvProgramDatas[m_channelId].m_specialSwitchId > 0
            && SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_tvProgramDatas[m_channelId].m_specialSwitchId])
        {
            videoClip = m_tvProgramDatas[m_channelId].m_specialVideoClip;
        }
        else
        {
            videoClip = m_tvProgramDatas[m_channelId].m_normalVideoClip;
        }
        // Assigned even when null. The null case is handled by the sound branch below, which stops
        // the program sound instead of starting one.
        m_videoPlayer.clip = videoClip;
        m_videoPlayer.Play();
        // The noise player resumes here after _TurnOffEnd paused it.
        m_videoPlayerNoise.Play();

        // ビデオが存在する場合
        if (videoClip)
        {
            // 音声を再生する
            DataTable.AudioPlayData audioPlayData = null;
            // 特殊放送ならば
            if (m_tvProgramDatas[m_channelId].m_specialSwitchId > 0
                && SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_tvProgramDatas[m_channelId].m_specialSwitchId])
            {
                audioPlayData = m_tvProgramDatas[m_channelId].m_specialAudioClip;
            }
            else
            {
                audioPlayData = m_tvProgramDatas[m_channelId].m_normalAudioClip;
            }

            // This delay goes to PlaySe: the screen fade time, plus m_delayOn on the first turn-on
            // only. With m_fadeTimeOn 0.5 and m_delayOn 1 it is 1.5 seconds the first time and 0.5
            // afterwards.
            float delay = 0;
            if (!m_firstTurnOnFlag)
            {
                delay = m_fadeTimeOn + m_delayOn;
            }
            else
            {
                delay = m_fadeTimeOn;
            }
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(audioPlayData.clip,
                audioPlayData.volume, 1, m_audioPos, 0.1f, 7,
                true, "", AudioManager.AudioSourcePriorityType.Low, false, true, delay, true);
        }
        else
        {
            SingletonMonoBehaviour<AudioManager>.Instance.StopSe(null, m_audioPos, "", 0);
        }

        // 画面の表示アニメーション
        m_displayMaterial.DOKill();
        m_displayBaseMaterial.DOKill();
        if (!m_firstTurnOnFlag)
        {
            // The fade is delayed only the first time, matching the delay that TurnOnSequence and
            // TurnOnLightSequence apply.
            m_displayMaterial.DOColor(new Color(1, 1, 1, m_videoAlpha), "_BaseColor", m_fadeTimeOn).SetDelay(m_delayOn).SetEase(m_fadeEaseTypeOn);
            // マットを描画するように
            m_displayBaseMaterial.DOFloat(0.0f, "_SmoothnessRemapMax", 0).SetDelay(m_delayOn).SetEase(m_fadeEaseTypeOn);
        }
        else
        {
            m_displayMaterial.DOColor(new Color(1, 1, 1, m_videoAlpha), "_BaseColor", m_fadeTimeOn).SetEase(m_fadeEaseTypeOn);
            // マットを描画するように
            m_displayBaseMaterial.DOFloat(0.0f, "_SmoothnessRemapMax", 0).SetEase(m_fadeEaseTypeOn);
        }
    }

    /// <summary>
    /// TVを付ける(即時)
    /// </summary>
    public void TurnOnImmediate(int channelId)
    {
        // Set before TurnOnLightSequence so the lights start without m_delayOn; any later TurnOn
        // also skips it.
        m_firstTurnOnFlag = true;

        // マットを描画するように
        m_displayBaseMaterial.SetFloat("_SmoothnessRemapMax", 0.0f);
        // End states are set directly instead of tweened, so the screen is already visible on this
        // frame. No noise flash or noise sound plays.
        m_displayMaterial.SetColor("_BaseColor", new Color(1, 1, 1, m_videoAlpha));
        m_noiseMaterial.SetColor("_BaseColor", new Color(m_noiseAlpha, m_noiseAlpha, m_noiseAlpha, 0));

        // ライトシーケンスのスタート
        TurnOnLightSequence();

        m_isTurnOn = true;
        m_isShowCaption = false;
        m_channelId = channelId;

        // ビデオを再生する
        VideoClip videoClip = null;
        // 特殊放送ならば
        if (m_tvProgramDatas[m_channelId].m_specialSwitchId > 0
            && SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_tvProgramDatas[m_channelId].m_specialSwitchId])
        {
            videoClip = m_tvProgramDatas[m_channelId].m_specialVideoClip;
        }
        else
        {
            videoClip = m_tvProgramDatas[m_channelId].m_normalVideoClip;
        }
        // Same program and sound choice as TurnOn, but PlaySe gets a delay of 0.
        m_videoPlayer.clip = videoClip;
        m_videoPlayer.Play();
        m_videoPlayerNoise.Play();

        // ビデオが存在する場合
        if (videoClip)
        {
            // 音声を再生する
            DataTable.AudioPlayData audioPlayData = null;
            // 特殊放送ならば
            if (m_tvProgramDatas[m_channelId].m_specialSwitchId > 0
                && SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_tvProgramDatas[m_channelId].m_specialSwitchId])
            {
                audioPlayData = m_tvProgramDatas[m_channelId].m_specialAudioClip;
            }
            else
            {
                audioPlayData = m_tvProgramDatas[m_channelId].m_normalAudioClip;
            }

            SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(audioPlayData.clip,
                audioPlayData.volume, 1, m_audioPos, 0.1f, 7, 
                true, "", AudioManager.AudioSourcePriorityType.Low, false, true, 0, true);
        }
        else
        {
            SingletonMonoBehaviour<AudioManager>.Instance.StopSe(null, m_audioPos, "", 0);
        }
    }

    /// <summary>
    /// TVを消す
    /// </summary>
    public void TurnOff()
    {
        // Ended first so the face coroutine stops at its next check and the normal screen object
        // is active again before the fade-out.
        if(m_isHorrorFace)
        {
            EndHorrorFace();
        }

        // 1度でも電源表示状態になったかをリセットする
        m_firstTurnOnFlag = true;

        // Clearing this stops Update from changing volume, captions or the face timer while off.
        m_isTurnOn = false;

        // 表示しているならば
        if(m_isShowCaption)
        {
            m_isShowCaption = false;
            SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideObjectCaptionStable();
        }


        // The noise flashes and ends transparent black, while each light fades to zero and is
        // deactivated.
        TurnOffNoiseSequence();
        TurnOffLightSequence();

        // ノイズSEの再生
        PlayNoiseSe();

        m_displayMaterial.DOKill();
        m_displayBaseMaterial.DOKill();
        // 映像を真っ暗に
        // マットを隠すように
        m_displayMaterial.DOColor(new Color(0, 0, 0, 0), "_BaseColor", m_fadeTimeOff).SetEase(m_fadeEaseTypeOff)
            .OnComplete(_TurnOffEnd);
        // マットを描画するように
        m_displayBaseMaterial.DOFloat(1.0f, "_SmoothnessRemapMax", m_fadeTimeOff).SetEase(m_fadeEaseTypeOff);

        // 音声を停止する
        SingletonMonoBehaviour<AudioManager>.Instance.StopSe(null, m_audioPos, "", m_fadeTimeOff);
    }

    /// <summary>
    /// TVを消す時の終了処理
    /// </summary>
    private void _TurnOffEnd()
    {
        // Runs once the screen has faded to transparent. The program clip is cleared and stopped;
        // the noise player is only paused, and TurnOn or TurnOnImmediate resume it with Play.
        m_videoPlayer.clip = null;
        m_videoPlayer.Stop();
        m_videoPlayerNoise.Pause();
    }

    /// <summary>
    /// チャンネルを変更する
    /// </summary>
    public void ChangeChannel()
    {
        // テレビの電源が入っていない場合は無視する
        if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[TURN_OFF_SWITCH_ID])
        {
            // Same switch gate as TurnOn. A set that is off, with m_isTurnOn false, also ignores
            // the call.
            return;
        }

        // 電源が入っている場合はチャンネルを切り替える
        if (m_isTurnOn)
        {
            // 字幕表示中ならば
            if (m_isShowCaption)
            {
                m_isShowCaption = false;
                SingletonMonoBehaviour<UICaptionAndChoices>.Instance.HideObjectCaptionStable();
            }

            // 怖い顔ならば
            if(m_isHorrorFace)
            {
                EndHorrorFace();
            }

            // The channel jitter has no first-time delay and no large shift, only quick jumps and
            // the elastic return.
            ChangeChannelSequence();

            // ノイズシーケンスの再開
            TurnOnNoiseSequence();

            // ノイズSEの再生
            PlayNoiseSe();

            // 次のチャンネルへ
            m_channelId++;

            // 先頭へ戻す
            if (m_channelId >= m_tvProgramDatas.Length)
            {
                m_channelId = 0;
            }

            // ビデオを再生する
            VideoClip videoClip = null;
            // 特殊放送ならば
            if (m_tvProgramDatas[m_channelId].m_specialSwitchId > 0
                && SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_tvProgramDatas[m_channelId].m_specialSwitchId])
            {
                videoClip = m_tvProgramDatas[m_channelId].m_specialVideoClip;
            }
            else
            {
                videoClip = m_tvProgramDatas[m_channelId].m_normalVideoClip;
            }
            m_videoPlayer.clip = videoClip;
            // The noise player is not restarted here because it keeps playing while the set is on.
            m_videoPlayer.Play();

            // ビデオが存在する場合
            if (videoClip)
            {
                // 音声が鳴っている場合は止める
                if (SingletonMonoBehaviour<AudioManager>.Instance.IsPlaySe(null, m_audioPos, ""))
                {
                    // The old program sound fades over 0.1 seconds before the new one starts at
                    // the same position.
                    SingletonMonoBehaviour<AudioManager>.Instance.StopSe(null, m_audioPos, "", 0.1f);
                }

                // 音声を再生する
                DataTable.AudioPlayData audioPlayData = null;
                // 特殊放送ならば
                if (m_tvProgramDatas[m_channelId].m_specialSwitchId > 0
                    && SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_tvProgramDatas[m_channelId].m_specialSwitchId])
                {
                    audioPlayData = m_tvProgramDatas[m_channelId].m_specialAudioClip;
                }
                else
                {
                    audioPlayData = m_tvProgramDatas[m_channelId].m_normalAudioClip;
                }

                SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(audioPlayData.clip,
                    audioPlayData.volume, 1, m_audioPos, 0.1f, 7,
                    true, "", AudioManager.AudioSourcePriorityType.Low, false, true, 0, true);
            }
            else
            {
                // A channel without a clip only fades out the old program sound.
                SingletonMonoBehaviour<AudioManager>.Instance.StopSe(null, m_audioPos, "", 0.1f);
            }
        }
    }

    /// <summary>
    /// テレビの画面の演出を登録する
    /// </summary>
    void TurnOnSequence()
    {
        // カットインアニメーションを停止する
        m_displaySequence?.Kill();

        // シーケンスの初期設定
        m_displaySequence = DOTween.Sequence();

        // 最初に電源が付いたときのみディレイがかかるように
        if (!m_firstTurnOnFlag)
        {
            // ディレイをかける
            m_displaySequence.SetDelay(m_delayOn);
        }

        // Count of quick jumps, max inclusive. The delay set above is on the whole sequence, so it
        // applies once before the first jump.
        int offsetNum = Random.Range(m_offsetNumMinOn, m_offsetNumMaxOn + 1);
        // Each step waits m_offsetInterval, then snaps (duration 0) to DISPLAY_OFFSET plus a
        // random Y in -1..1. One large shift within m_offsetMoveRangeOn follows, then an elastic
        // return to DISPLAY_OFFSET.
        for(int i = 0; i < offsetNum; i++)
        {
            // Y軸のオフセットをずらす
            m_displaySequence.Append(m_displayMaterial.DOOffset(DISPLAY_OFFSET + new Vector2(0, Random.Range(-1.0f, 1.0f)), 0).SetDelay(m_offsetInterval));
        }

        // 1度だけ大きくズレる
        m_displaySequence.Append(
            m_displayMaterial.DOOffset(DISPLAY_OFFSET + new Vector2(0, Random.Range(m_offsetMoveRangeOn.x, m_offsetMoveRangeOn.y)), Random.Range(m_offsetMoveTimeOn.x, m_offsetMoveTimeOn.y)));

        // オフセットを元に戻す
        m_displaySequence.Append(
            m_displayMaterial.DOOffset(DISPLAY_OFFSET + new Vector2(0, 0), Random.Range(m_offsetMoveTimeChange.x, m_offsetMoveTimeChange.y)).SetEase(Ease.OutElastic));
    }

    // チャンネル切替え演出
    void ChangeChannelSequence()
    {
        // カットインアニメーションを停止する
        m_displaySequence?.Kill();

        // シーケンスの初期設定
        m_displaySequence = DOTween.Sequence();

        // Same count rule as TurnOnSequence, using the channel-change bounds.
        int offsetNum = Random.Range(m_offsetNumMinChange, m_offsetNumMaxChange + 1);
        // Same snapping jumps, followed only by the elastic return.
        for (int i = 0; i < offsetNum; i++)
        {
            // Y軸のオフセットをずらす
            m_displaySequence.Append(m_displayMaterial.DOOffset(DISPLAY_OFFSET + new Vector2(0, Random.Range(-1.0f, 1.0f)), 0).SetDelay(m_offsetInterval));
        }

        // オフセットを元に戻す
        m_displaySequence.Append(
            m_displayMaterial.DOOffset(DISPLAY_OFFSET + new Vector2(0, 0), Random.Range(m_offsetMoveTimeChange.x, m_offsetMoveTimeChange.y)).SetEase(Ease.OutElastic));
    }

    /// <summary>
    /// ノイズ画面の演出を登録する
    /// </summary>
    void TurnOnNoiseSequence()
    {
        // ノイズアニメーションを停止する
        m_noiseSequence?.Kill();

        // シーケンスの初期設定
        m_noiseSequence = DOTween.Sequence();

        // 再生時に光を照らす
        m_noiseSequence.Append(m_noiseMaterial.DOColor(new Color(m_noiseAlpha, m_noiseAlpha, m_noiseAlpha, 0.2f), "_BaseColor", 0.25f).SetEase(Ease.InOutElastic));
        // The noise flashes to alpha 0.2 and back to 0, 0.25 seconds each, half a second in total.
        // RGB stays at m_noiseAlpha.
        m_noiseSequence.Append(m_noiseMaterial.DOColor(new Color(m_noiseAlpha, m_noiseAlpha, m_noiseAlpha, 0.0f), "_BaseColor", 0.25f).SetEase(Ease.InOutElastic));
    }

    /// <summary>
    /// ノイズ画面の演出を登録する
    /// </summary>
    void TurnOffNoiseSequence()
    {
        // ノイズアニメーションを停止する
        m_noiseSequence?.Kill();

        // シーケンスの初期設定
        m_noiseSequence = DOTween.Sequence();

        // 再生時に光を照らす
        m_noiseSequence.Append(m_noiseMaterial.DOColor(new Color(m_noiseAlpha, m_noiseAlpha, m_noiseAlpha, 0.2f), "_BaseColor", 0.25f).SetEase(Ease.InOutElastic));
        // Unlike the turn-on flash, this one ends at transparent black.
        m_noiseSequence.Append(m_noiseMaterial.DOColor(new Color(0, 0, 0, 0), "_BaseColor", 0.25f).SetEase(Ease.InOutElastic));
    }

    /// <summary>
    /// ライトの演出を登録する
    /// </summary>
    void TurnOnLightSequence()
    {
        for(int i = 0; i < m_lights.Length; i++)
        {
            // A copy of i is captured by the OnComplete lambda. A C# for-loop variable is shared
            // across iterations, so capturing i would see m_lights.Length when the callback runs.
            int index = i;
            m_lights[i].gameObject.SetActive(true);

            // Kills any earlier fade or flicker for this light, including a fade whose OnComplete
            // would otherwise start a second flicker.
            m_lightSequences[i]?.Kill();

            // シーケンスの初期設定
            m_lightSequences[i] = DOTween.Sequence();

            // 最初に電源が付いたときのみディレイがかかるように
            if (!m_firstTurnOnFlag)
            {
                // ディレイをかける
                m_lightSequences[i].SetDelay(m_delayOn);
            }

            // Fades from the current intensity to the base value over m_fadeTimeOn, after
            // m_delayOn the first time.
            m_lightSequences[i].Append(
                m_lights[i].DOIntensity(m_lightInitIntensitys[i], m_fadeTimeOn));

            // フラッシュさせる
            m_lightSequences[i].OnComplete(() =>
            {
                // The flicker starts only when the fade completes; a TurnOff before then kills the
                // fade, so no flicker starts.
                FlickLightSequence(index);
            });
        }
    }

    /// <summary>
    /// ライトを点滅させる演出を登録する
    /// </summary>
    void FlickLightSequence(int id)
    {
        // The sequence that just completed is replaced by the looping one in the same slot.
        m_lightSequences[id]?.Kill();
        // シーケンスの初期設定
        m_lightSequences[id] = DOTween.Sequence();

        // With base 2, amplitude 0.5 and period 2, intensity rises to 2.5 over 1 s, then falls to
        // 1.5 over 1 s, and repeats. The first half starts from wherever the fade ended.
        m_lightSequences[id].Append(
            m_lights[id].DOIntensity(m_lightInitIntensitys[id] + m_lightIntensityAmplitude, m_lightIntensityPeriod * 0.5f).SetEase(Ease.InOutSine));
        m_lightSequences[id].Append(
            m_lights[id].DOIntensity(m_lightInitIntensitys[id] - m_lightIntensityAmplitude, m_lightIntensityPeriod * 0.5f).SetEase(Ease.InOutSine));
        // -1 loops without end; only a later kill stops it.
        m_lightSequences[id].SetLoops(-1);
    }

    /// <summary>
    /// ライトの演出を登録する
    /// </summary>
    void TurnOffLightSequence()
    {
        for (int i = 0; i < m_lights.Length; i++)
        {
            // Copied for the same closure reason as in TurnOnLightSequence.
            int index = i;

            m_lightSequences[i]?.Kill();

            // シーケンスの初期設定
            m_lightSequences[i] = DOTween.Sequence();

            // Each light fades to 0 over m_fadeTimeOff and is then deactivated, matching the
            // hidden state Start sets.
            m_lightSequences[i].Append(
                m_lights[i].DOIntensity(0.0f, m_fadeTimeOff)
                .OnComplete(() => { m_lights[index].gameObject.SetActive(false); }));
        }
    }

    /// <summary>
    /// ノイズSEを再生する
    /// </summary>
    void PlayNoiseSe()
    {
        // 使用するノイズSEをランダムで選定する
        int seNumber = Random.Range(0, m_noiseSe.Length);

        // ノイズを再生する
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(m_noiseSe[seNumber], m_noiseSeVolume, 1, m_lights[0].transform, 1, 4,
            false, "", AudioManager.AudioSourcePriorityType.Medium, false, false, 0, false);
    }

    /// <summary>
    /// ノイズSEを再生する(怖い顔用)
    /// </summary>
    void PlayNoiseSeHorrorFace()
    {
        // 使用するノイズSEをランダムで選定する
        int seNumber = Random.Range(0, m_noiseSe.Length);

        // ノイズを再生する
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(m_noiseSe[seNumber], 
            m_noiseSeVolume * Random.Range(1.0f, 2.0f), Random.Range(0.5f, 1.5f), m_lights[0].transform, 1, 7,
            false, "", AudioManager.AudioSourcePriorityType.Medium, false, false, 0, false);
    }

    /// <summary>
    /// 怖い顔を開始する
    /// </summary>
    public void BeginHorrorFace()
    {
        // Called by Update once the viewing timer reaches HORROR_FACE_TIME, and public for outside
        // callers.
        m_isHorrorFace = true;

        // 字幕を無効にする
        m_disableCaptionFlag = true;

        // The coroutine checks m_isHorrorFace after each wait, so EndHorrorFace (called by TurnOff
        // and ChangeChannel) makes it exit early.
        StartCoroutine(HorrorFaceSequence());
    }

    /// <summary>
    /// 怖い顔を終了する
    /// </summary>
    public void EndHorrorFace()
    {
        m_isHorrorFace = false;

        // 字幕を無効化を解除する
        m_disableCaptionFlag = false;

        // The screen objects are reset directly because the coroutine may have stopped between
        // swapping them.
        m_displayObj.SetActive(true);
        m_displayFaceObj.SetActive(false);

        // Noise tweens are killed before the noise is faded back to transparent at the
        // m_noiseAlpha grey.
        m_noiseSequence?.Kill();
        m_noiseMaterial.DOKill();
        m_noiseMaterial.DOColor(new Color(m_noiseAlpha, m_noiseAlpha, m_noiseAlpha, 0.0f), "_BaseColor", 0.25f).SetEase(Ease.InOutElastic);

        // The face noise is stopped by its clip rather than by position.
        SingletonMonoBehaviour<AudioManager>.Instance.StopSe(m_faceNoiseSe.clip, null, "", 0);
    }

    /// <summary>
    /// Timeline of about 10 seconds: eight pitch jolts 0.5 s apart, a swap to the face object, 1 s,
    /// then a volume fade with rising noise over 2 s, the face brightening over 2 s, and 1 s of
    /// white noise. After that the screen is restored and the program resumes at the saved time.
    /// </summary>
    private IEnumerator HorrorFaceSequence()
    {
        m_noiseSequence?.Kill();
        // Stops the running noise tweens so the 4-second rise toward white is not overridden.
        m_noiseMaterial.DOKill();

        m_noiseMaterial.DOColor(new Color(1, 1, 1, 1.0f), "_BaseColor", 4).SetEase(Ease.InOutBounce);
        
        // カットインアニメーションを停止する
        m_displaySequence?.Kill();

        // シーケンスの初期設定
        m_displaySequence = DOTween.Sequence();
        // Ten quick jumps, with no count range here.
        for (int i = 0; i < 10; i++)
        {
            // Y軸のオフセットをずらす
            m_displaySequence.Append(m_displayMaterial.DOOffset(DISPLAY_OFFSET + new Vector2(0, Random.Range(-1.0f, 1.0f)), 0).SetDelay(m_offsetInterval));
        }

        // 大きくズレる
        for (int i = 0; i < 10; i++)
        {
            // Ten large shifts with no return to rest. This sequence is killed at the face swap.
            m_displaySequence.Append(
                m_displayMaterial.DOOffset(DISPLAY_OFFSET + new Vector2(0, Random.Range(m_offsetMoveRangeOn.x, m_offsetMoveRangeOn.y)), Random.Range(m_offsetMoveTimeOn.x, m_offsetMoveTimeOn.y)));
        }

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(m_faceNoiseSe.clip,
            m_faceNoiseSe.volume, m_faceNoiseSe.pitch, m_lights[0].transform, 0.1f, 7,
                true, "", AudioManager.AudioSourcePriorityType.Low, false, true, 8, false);

        // At each step the program sound's pitch moves to a new value over 0.5 s, together with a
        // noise sound at random volume and pitch.
        SingletonMonoBehaviour<AudioManager>.Instance.ChangeSePitch(null, m_audioPos, "", 0.8f, 0.5f);
        PlayNoiseSeHorrorFace();
        yield return new WaitForSeconds(0.5f);
        if (!m_isHorrorFace)
        {
            yield break;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.ChangeSePitch(null, m_audioPos, "", 1.2f, 0.5f);
        PlayNoiseSeHorrorFace();
        yield return new WaitForSeconds(0.5f);
        if (!m_isHorrorFace)
        {
            yield break;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.ChangeSePitch(null, m_audioPos, "", 0.7f, 0.5f);
        PlayNoiseSeHorrorFace();
        yield return new WaitForSeconds(0.5f);
        if (!m_isHorrorFace)
        {
            yield break;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.ChangeSePitch(null, m_audioPos, "", 1.2f, 0.5f);
        PlayNoiseSeHorrorFace();
        yield return new WaitForSeconds(0.5f);
        if (!m_isHorrorFace)
        {
            yield break;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.ChangeSePitch(null, m_audioPos, "", 0.6f, 0.5f);
        PlayNoiseSeHorrorFace();
        yield return new WaitForSeconds(0.5f);
        if (!m_isHorrorFace)
        {
            yield break;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.ChangeSePitch(null, m_audioPos, "", 1.2f, 0.5f);
        PlayNoiseSeHorrorFace();
        yield return new WaitForSeconds(0.5f);
        if (!m_isHorrorFace)
        {
            yield break;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.ChangeSePitch(null, m_audioPos, "", 0.5f, 0.5f);
        PlayNoiseSeHorrorFace();
        yield return new WaitForSeconds(0.5f);
        if (!m_isHorrorFace)
        {
            yield break;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.ChangeSePitch(null, m_audioPos, "", 0.8f, 0.5f);
        PlayNoiseSeHorrorFace();
        yield return new WaitForSeconds(0.5f);
        if (!m_isHorrorFace)
        {
            yield break;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.ChangeSePitch(null, m_audioPos, "", 0.5f, 0.5f);
        PlayNoiseSeHorrorFace();
        // The program sound's play position is saved before the screen swaps to the face, so video
        // and sound can resume there later.
        m_resumeTime = SingletonMonoBehaviour<AudioManager>.Instance.GetPlayTimeSe(null, m_audioPos, "");
        m_displaySequence?.Kill();
        // Activating the face object enables the face branch in Update.
        m_displayObj.SetActive(false);
        m_displayFaceObj.SetActive(true);
        yield return new WaitForSeconds(1);
        if (!m_isHorrorFace)
        {
            yield break;
        }

        // The program sound fades to silence over 1 second.
        SingletonMonoBehaviour<AudioManager>.Instance.ChangeSeVolume(null, m_audioPos, "", 0.0f, 1);

        // The noise rises to half alpha over 2 seconds while the face is shown.
        m_noiseMaterial.DOColor(new Color(m_noiseAlpha, m_noiseAlpha, m_noiseAlpha, 0.5f), "_BaseColor", 2f).SetEase(Ease.InOutElastic);
        PlayNoiseSeHorrorFace();
        yield return new WaitForSeconds(2);
        if (!m_isHorrorFace)
        {
            yield break;
        }

        // From here Update zooms and wobbles the face, counting m_faceTimer up from zero.
        m_isHorrorFaceFade = true;

        SingletonMonoBehaviour<AudioManager>.Instance.StopSe(null, m_audioPos, "", 0);
        // The face brightens from black to grey over 2 seconds.
        m_faceMaterial.DOColor(new Color(0.3f, 0.3f, 0.3f, 1), "_BaseColor", 2).SetEase(Ease.OutBounce);
        yield return new WaitForSeconds(2);
        if (!m_isHorrorFace)
        {
            yield break;
        }

        // The noise goes fully white to cover the swap back to the normal screen.
        m_noiseMaterial.DOColor(new Color(1, 1, 1, 1), "_BaseColor", 1f).SetEase(Ease.InOutElastic);
        PlayNoiseSeHorrorFace();
        yield return new WaitForSeconds(1);
        if (!m_isHorrorFace)
        {
            yield break;
        }

        // The face is reset to black for the next run.
        m_faceMaterial.SetColor("_BaseColor", new Color(0, 0, 0, 1));

        m_displayObj.SetActive(true);
        m_displayFaceObj.SetActive(false);

        m_noiseMaterial.DOColor(new Color(m_noiseAlpha, m_noiseAlpha, m_noiseAlpha, 0.0f), "_BaseColor", 1f).SetEase(Ease.InOutElastic);
        PlayNoiseSeHorrorFace();

        // カットインアニメーションを停止する
        m_displaySequence?.Kill();

        // シーケンスの初期設定
        m_displaySequence = DOTween.Sequence();

        // Same jitter as TurnOnSequence, without the first-time delay.
        int offsetNum = Random.Range(m_offsetNumMinOn, m_offsetNumMaxOn + 1);
        for (int i = 0; i < offsetNum; i++)
        {
            // Y軸のオフセットをずらす
            m_displaySequence.Append(m_displayMaterial.DOOffset(DISPLAY_OFFSET + new Vector2(0, Random.Range(-1.0f, 1.0f)), 0).SetDelay(m_offsetInterval));
        }

        // 1度だけ大きくズレる
        m_displaySequence.Append(
            m_displayMaterial.DOOffset(DISPLAY_OFFSET + new Vector2(0, Random.Range(m_offsetMoveRangeOn.x, m_offsetMoveRangeOn.y)), Random.Range(m_offsetMoveTimeOn.x, m_offsetMoveTimeOn.y)));

        // オフセットを元に戻す
        m_displaySequence.Append(
            m_displayMaterial.DOOffset(DISPLAY_OFFSET + new Vector2(0, 0), Random.Range(m_offsetMoveTimeChange.x, m_offsetMoveTimeChange.y)).SetEase(Ease.OutElastic));
        
        // ビデオを再生する
        VideoClip videoClip = null;
        // 特殊放送ならば
        if (m_tvProgramDatas[m_channelId].m_specialSwitchId > 0
            && SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_tvProgramDatas[m_channelId].m_specialSwitchId])
        {
            videoClip = m_tvProgramDatas[m_channelId].m_specialVideoClip;
        }
        else
        {
            videoClip = m_tvProgramDatas[m_channelId].m_normalVideoClip;
        }
        m_videoPlayer.clip = videoClip;
        m_videoPlayer.Play();
        // The video resumes at the saved sound position, so picture and sound pick up at the same
        // point.
        m_videoPlayer.time = m_resumeTime;

        // ビデオが存在する場合
        if (videoClip)
        {
            // 音声を再生する
            DataTable.AudioPlayData audioPlayData = null;
            // 特殊放送ならば
            if (m_tvProgramDatas[m_channelId].m_specialSwitchId > 0
                && SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_tvProgramDatas[m_channelId].m_specialSwitchId])
            {
                audioPlayData = m_tvProgramDatas[m_channelId].m_specialAudioClip;
            }
            else
            {
                audioPlayData = m_tvProgramDatas[m_channelId].m_normalAudioClip;
            }

            // The face noise fades over one second while the program sound returns.
            SingletonMonoBehaviour<AudioManager>.Instance.StopSe(m_faceNoiseSe.clip, null, "", 1.0f);
            // 次の音声を参照しないように、PlaySeの前に書く。
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(audioPlayData.clip,
                audioPlayData.volume, 1, m_audioPos, 0.1f, 7,
                true, "", AudioManager.AudioSourcePriorityType.Low, false, true, 1, true);
            // Applied after PlaySe so the play time lands on the new sound at m_audioPos.
            SingletonMonoBehaviour<AudioManager>.Instance.SetPlayTimeSe(null, m_audioPos, "", m_resumeTime);
        }

        // Cleared only here, so until now TurnOff and ChangeChannel still treat the face as
        // running and call EndHorrorFace.
        m_isHorrorFace = false;

        // 字幕を無効化を解除する
        m_disableCaptionFlag = false;
    }

    /// <summary>
    /// 字幕の表示を有効か無効
    /// </summary>
    /// <param name="disabled"></param>
    public void SetDisableCaption(bool disabled)
    {
        // EndHorrorFace and the face sequence overwrite this flag, so a value set while the face
        // runs is replaced when it ends.
        m_disableCaptionFlag = disabled;
    }
}
