/*
 * Holds the tuning for the pinball power, read by the power, the ball and the paddle: effect
 * references, damage, hit budget, launch force, aim distance, jitter range and sound names.
 */
using BelmeZa;

public class PinballMagicianData : PowerData
{
	public RData m_ActivateFx;
	public RData m_BallFx;
	public RData m_PaddleFx;
	public RData m_CrackFx;
	public RData m_HitFx;
	public RData m_SmokeFx;
	public int m_FlatDamage = 100;
	public float m_RatioDamage = 4;

	public float m_ActivateFxDuration = 2.0f;
	/// <summary>
	/// Enemy hits the ball takes before its life is complete.
	/// </summary>
	public int m_BallHitCount = 10;
	public float m_PlayPaddleDelay = 0.33f;
	public float m_BallStartingForce = 25;
	public float m_BallLookAtDistance = 5;
	/// <summary>
	/// Jitter bounds in degrees, converted to radians when the ball uses them.
	/// </summary>
	public float m_BallMinRandom = -10f;
	public float m_BallMaxRandom = 10f;
	public string m_PaddleAppearSfxLinkage = "Paddle_Appear";
	public string m_BallLoopSfxLinkage = "Ball_Loop";
	public string m_BallHitSfxLinkage = "Ball_Hit";
	public string m_CrackAppearSfxLinkage = "Crack_Appear";
}
