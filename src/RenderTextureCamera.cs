/*
 * Clones a template camera, the main camera by default, into a camera that draws into a render
 * texture. The clone sees every layer except the excluded ones and has no AudioListener. Start
 * creates the clone, and Update copies the template's local pose and field of view onto it each
 * frame. UpdateRenderTextureSize swaps the texture for a 1280 by 800 or 1280 by 720 one, based on
 * an option flag. It needs the clone created by Start.
 */
using UnityEngine;

public class RenderTextureCamera : MonoBehaviour
{
    public Camera templateCamera;
    public LayerMask excludeLayer;

    Camera newCamera;

    RenderTexture thisRenderTexture;

    // Start is called before the first frame update
    void Start()
    {
        if(!templateCamera)
        {
            templateCamera = Camera.main;
        }

        // Instantiate copies every component on the camera object, which is why the listener is
        // removed below.
        newCamera = Instantiate(templateCamera);
        // Same parent, so copying only local values in Update gives the same world pose.
        newCamera.transform.parent = templateCamera.transform.parent;
        newCamera.transform.localPosition = templateCamera.transform.localPosition;
        newCamera.transform.localRotation = templateCamera.transform.localRotation;
        newCamera.transform.localScale = templateCamera.transform.localScale;

        // Inverting the mask selects every layer except the excluded ones.
        newCamera.cullingMask = ~excludeLayer;

        thisRenderTexture = new RenderTexture(1280, 720, 24);
        UpdateRenderTextureSize();
        newCamera.targetTexture = thisRenderTexture;

        newCamera.name = "RenderTextureCamera";

        // Removes the AudioListener copied from the template, because Unity expects only one
        // active listener.
        AudioListener listener = newCamera.GetComponent<AudioListener>();
        if (listener)
        {
            Destroy(listener);
        }

        // The clone is left inactive, but Update still keeps its pose in sync.
        newCamera.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        newCamera.transform.localPosition = templateCamera.transform.localPosition;
        newCamera.transform.localRotation = templateCamera.transform.localRotation;
        newCamera.transform.localScale = templateCamera.transform.localScale;
        // Field of view is copied every frame so zoom on the template carries over.
        newCamera.fieldOfView = templateCamera.fieldOfView;
    }

    public void UpdateRenderTextureSize()
    {
        // レンダーテクスチャを更新する
        newCamera.targetTexture = null;
        // The old texture is detached first and then destroyed, so the camera never points at a
        // destroyed texture.
        Destroy(thisRenderTexture);

        // Height 800 with width 1280 is 16:10, height 720 is 16:9; both use a 24-bit depth buffer.
        if (SingletonMonoBehaviour<OptionData>.Instance.GetAspectRatioFlag())
        {
            thisRenderTexture = new RenderTexture(1280, 800, 24);
        }
        else
        {
            thisRenderTexture = new RenderTexture(1280, 720, 24);
        }

        newCamera.targetTexture = thisRenderTexture;
    }
}
