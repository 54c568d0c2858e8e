/*
 * Keeps a pooled line effect stretched between two characters. Init stores the origin and the
 * target, places both ends once, and then marks the gate ready, so Update moves the ends every
 * frame to follow the characters. Entering or leaving the pool clears the ready flag, so a
 * recycled gate does not move until Init is called again.
 */
using BelmeZa;
using UnityEngine;

public class UltraArmorActivateGate : UnityBehaviour, IPoolableObject
{
	//----------------------------------------------------------------------------------
	// CONSTANTS
	//----------------------------------------------------------------------------------
	public const int ORIGIN_INDEX = 0;
	/// <summary>
	/// These are point indices on m_Line, so the renderer needs at least two positions.
	/// </summary>
	public const int TARGET_INDEX = 1;

	//----------------------------------------------------------------------------------
	// PUBLIC VARIABLES
	//----------------------------------------------------------------------------------
	public LineRenderer m_Line;

	//----------------------------------------------------------------------------------
	// PRIVATE VARIABLES
	//----------------------------------------------------------------------------------
	private GameObject m_Origin;
	private GameObject m_Target;
	private bool m_IsInited;

	//----------------------------------------------------------------------------------
	// INIT FUNCTIONS
	//----------------------------------------------------------------------------------
	public void Init(GameObject a_Origin, GameObject a_Target)
	{
		m_Origin = a_Origin;
		m_Target = a_Target;
		UpdatePosition();
		// Set only after the first placement, so Update starts tracking once both ends are
		// assigned.
		m_IsInited = true;
	}

	//----------------------------------------------------------------------------------
	// POOL FUNCTIONS
	//----------------------------------------------------------------------------------
	public void OnExitPool()
	{
		m_IsInited = false;
	}

	public void OnEnterPool()
	{
		m_IsInited = false;
	}

	//----------------------------------------------------------------------------------
	// PRIVATE FUNCTIONS
	//----------------------------------------------------------------------------------
	void Update()
	{
		if (m_IsInited)
			UpdatePosition();
	}

	private void UpdatePosition()
	{
		// Nothing moves while the renderer is disabled, even after Init.
		if (!m_Line.enabled)
			return;

		// Each end sits one unit above the character's pivot. A destroyed or missing character
		// leaves its end where it was last placed.
		if (m_Target != null)
			m_Line.SetPosition(TARGET_INDEX, m_Target.transform.position + Vector3.up);

		if (m_Origin != null)
			m_Line.SetPosition(ORIGIN_INDEX, m_Origin.transform.position + Vector3.up);
	}
}
