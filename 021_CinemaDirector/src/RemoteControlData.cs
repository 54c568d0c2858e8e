/*
 * Tuning for the remote control button: its fall, dome and sound timing, and the radius, interval,
 * duration and damage of its shocks.
 */
using BelmeZa;

public class RemoteControlData : PowerData
{
	public RData m_DomeFX;
	public RData m_ShockFX;
	public RData m_ButtonFX;

	public float m_ButtonHeight = 3.0f;
	public float m_ButtonDomeLength = 10.0f;
	public float m_ButtonDropSpeed = 10.0f;
	public float m_ShockDelay = 2.0f;
	public float m_ShockRadius = 3.0f;
	public float m_ShocksDuration = 8.0f;
	public int m_FlatBaseDamage = 50;
	public float m_ShockAPModifier = 2.50f;
}
