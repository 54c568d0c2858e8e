/*
 * Activates the AR camera object on scene wake only when ApplicationManager reports camera use is
 * allowed.
 */
using BelmeZa;
using UnityEngine;
using Vuforia;

public class ScannerSceneController : MonoBehaviour
{

	public VuMarkEventHandler	m_VuMark;
	public VuMarkEventHandler	m_VuMarkMerlok;

	public GameObject m_ARCamera;


	private void Awake()
	{
		if (MonoSingleton<ApplicationManager>.Instance.IsCameraAllowed) {
			m_ARCamera.SetActive(true);
		}
	}
}
