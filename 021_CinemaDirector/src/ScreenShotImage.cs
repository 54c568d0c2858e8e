/*
 * Fills the attached RawImage with ApplicationManager's current screenshot, or captures a new one
 * on a later frame. The static m_UniqueInstance lets one instance own the capture: others wait
 * frame by frame until it is released, then capture at m_OverScreenShotCamera's depth and publish
 * the texture. Pause, disable and destroy release the owner's capture; focus and resolution
 * changes retake it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using BelmeZa;
using BelmeZa.Logging;

[RequireComponent(typeof(RawImage))]
public class ScreenShotImage : MonoBehaviour
{
	[Header("All cameras with depth under this one will be used.")]
	public Camera m_OverScreenShotCamera;
	
	private RawImage m_RawImage;
    private static ScreenShotImage m_UniqueInstance;

	void Awake()
	{
        m_RawImage = GetComponent<RawImage>();

        // Unsubscribed in OnDestroy, so the manager stops calling a destroyed image.
        MonoSingleton<QualityManagerNex>.Instance.OnResolutionChanged += OnResolutionChanged;
	}

	void Start () 
	{
	}

	void OnEnable()
	{
		if (MonoSingleton<ApplicationManager>.Instance.m_CurrentScreenshot != null)
		{
			m_RawImage.texture = MonoSingleton<ApplicationManager>.Instance.m_CurrentScreenshot;
		}
		else
		{
			TakeScreenShot();
		}
	}

	void TakeScreenShot()
	{		
		StartCoroutine(TakeScreenShotOnNextFrame());
	}

	IEnumerator TakeScreenShotOnNextFrame()
	{
        // The owner skips a second capture; every other caller waits at least one frame.
        if (m_UniqueInstance == this)
        {
            yield break;
        }

        do
        {
            yield return null;
        }
        while (m_UniqueInstance != null);

        m_UniqueInstance = this;
        m_RawImage.texture = ScreenShotManager.Instance.TakeScreenShot(m_OverScreenShotCamera.depth);
        MonoSingleton<ApplicationManager>.Instance.m_CurrentScreenshot = m_RawImage.texture;
	}

    void OnApplicationPause(bool aFocus)
    {
        ClearScreenShot();
    }

    void OnApplicationFocus(bool aFocus)
    {
        TakeScreenShot();
    }

	void OnDisable()
	{
        ClearScreenShot();

	}

	void OnDestroy()
	{
        ClearScreenShot();

        MonoSingleton<QualityManagerNex>.Instance.OnResolutionChanged -= OnResolutionChanged;
	}

    public void OnResolutionChanged()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }

        ClearScreenShot();
        TakeScreenShot();
    }

    void ClearScreenShot()
    {
        if (m_UniqueInstance == this)
        {
            m_UniqueInstance = null;
            ScreenShotManager.Instance.ClearScreenShot();
        }
    }
}
