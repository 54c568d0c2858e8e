/*
 * Runs the point-forward fire wall in two steps. WarmUp picks the left or right fire-line anchor,
 * then plays an aura FX and a warm-up sound. GenerateFireLine replaces these with a firewall FX,
 * arms its damage and starts a coroutine that turns it about the Y axis until m_RotationDegreesMax
 * degrees have passed, then calls StopAll. WarmUp must come first, since it sets m_Data and m_Pos.
 * The caller polls Active and WarmUpDone to follow progress.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

[System.Serializable]
public class PointForwardData
{
	public RData m_WallAttack_Fire;
	public RData m_Aura_Fire;
	public float m_RotationSpeed = 20f;
	public float m_RotationDegreesMax = 60f;
	public float m_Damage = 60f;
	public float m_WarmUpDelay = 1f;
}

public class GeneralMagmarVehicle_PointForward : MonoBehaviour
{
	
	float m_Dir;
	GeneralMagmarVehicleFirewall m_FireLine;
	PlayingFX m_FireLineFx;
	PlayingFX m_AuraFireFx;
	bool m_Active;
	bool m_WarmUpDone;
	GeneralMagmarVehicleData m_Data;

	AudioObject m_Sfx;

	Transform m_Pos;

	public bool Active
	{
		get { return m_Active; }
	}

	public bool WarmUpDone
	{
		get { return m_WarmUpDone; }
	}
	
	public void WarmUp(float aDir, GeneralMagmarVehicleData aData, GeneralMagmarVehicleVisualReference aVisualRef)
	{
		m_WarmUpDone = false;
		m_Active = true;
		m_Data = aData;
		m_Dir = aDir;
		// A value of exactly 1 picks the right anchor; any other value picks the left one.
		m_Pos = m_Dir == 1 ? aVisualRef.m_FireLineRight : aVisualRef.m_FireLineLeft;
		
		m_AuraFireFx = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_PointForwardData.m_Aura_Fire, m_Pos.position, m_Pos.forward, 0, "CombatSpecific");
		m_Sfx = MonoSingleton<AudioManager>.Instance.PlaySound("GeneralMagmarVehicle_SweepSidewaysWarmWheels_SFX", transform, 1, 0, 0) as AudioObject;
	}

	public void GenerateFireLine(HitData aHit, CharacterController aCaster)
	{
		m_WarmUpDone = true;
		if (m_AuraFireFx != null)
		{
			m_AuraFireFx.AddToPool();
			m_AuraFireFx = null;
		}
		
		if (m_Sfx != null)
		{
			m_Sfx.Stop();
			m_Sfx = null;
		}
		
		
		m_FireLineFx = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_PointForwardData.m_WallAttack_Fire, m_Pos.position,
			m_Pos.forward, 0,
			"CombatSpecific");

		m_FireLine = m_FireLineFx.GetComponent<GeneralMagmarVehicleFirewall>();
		m_FireLine.Init(aHit, aCaster);
		m_Sfx = MonoSingleton<AudioManager>.Instance.
			PlaySound("GeneralMagmarVehicle_FireWall_SFX", transform, 1, 0, 0) as AudioObject;
		
		StartCoroutine(RotateFireLines());
	}


	IEnumerator RotateFireLines()
	{
		var totalRotation = 0f;
		// With a speed of 20 and a maximum of 60, the sweep takes about three seconds. The sign of
		// m_Dir sets which way it turns.
		while (totalRotation < m_Data.m_PointForwardData.m_RotationDegreesMax)
		{	
			m_FireLine.transform.Rotate(new Vector3(0,m_Dir * m_Data.m_PointForwardData.m_RotationSpeed * Time.deltaTime,0));
			totalRotation += ( m_Data.m_PointForwardData.m_RotationSpeed * Time.deltaTime );
			yield return null;
		}
		StopAll();
		m_Active = false;
	}

	public void StopAll()
	{
		StopAllCoroutines();
		m_Active = false;
		if (m_AuraFireFx != null)
		{
			m_AuraFireFx.AddToPool();
			m_AuraFireFx = null;
		}

		// StopAttack makes the firewall fade and pool its own FX, so the FX reference is cleared
		// here instead of pooled. The next block only pools the FX when no firewall was tracked.
		if (m_FireLine != null)
		{
			m_FireLine.StopAttack();
			m_FireLine = null;
			m_FireLineFx = null;
		}
		
		if (m_FireLineFx != null)
		{
			m_FireLineFx.AddToPool();
			m_FireLineFx = null;
		}

		if (m_Sfx != null)
		{
			m_Sfx.Stop();
			m_Sfx = null;
		}
	}
}
