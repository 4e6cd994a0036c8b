/*
 * Each frame, places this object on the line from reference A toward reference B. It either sits a
 * fixed distance from A or at a fraction of the A to B span. Nothing is moved while either
 * reference is missing.
 */
using UnityEngine;

/// <summary>
/// スクリプトアタッチオブジェクトを、
/// 距離指定/割合指定で移動させる
/// </summary>
public class PositionSetterBetween : MonoBehaviour
{
    public enum PositionType
    {
        Distance,
        Ratio,
    }

    [Header("位置タイプ")]
    [SerializeField]
    private PositionType m_positionType;

    [Header("位置決定値")]
    [SerializeField]
    private float m_positionValue;

    [Header("基準オブジェクトA")]
    [SerializeField]
    private Transform m_objectA;

    [Header("基準オブジェクトB")]
    [SerializeField]
    private Transform m_objectB;


    //--------------------

    Transform m_transform;

    void Start()
    {
        m_transform = this.transform;
    }

    void Update()
    {
        // Unity's object bool check; a destroyed or unassigned reference skips the whole update.
        if (m_objectA && m_objectB)
        {
            Vector3 vectorAB = m_objectB.position - m_objectA.position;
            // If A and B coincide, Normalize yields a zero vector, so Distance mode leaves the
            // object at A.
            vectorAB.Normalize();
            switch (m_positionType)
            {
                case PositionType.Distance:
                    // Distance ignores the A to B length: a value of 2 puts the object 2 units
                    // from A, even past B or, if negative, behind A.
                    m_transform.position = m_objectA.position + vectorAB * m_positionValue;
                    break;

                case PositionType.Ratio:
                    // Vector3.Lerp clamps the value to 0..1: 0.5 gives the midpoint, and 1.5 acts
                    // as 1, so the object stays at B.
                    m_transform.position = Vector3.Lerp(m_objectA.position, m_objectB.position, m_positionValue);
                    break;
            }
        }
    }
}
