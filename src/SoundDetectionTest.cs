using UnityEngine;

public class SoundDetectionTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Registers this object for sound detection. Detections are then reported through
        // MesSoundDetection.
        SingletonMonoBehaviour<AudioManager>.Instance.AddSoundDetectionObj(gameObject, 1.0f, 0.0f);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// 効果音検知時に呼び出されるメソッド
    /// </summary>
    public void MesSoundDetection(Vector3 point)
    {
        Debug.Log(point);
    }

}
