/*
 * Puts a power texture and a code texture on the first material of two renderers and sets the
 * start color of a background particle system. Reading Renderer.materials gives per-renderer
 * material instances, so other objects sharing the material are unaffected.
 */
using UnityEngine;
using System.Collections;using BelmeZa;

public class FriendScanPowerShareFX : MonoBehaviour
{
	#region Variables
	public GameObject m_Power;
	public GameObject m_CodeBG;
	public GameObject m_Code;
	#endregion
	
	#region Methods
	public void SetCode(Texture2D aPowerTexture, Texture2D aCodeTexture, Color aCodeBGColor)
	{
		m_Power.GetComponent<Renderer>().materials[0].mainTexture = aPowerTexture;
		m_Code.GetComponent<Renderer>().materials[0].mainTexture = aCodeTexture;

		ParticleSystem.MainModule codeBgMainModule = m_CodeBG.GetComponent<ParticleSystem>().main;
		codeBgMainModule.startColor = aCodeBGColor;
	}
	#endregion
}
