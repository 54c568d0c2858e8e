/*
 * Runs a dissolve effect on the mech and hides gem caps when crafted gems exist. Awake ensures a
 * MechVisualController and collects the materials that expose the dissolve property. DissolveOut
 * and DissolveIn share one coroutine that lerps a single value toward 1.5 or -0.5 and writes it to
 * those materials.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BelmeZa;

public class MechVisualReference : KnightVisualReference 
{
	[Header("MECH ONLY")]
	public SkinnedMeshRenderer m_Power1ShieldPart;
	public SkinnedMeshRenderer m_Power2ShieldPart;
	public SkinnedMeshRenderer m_Power3ShieldPart;
	public SkinnedMeshRenderer m_LeftGemCap;
	public SkinnedMeshRenderer m_RightGemCap;
	public Transform[] m_ShieldTransforms;
	public Transform m_ShieldOverlay;
	private Coroutine m_DissolveCoroutine;
	
	protected const string DISSOLVE_MATERIAL_PROPERTY_NAME = "_Dissolve";
	protected const float DISSOLVE_MAX = 1.5f;
	protected const float DISSOLVE_MIN = -0.5f;	
	private List<Material> m_DissolveMaterials = new List<Material>();
	private float m_CurrentDissolve = DISSOLVE_MIN;

	#region Unity events
	protected override void Awake()
	{
		// Adds the controller only if absent, so no duplicate is created.
		if(this.gameObject.GetComponent<MechVisualController>() == null)
		{
			this.gameObject.AddComponent<MechVisualController>();
		}

		InitMaterialReferences();
	}

	public void OnEnable()
	{
		// Without a crafting manager there is no gem state, so both caps keep their current state.
		if(!MonoSingleton<CraftingManager>.IsInstantiated)
		{
			return;
		}

		// Slot 0 maps to the left cap and slot 1 to the right; a non-null gem transform hides that
		// cap.
		if(MonoSingleton<CraftingManager>.Instance.GemTransform[0] != null)
		{
			m_LeftGemCap.gameObject.SetActive(false);
		}

		if(MonoSingleton<CraftingManager>.Instance.GemTransform[1] != null)
		{
			m_RightGemCap.gameObject.SetActive(false);
		}
	}

	protected override void OnDestroy()
	{
		m_Power1ShieldPart = null;
		m_Power2ShieldPart = null;
		m_Power3ShieldPart = null;
		m_LeftGemCap = null;
		m_RightGemCap = null;
		m_ShieldOverlay = null;

		m_ArmsPart = null;

		m_DissolveMaterials.Clear();

		base.OnDestroy();
	}
	#endregion Unity Events

	#region Public methods
	public void DissolveOut(float aDuration)
	{
		// Stopping the running lerp keeps one coroutine writing the value; the new lerp starts
		// from wherever the old one stopped.
		if(m_DissolveCoroutine != null)
		{
			StopCoroutine(m_DissolveCoroutine);
		}

		m_DissolveCoroutine = StartCoroutine(LerpDissolveCoroutine(aDuration, DISSOLVE_MAX));
	}

	public void DissolveIn(float aDuration)
	{
		if(m_DissolveCoroutine != null)
		{
			StopCoroutine(m_DissolveCoroutine);
		}

		m_DissolveCoroutine = StartCoroutine(LerpDissolveCoroutine(aDuration, DISSOLVE_MIN));
	}
	#endregion Public Methods

	#region Private Methods
	private void InitMaterialReferences()
	{
		for(int i = 0; i < RendererList.Count; i++)
		{
			for(int j = 0; j < RendererList[i].materials.Length; j++)
			{
				if(RendererList[i].materials[j].HasProperty(DISSOLVE_MATERIAL_PROPERTY_NAME))
				{
					m_DissolveMaterials.Add(RendererList[i].materials[j]);
				}
			}
		}
	}

	private void UpdateDissolveInMaterials()
	{
		for(int i = 0; i < m_DissolveMaterials.Count; i++)
		{
			m_DissolveMaterials[i].SetFloat(DISSOLVE_MATERIAL_PROPERTY_NAME, m_CurrentDissolve);
			// Shield parts run opposite to the body: at -0.5 they get 1.0, at 1.5 they get -3.0.
			m_Power1ShieldPart.materials[0].SetFloat(DISSOLVE_MATERIAL_PROPERTY_NAME, m_CurrentDissolve * -2.0f);
			m_Power2ShieldPart.materials[0].SetFloat(DISSOLVE_MATERIAL_PROPERTY_NAME, m_CurrentDissolve * -2.0f);
			m_Power3ShieldPart.materials[0].SetFloat(DISSOLVE_MATERIAL_PROPERTY_NAME, m_CurrentDissolve * -2.0f);
		}
	}
	#endregion Private Methods

	#region Coroutine
	private IEnumerator LerpDissolveCoroutine(float aDuration, float aWantedValue)
	{
		float initialValue = m_CurrentDissolve;

		// A zero duration snaps to the target, so the loop below does not run.
		if(aDuration == 0.0f)
		{
			m_CurrentDissolve = aWantedValue;
			UpdateDissolveInMaterials();
		}
		
		float timer = 0.0f;
		
		// Once the timer reaches the duration the value is set to the target exactly and the loop ends.
		while(m_CurrentDissolve != aWantedValue)
		{
			timer += Time.deltaTime;

			// Example: lerping from -0.5 to 1.5 over 2 seconds, at 0.5 seconds the ratio is 0.25
			// and the value is 0.0.
			m_CurrentDissolve = timer >= aDuration ? aWantedValue : Mathf.Lerp(initialValue, aWantedValue, timer / aDuration);
			
			UpdateDissolveInMaterials();

			yield return null;
		}
	}
	#endregion Coroutine
}
