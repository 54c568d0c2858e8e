/*
 * Plays a one-shot white flash on a mesh. WhiteFlash only raises a request flag, and Update steps
 * through three states: show the mesh at full alpha, fade the tint alpha to zero over
 * m_FlashDuration, then hide it and clear every flag.
 */
using UnityEngine;

public class CameraFlashController : MonoBehaviour {

	public MeshRenderer m_Renderer;
	
	public float m_FlashDuration = 0.2f;
	private bool m_DoFlash = false;
	private bool m_DoingFlash = false;
	private bool m_DoneFlash = false;
	private float m_ElapsedTime = 0.0f;
	private Color m_color = Color.white;

	public void WhiteFlash () {
	
		m_DoFlash = true;
	}
	
	// Update is called once per frame
	private void Update () {
	
		if(m_DoneFlash){
			m_Renderer.enabled = false;
			m_DoFlash = false;
			m_DoingFlash = false;
			m_DoneFlash = false;
			return;
		}
		
		if(m_DoingFlash){
			
			// Linear fade: with a 0.2s duration and 0.1s elapsed, alpha is 0.5, and it is clamped
			// at 0 once the elapsed time passes the duration.
			m_color.a = 1.0f - Mathf.Min(m_ElapsedTime / m_FlashDuration, 1.0f);

			m_Renderer.materials[0].SetColor("_TintColor", m_color);
			
			// Tested before this frame's time is added, so the fully faded frame is drawn before
			// the next Update hides the renderer.
			m_DoneFlash = m_ElapsedTime > m_FlashDuration;
			
			m_ElapsedTime += Time.deltaTime;
			return;
		}
		
		if(m_DoFlash){
			m_Renderer.enabled = true;
			m_ElapsedTime = 0.0f;
			
			m_color.a = 1.0f;
			m_Renderer.materials[0].SetColor("_TintColor", m_color);
			
			m_DoingFlash = true;
			return;
		}
	}
}
