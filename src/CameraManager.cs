/*
 * Shares one instance's references to the main camera, its color-correction-curves component and a
 * second camera, exposed read-only through properties.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class CameraManager : SingletonMonoBehaviour<CameraManager>
{
    [SerializeField]
    private Camera m_MainCamera;
    [SerializeField]
    private ColorCorrectionCurves m_MainCameraColorCorrectionCurves;
    [SerializeField]
    private Camera m_NotImageEffectCamera;

    public Camera MainCamera
    {
        get
        {
            return m_MainCamera;
        }
    }
    public ColorCorrectionCurves MainCameraColorCorrectionCurves
    {
        get
        {
            return m_MainCameraColorCorrectionCurves;
        }
    }
    public Camera NotImageEffectCamera
    {
        get
        {
            return m_NotImageEffectCamera;
        }
    }
    public void Start()
    {
        // Overwrites any inspector-assigned main camera with Camera.main, which is null when no
        // enabled camera is tagged MainCamera.
        m_MainCamera = Camera.main;

        // A missing camera is only logged, and MainCamera stays null for callers.
        if(MainCamera == null)
        {
            Debug.LogError("CameraManager : メインカメラが存在しません。");
        }
    }
}
