/*
 * Tweens one float property of an Image's material to a configured value. Start gives the Image
 * its own material copy, so the tween never touches the shared material asset. OnDestroy releases
 * that copy, and Transit runs the tween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SpriteMaterialController : MonoBehaviour
{
    [Header("イメージ")]
    [SerializeField]
    private Image m_image;
    [Header("プロパティ名")]
    [SerializeField]
    private string m_propertyName;
    [Header("値")]
    [SerializeField]
    private float m_value;
    [Header("遷移時間")]
    [SerializeField]
    private float m_transitTime;
    [Header("遷移タイプ")]
    [SerializeField]
    private Ease m_easeType;

    // マテリアル(一意)
    private Material m_material;

    // Start is called before the first frame update
    void Start()
    {
        // The copy has to exist before Transit runs, since Transit tweens m_material.
        m_material = Instantiate(m_image.material);
        m_image.material = m_material;
    }

    // ここでインスタンス破壊しないと、複製マテリアルが残ったままになる
    private void OnDestroy()
    {
        Destroy(m_material);
        m_material = null;
    }

    public void Transit()
    {
        // SetUpdate(true) makes the tween ignore Time.timeScale, so it still runs while the game
        // is paused.
        m_material.DOFloat(m_value, m_propertyName, m_transitTime)
        .SetUpdate(true).SetEase(m_easeType);
    }
}
