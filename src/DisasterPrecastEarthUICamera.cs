/*
 * Holds a screen-sized temporary render texture for as long as the component exists and copies
 * each rendered frame of its camera into it, for the full-screen pass to sample.
 */
using UnityEngine;

/// <summary>
/// 灾前预览地球后处理
/// </summary>
public class DisasterPrecastEarthUICamera : MonoBehaviour
{
    public RenderTexture m_RenderTexture;
    
    void Awake()
    {
        m_RenderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 0);
    }

    void OnDestroy()
    {
        RenderTexture.ReleaseTemporary(m_RenderTexture);
    }

    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
		
        Graphics.Blit(src, m_RenderTexture);
        
    }
}
