/*
 * Sets up the full-screen precast look. On Start it loads the precast material, builds an earth
 * material from a custom shader, makes the UI camera clear to transparent, and attaches capture
 * hooks to the earth and 3D UI cameras. Each frame this camera's image is blitted through the
 * precast material, which samples the 3D UI capture as _RT_Earth. DestroyManual removes the hooks
 * and restores the UI camera.
 */
using UnityEngine;

/// <summary>
/// 灾前预览全屏后处理
/// </summary>
public class DisasterPrecastFullScreen : MonoBehaviour
{
    public Material EarthPostMat;
    public Material Material;

    public Camera m_Camera_Sky;
    public Camera m_Camera_Earth;
    public Camera m_Camera_UI;
    public Camera m_Camera_UI_3D;

    public CameraClearFlags m_oldUICameraClearFlags;
    public Color m_oldUICameraBackgroundColor;

    public RenderTexture RT;

    void Start()
    {
        Material = Resources.Load<Material>("Prefabs/Materials/m_Disaster_Precast");
        EarthPostMat = new Material(Shader.Find("Custom/Disaster/Precast_Earth"));
        // The earth material takes the precast material's colour here and again every frame before
        // the blit.
        EarthPostMat.color = Material.color;

        m_Camera_Sky = GameObject.Find("CameraObject/CameraContainer/SkyCamera").GetComponent<Camera>();
        m_Camera_Earth = GameObject.Find("CameraObject/CameraContainer/EarthCamera").GetComponent<Camera>();
        m_Camera_UI_3D = GameObject.Find("UI/UICamera/earthUICamera").GetComponent<Camera>();
        m_Camera_UI = GameObject.Find("UI/UICamera").GetComponent<Camera>();

        // The old clear settings are saved so DestroyManual can put them back.
        m_oldUICameraClearFlags = m_Camera_UI.clearFlags;
        m_oldUICameraBackgroundColor = m_Camera_UI.backgroundColor;
        m_Camera_UI.clearFlags = CameraClearFlags.SolidColor;
        m_Camera_UI.backgroundColor = Color.clear;

        var earthCamera = m_Camera_Earth.gameObject.AddComponent<DisasterPrecastEarthCamera>();
        earthCamera.Mat = EarthPostMat;
        // RT is read right after AddComponent. This works because Unity runs the new component's
        // Awake inside AddComponent on an active object, and that Awake creates the texture.
        RT = m_Camera_UI_3D.gameObject.AddComponent<DisasterPrecastEarthUICamera>().m_RenderTexture;
    }

    public void DestroyManual()
    {
        var compEarth = m_Camera_Earth.GetComponent<DisasterPrecastEarthCamera>();
        if (null != compEarth)
        {
            Destroy(compEarth);
        }

        var compUI = m_Camera_UI_3D.GetComponent<DisasterPrecastEarthUICamera>();
        if (null != compUI)
        {
            Destroy(compUI);
        }

        m_Camera_UI.clearFlags = m_oldUICameraClearFlags;
        m_Camera_UI.backgroundColor = m_oldUICameraBackgroundColor;
    }

    /// <summary>
    /// EarthPostMat is built at runtime rather than loaded as an asset, so it is destroyed here.
    /// </summary>
    void OnDestroy()
    {
        if (null != EarthPostMat)
        {
            Destroy(EarthPostMat);
        }
    }

    void OnRenderImage(RenderTexture src, RenderTexture target)
    {
        if (null == Material)
        {
            // 如果没有更新材质过，直接输出
            Graphics.Blit(src, target);
        }
        else
        {
            EarthPostMat.color = Material.color;
            Material.SetTexture("_RT_Earth", RT);
            // 使用该自定义材质进行屏幕后期处理
            Graphics.Blit(src, target, Material);
        }
    }
}
