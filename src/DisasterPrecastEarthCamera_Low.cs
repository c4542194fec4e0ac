/*
 * Same pass-through or material blit as the standard earth camera hook; the low-quality precast
 * setup attaches this one.
 */
using UnityEngine;

/// <summary>
/// 灾前预览地球后处理
/// </summary>
public class DisasterPrecastEarthCamera_Low : MonoBehaviour
{
    public Material Mat;
    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        if(null == Mat)
        {
            Graphics.Blit(src, dst);

        }
        else
        {
            Graphics.Blit(src, dst, Mat);
        }
    }
}
