/*
 * Low-quality variant: it attaches only the lighter earth hook with a loaded material, without the
 * UI capture or the full-screen pass, and DestroyManual removes the hook.
 */
using UnityEngine;

/// <summary>
/// 灾前预览全屏后处理
/// </summary>
public class DisasterPrecastFullScreen_Low : MonoBehaviour
{
    public Material EarthPostMat;
    public Camera m_Camera_Earth;
    void Start()
    {
        // Resources.Load returns null for a missing asset, and the hook then copies frames
        // unchanged.
        EarthPostMat = Resources.Load<Material>("Prefabs/Materials/m_Disaster_Precast_Low");
        m_Camera_Earth = GameObject.Find("CameraObject/CameraContainer/EarthCamera").GetComponent<Camera>();
        var earthCamera = m_Camera_Earth.gameObject.AddComponent<DisasterPrecastEarthCamera_Low>();
        earthCamera.Mat = EarthPostMat;
    }

    public void DestroyManual()
    {
        var compEarth = m_Camera_Earth.GetComponent<DisasterPrecastEarthCamera_Low>();
        if(null != compEarth)
        {
            Destroy(compEarth);
        }
    }
}
