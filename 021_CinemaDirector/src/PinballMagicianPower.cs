/*
 * Runs the pinball power. Cast stores the typed data and hands UnleashPower to the caster.
 * UnleashPower plays an activation effect, spawns a paddle on the caster facing the closest enemy,
 * and waits for the paddle's OnMoveBall. That handler creates one ball aimed where the paddle
 * faces. When the ball's hit budget runs out, the power is forced done. ManagePowerDone unhooks
 * handlers, stops the loop sound and freezes the ball.
 */
using BelmeZa;
using UnityEngine;

public class PinballMagicianPower : Power
{
	private const string PLAY_PADDLE_ANIMATION_ID = "PlayPaddleAnimation";

	private PinballMagicianData mTypedPowerData;
	private PlayingFX m_BallFx;
	private PinballMagicianBall m_Ball;

	private PlayingFX m_PaddleFx;
	private PinballMagicianPaddle m_Paddle;
	private PlayingFX m_ActivateFx;

	public override void Cast()
	{
		mTypedPowerData = mPowerData.SpecificData as PinballMagicianData;

		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		m_ActivateFx = PlayPowerFX(mTypedPowerData.m_ActivateFx, mCaster.transform.position, Vector3.zero, mTypedPowerData.m_ActivateFxDuration);
		// The effect is turned off, attached to the caster, then turned on again, so it follows
		// the caster.
		m_ActivateFx.gameObject.SetActive(false);
		m_ActivateFx.transform.SetParent(mCaster.transform);
		m_ActivateFx.gameObject.SetActive(true);
		
		m_PaddleFx = PlayPowerFX(mTypedPowerData.m_PaddleFx, mCaster.transform.position);
		m_Paddle = m_PaddleFx.GetComponent<PinballMagicianPaddle>();
		// The paddle is attached to the caster and moves with it.
		m_Paddle.transform.SetParent(mCaster.transform);

		CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position);

		m_Paddle.OnMoveBall += OnMoveBall;
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_PaddleAppearSfxLinkage);
		
		// With no enemy, the paddle faces a point m_BallLookAtDistance ahead of the caster, 5
		// units by default.
		m_Paddle.PlayAppear(closestEnemy != null ? closestEnemy.transform.position : mCaster.transform.position + (mCaster.transform.forward * mTypedPowerData.m_BallLookAtDistance));
	}

	private void OnMoveBall()
	{
		// Unsubscribing first means each cast makes only one ball.
		m_Paddle.OnMoveBall -= OnMoveBall;
		CreateBall(m_Paddle.GetLookAt);
	}
	
	private void CreateBall(Vector3 a_LookAtPos)
	{
		// The ball starts at the caster and lives for the power duration plus the particle fade
		// time.
		m_BallFx = PlayPowerFX(mTypedPowerData.m_BallFx, mCaster.transform.position, Vector3.zero, GetDuration()+mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
		m_Ball = m_BallFx.GetComponent<PinballMagicianBall>();
		Collider ballCollider = m_Ball.GetComponentInChildren<Collider>();
		ballCollider.enabled = true;

		MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(ballCollider, mCaster.transform.position+mCaster.transform.forward);
		
		m_Ball.transform.LookAt(a_LookAtPos);

		// Subscribed before Init and StartMoving, so no enemy hit can be missed.
		m_Ball.OnLifeCompleted += OnBallLifeCompleted;

		m_Ball.Init(mTypedPowerData, mCaster);

		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(mTypedPowerData.m_BallLoopSfxLinkage, mCaster.transform);
		// With the default argument, StartMoving snaps the ball to its fixed height.
		m_Ball.StartMoving();
	}

	private void OnBallLifeCompleted()
	{
		// Freezing the ball before forcing the power done stops it bouncing once its hits are
		// spent.
		m_Ball.OnLifeCompleted -= OnBallLifeCompleted;
		m_Ball.IsCollisionCollider(false);
		m_Ball.m_Rigidbody.Sleep();
		MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
	}
	
	
	/// <summary>
	/// Paddle and ball may still be null, for example if the power ends before the swing creates
	/// the ball.
	/// </summary>
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		StopAllCoroutines();
		if(mTypedPowerData != null)
		{
			MonoSingleton<GameAudioManager>.Instance.StopSound(mTypedPowerData.m_BallLoopSfxLinkage);
		}
		if(m_Paddle != null)
		{
			m_Paddle.OnMoveBall -= OnMoveBall;
			m_Paddle.StopCoroutines();
			m_Paddle = null;
		}
		
		if(m_Ball != null)
		{
			m_Ball.OnLifeCompleted -= OnBallLifeCompleted;
			m_Ball.IsCollisionCollider(false);
			m_Ball.m_Rigidbody.Sleep();
			m_Ball = null;
		}
	}
}
