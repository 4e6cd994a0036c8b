/*
 * Creates each listed prefab whose tag is not yet present in the scene, optionally keeping it
 * across scene loads. It then removes only this component, so a loader placed in every scene never
 * duplicates persistent objects.
 */
using UnityEngine;

public class SystemLoader : MonoBehaviour
{
    [System.Serializable]
    public class PreloadSystemObject
    {
        public GameObject loadObject;
        public string objectTag;
        public bool dontDestroyOnLoad;
    }

    [Header("生成するシステムオブジェクト")]
    public PreloadSystemObject[] systemObject;

    /*
     * 初期化.
     */
    void Awake()
    {
        for (int i = 0; i < systemObject.Length; ++i)
        {
            // The tag is the only duplicate check, so each prefab's root needs the tag named here.
            GameObject dataObj = GameObject.FindWithTag(systemObject[i].objectTag);
            if (dataObj == null)
            {
                GameObject loadObj = Instantiate(systemObject[i].loadObject);
                if(systemObject[i].dontDestroyOnLoad)
                {
                    DontDestroyOnLoad(loadObj);
                }
            }
        }
        Destroy(this);
    }
}
