/*
 * Animates a mesh's vertex heights with scrolling Perlin noise. Start keeps a copy of the original
 * vertices. On each playing frame, Update rebuilds every vertex from that copy plus a noise
 * offset, so offsets never accumulate, and then uploads the result. A positive transit time fades
 * the wave in, while the negative one set by StopWaveAnimation fades it out and stops playback.
 */
using System.Collections.Generic;
using UnityEngine;

public class WavyMesh : MonoBehaviour
{
    [Header("パーリンノイズのスケール")]
    [SerializeField]
    private float m_perlinNoiseScale; //パーリンノイズのスケール
    [Header("波の振幅")]
    [SerializeField]
    private float m_waveAmplitude; //波の振幅
    [Header("X方向の波のスピード")]
    [SerializeField]
    private float m_waveSpeedX; //X方向の波のスピード
    [Header("Z方向の波のスピード")]
    [SerializeField]
    private float m_waveSpeedZ; //Z方向の波のスピード
    [Header("最初から再生する")]
    [SerializeField]
    private bool m_playOnAwake; //規定で有効にする
    private Mesh m_mesh; //ウェーブを掛ける対象のメッシュ
    private List<Vector3> m_vertices; //オリジナルの頂点情報
    private List<Vector3> m_fixVertices; //新規の頂点情報
    private bool m_isPlaying; //ウェーブを掛けているかどうか
    private float m_timer; //時間計測用
    private float m_transitTime; //補間時間
    private float m_transitTimer; //補間用の時間計測パラメーター

    // Start is called before the first frame update
    void Start()
    {
        m_mesh = GetComponent<MeshFilter>().mesh;
        m_vertices = new List<Vector3>();
        m_mesh.GetVertices(m_vertices);
        m_fixVertices = new List<Vector3>(new Vector3[m_vertices.Count]);
        m_isPlaying = m_playOnAwake;
        m_timer = 0.0f;
        m_transitTimer = 99.0f;
    }

    // Update is called once per frame
    void Update()
    {
        if(!m_isPlaying)
        {
            return;
        }
        m_timer += Time.deltaTime;
        float transitRate = 1.0f;
        if (m_transitTime > 0.0f)
        {
            m_transitTimer += Time.deltaTime;
            // The rate comes from MathExtension.Percentile over the elapsed transit time and the
            // transit length; the sign of m_transitTime only picks which branch runs.
            transitRate = MathExtension.Percentile(m_transitTimer, 0.0f, Mathf.Abs(m_transitTime));
        }
        else if (m_transitTime < 0.0f)
        {
            m_transitTimer += Time.deltaTime;
            transitRate = MathExtension.Percentile(m_transitTimer, 0.0f, Mathf.Abs(m_transitTime));
            transitRate = 1.0f - transitRate;
        }
        for (int iVertex = 0; iVertex < m_vertices.Count; ++iVertex)
        {
            // Noise is shifted by −0.5 so offsets fall on both sides of the original height, and
            // only y changes. With noise 0.8, amplitude 2 and rate 0.5, the vertex rises by 0.3 ×
            // 2 × 0.5 = 0.3.
            m_fixVertices[iVertex] = m_vertices[iVertex] + new Vector3(0.0f, (Mathf.PerlinNoise(m_vertices[iVertex].x * m_perlinNoiseScale + m_waveSpeedX * m_timer, m_vertices[iVertex].z * m_perlinNoiseScale + m_waveSpeedZ * m_timer) - 0.5f) * m_waveAmplitude * transitRate, 0.0f);
        }
        m_mesh.SetVertices(m_fixVertices);
        // Playback ends only on a fade-out, once the reversed rate is about zero.
        if(m_transitTime < 0.0f && Mathf.Approximately(transitRate, 0.0f))
        {
            m_isPlaying = false;
        }
    }

    /// <summary>
    /// ウェーブを開始する
    /// </summary>
    /// <param name="transitTime">補間時間</param>
    public void PlayWaveAnimation(float transitTime)
    {
        m_isPlaying = true;
        m_transitTime = transitTime;
        m_transitTimer = 0.0f;
    }

    /// <summary>
    /// ウェーブを終了する
    /// </summary>
    /// <param name="transitTime">補間時間</param>
    public void StopWaveAnimation(float transitTime)
    {
        // A zero time stops at once and restores the original vertices; the null check covers a
        // call made before Start has cached the mesh.
        if (transitTime == 0.0f)
        {
            m_isPlaying = false;
            if (m_mesh != null)
            {
                m_mesh.SetVertices(m_vertices);
            }
            return;
        }
        // Storing the time as a negative value tells Update to fade the wave out.
        m_transitTime = -transitTime;
        m_transitTimer = 0.0f;
    }
}
