/*
 * Tracks when the dash is next usable: Init stores the base cooldown and resets, StartDashCooldown
 * sets the ready time ahead by the override or base value, and IsDashReady compares it with
 * Time.time.
 */
using UnityEngine;
using System;

public class MechCooldown : MonoBehaviour 
{
	public Action<float> m_StartGuiCooldownDash;
	private bool m_UseOverrideDashCooldown;
	private float m_OverrideDashCooldownValue;
	
	private float m_NextTimeDashReady = 0;
	
	private float m_DashCooldown;
	
	public void Init(float aDashCooldown)
	{
		m_DashCooldown = aDashCooldown;
		ResetCooldowns();
	}
	
	public void StartDashCooldown()
	{
		m_NextTimeDashReady = Time.time + (m_UseOverrideDashCooldown ? m_OverrideDashCooldownValue : m_DashCooldown);
		if (m_StartGuiCooldownDash != null)
			m_StartGuiCooldownDash(m_DashCooldown);
		
	}
	
	public bool IsDashReady()
	{
		// Strict comparison; after a reset the ready time is 0, so the dash is ready once game
		// time is positive.
		return m_NextTimeDashReady < Time.time;
	}
	
	private void ResetCooldowns()
	{
		m_NextTimeDashReady = 0;
		if (m_StartGuiCooldownDash != null)
			m_StartGuiCooldownDash(0);
	}
	
	public void SetOverrideDashCooldown(float aCooldown)
	{
		m_UseOverrideDashCooldown = true;
		m_OverrideDashCooldownValue = aCooldown;
	}
	
	public void ResetOverrideDashCooldown()
	{
		m_UseOverrideDashCooldown = false;
		m_OverrideDashCooldownValue = 0f;
	}
}
