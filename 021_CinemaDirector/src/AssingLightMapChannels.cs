/*
 * Pushes its inspector fields into global shader properties each frame, so any shader reading
 * those names shares the same values.
 */
using UnityEngine;

/// <summary>
/// Runs Update in the editor as well, so edits show up without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class AssingLightMapChannels : MonoBehaviour {

	public float ShowShader;
	public float MaskPow ;
	public float MaskGain;
	public Color R;
	public Color G;
	public Color ColorAfterMask;
	
	/// <summary>
	/// The range limits only the inspector slider; values set from code are passed on unclamped.
	/// </summary>
	[Range(0,1)] public float WinLose;
	public Texture MaskEffect ;
	public float MaskEffectTile ;
		
	
	public float TurbulanceFreq;
	public float TurbulanceGain;
	public Color TipColor;
	
	
	private void Update() 
	{
		Shader.SetGlobalColor("_ColorRed",R);
		Shader.SetGlobalColor("_ColorGreen",G);
		Shader.SetGlobalColor("_ColorAfterMask",ColorAfterMask);
		Shader.SetGlobalFloat("_WinLose",WinLose);
		Shader.SetGlobalFloat("_ShowShader",ShowShader);
		Shader.SetGlobalFloat("_MaskPow",MaskPow);
		Shader.SetGlobalFloat("_MaskGain",MaskGain);
		Shader.SetGlobalFloat("_MaskEffectTile",MaskEffectTile);
		
		
		Shader.SetGlobalFloat("_TurbulanceFreq",TurbulanceFreq);
		Shader.SetGlobalFloat("_TurbulanceGain",TurbulanceGain);
		
		
		Shader.SetGlobalTexture("_MaskEffect",MaskEffect );
		Shader.SetGlobalColor("_TipColor",TipColor);
		
	}
}
