/*
 * Keeps a confirmation popup aligned with a world object. InitInfos reads the target from the
 * confirm data and caches both cameras and the panel size. Update then moves the screen camera
 * each frame to follow the target's viewport position. Confirming changes the level to the
 * end-game video scene.
 */
using UnityEngine;
using BelmeZa;

public class EndGameVideoConfirm : UIScreen
{
    Camera m_ScreenCamera;
    Camera m_MainCamera;
    GameObject m_Parent;

    Vector2 m_SizeDelta;
    Vector2 m_HalfDelta;
    
    [Header("Offset from 0.0 to 1.0")]
    public Vector2 m_Offset = new Vector2(0f, 0f);

    public override void InitInfos(object a_Infos)
    {
        ShowConfirmStack infos = a_Infos as ShowConfirmStack;
        EndGameVideoConfirmData confirmData = (EndGameVideoConfirmData) infos.m_Data;
        m_Parent = confirmData.m_Parent;
        m_MainCamera = Camera.main;
        m_ScreenCamera = m_ScreenCameras[0];
        m_SizeDelta = gameObject.GetComponent<RectTransform>().sizeDelta;
        m_HalfDelta = new Vector2(m_SizeDelta.x / 2.0f, m_SizeDelta.y / 2.0f);
        
        base.InitInfos(a_Infos);
    }

    private void Update()
    {
        UpdateUIPosition();
    }

    void UpdateUIPosition()
    {
        if (m_MainCamera == null || m_Parent == null)
        {
            // Camera.main is requested again each frame until one exists; nothing moves while the
            // target is missing.
            m_MainCamera = Camera.main;
            return;
        }
        Vector3 viewport = m_MainCamera.WorldToViewportPoint(m_Parent.transform.position);
        viewport = new Vector3(viewport.x + m_Offset.x, viewport.y + m_Offset.y, viewport.z);
        // For a panel 800 wide with the target at viewport x 0.75, x is -(600 - 400) = -200. The
        // screen camera moves left, so the content appears right of centre.
        Vector3 worldscreenpoint = new Vector3(-(viewport.x * m_SizeDelta.x - m_HalfDelta.x), -(viewport.y * m_SizeDelta.y - m_HalfDelta.y), m_ScreenCamera.transform.localPosition.z);
        m_ScreenCamera.transform.localPosition = worldscreenpoint;
    }

    public void OnConfirmButtonClick()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.EndGameVideoScene);
    }

    public void OnAnimationOutCallback()
    {
        MonoSingleton<WorldMapManager>.Instance.RemoveConfirmFromAnim();
    }

}
