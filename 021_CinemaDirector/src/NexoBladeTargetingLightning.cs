/*
 * Draws a two-point line between an origin object and a target object, each end raised one unit,
 * and re-anchors the ends every frame once Init has run. Both pool callbacks clear the init flag,
 * so a reused instance stops tracking until Init is called again. FadeChainLight is a coroutine
 * that lowers the line material's alpha by 0.1 per wait. When the alpha reaches zero it returns
 * the line's PlayingFX object to its pool.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class NexoBladeTargetingLightning : UnityBehaviour, IPoolableObject
{
	/*================================================================================================*/
	public const int 	ORIGIN_INDEX 	= 0;
	public const int 	TARGET_INDEX 	= 1;
	
	public LineRenderer	m_Line;
	private GameObject 	m_Origin;
	private GameObject 	m_Target;
	private bool 		m_IsInited;

	/*================================================================================================*/
	public void Init(GameObject a_Origin, GameObject a_Target) {
		m_Origin	= a_Origin;
		m_Target 	= a_Target;
		
		// Positions are set before the flag is raised, so the first visible frame already shows
		// the new ends and not stale ones from an earlier use.
		UpdatePosition();
		
		m_IsInited 	= true;
	}
	
	/*================================================================================================*/
	public void OnExitPool() {
		m_IsInited = false;
	}

	/*================================================================================================*/
	public void OnEnterPool() {
		m_IsInited = false;
	}
	
	/*================================================================================================*/
	void Update() {
		if (m_IsInited) {
			UpdatePosition();
		}
	}

	/*================================================================================================*/
	void UpdatePosition() {
		// A disabled renderer is left untouched. A null end keeps its last position, so a
		// destroyed object freezes that end.
		if (!m_Line.enabled) return;
		
		if (m_Target != null) m_Line.SetPosition(TARGET_INDEX, m_Target.transform.position + Vector3.up);
		if (m_Origin != null) m_Line.SetPosition(ORIGIN_INDEX, m_Origin.transform.position + Vector3.up);
	}
	
	/*================================================================================================*/
	public IEnumerator FadeChainLight(float aSpeed, int aIndexChain) {
		Material shader = m_Line.material;
		
		float 	alpha		= 1.0f;
		Color 	color 		= shader.color;
		bool 	stop 		= false;		
		while (!stop) {
			// Starting from 1.0, alpha reaches zero after about ten steps, so the fade takes about
			// ten times aSpeed seconds.
			alpha -= 0.1f;

			color.a = alpha;
			shader.color = color;
			if (alpha <= 0.0f) {
				stop = true;
				// The PlayingFX is looked up on the line's own object. If none is attached, the
				// line stays transparent and is not pooled.
				PlayingFX playingFX = m_Line.gameObject.GetComponent<PlayingFX>();
				if (playingFX != null) {
					playingFX.AddToPool();
					playingFX = null;
				}
			}

			yield return new WaitForSeconds(aSpeed);
		}		
	}
}
