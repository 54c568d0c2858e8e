/*
 * Raises two rock effects from the caster, then drops a rock at a point picked by
 * GetRandomZoneTarget once every m_FallingRockFrequence seconds, while a looping sound plays on
 * the caster. SpawnRocksOnKnight and SpawnRocksOnEnemy run side by side. The second waits out the
 * rise duration, so the first drop follows the rise. Each falling rock gets a RockNRumbleRocks
 * component initialised with one shared HitData. ManagePowerDone fades the loop and tells only the
 * latest rock that the power has ended.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class RockNRumblePower : Power {
	private const float ROCKS_RISE_DURATION = 0.7f;
	private const float GLOW_EFFECT_DURATION = 1.0f;
	private const float FALLING_DURATION = 1.5f;
	private const float FALLING_HEIGHT = 10.0f;
	private const float FADE_OUT_LOOP = 2.0f;
	private const float AOE_RING_DURATION = 1.0f;
	private const float ROCKS_POS_OFFSET = 1.5f;

	private RockNRumbleData m_TypedPowerData;

	private PlayingFX m_ActivateFX;
	private PlayingFX m_Rocks_A;
	private PlayingFX m_Rocks_B;
	private AudioObject m_LoopSFX;
	private RockNRumbleRocks m_Rocks;

	#region Mono
    #endregion

	#region Public
	public override void Cast() {
		m_TypedPowerData = mPowerData.SpecificData as RockNRumbleData;
		mCaster.CastPower(m_TypedPowerData.GenericData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
    {
		base.UnleashPower();

		m_ActivateFX = PlayPowerFX(m_TypedPowerData.m_ActivateFX, mCaster.Position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
		mCaster.AddGlowEffect(true, GLOW_EFFECT_DURATION, Color.white);

		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_AppearSFX, m_ActivateFX.transform.position);
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_LoopSFX, mCaster.transform, 1.0f, 0.0f);
		if(m_LoopSFX != null) {
			m_LoopSFX.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject) {
				m_LoopSFX = null;
			});
		}

		m_ActivateFX.transform.SetParent(mCaster.transform);

		StartCoroutine(SpawnRocksOnKnight());
		StartCoroutine(SpawnRocksOnEnemy());

	}
	#endregion

	#region Private
	private IEnumerator SpawnRocksOnKnight() {
		float m_timer = ROCKS_RISE_DURATION;
		m_Rocks_A = PlayPowerFX(m_TypedPowerData.m_StoneProjectileFX, mCaster.Position + (Vector3.up * ROCKS_POS_OFFSET), Vector3.zero, ROCKS_RISE_DURATION, -1);
		m_Rocks_B = PlayPowerFX(m_TypedPowerData.m_StoneProjectileFX, m_Rocks_A.transform.position + (Vector3.forward * ROCKS_POS_OFFSET), Vector3.zero, ROCKS_RISE_DURATION, -1);
		m_Rocks_B.transform.Rotate(new Vector3(0, 90, 0));
		float speed = m_TypedPowerData.m_RiseSpeed;

		while(m_timer > 0) {

			// Speed grows by the acceleration each second: starting at 10 with acceleration 1, it
			// ends the 0.7 second rise near 10.7.
			speed += m_TypedPowerData.m_RiseAccelaration * Time.deltaTime;
			m_Rocks_A.transform.Translate(m_Rocks_A.transform.up * speed * Time.deltaTime);
			m_Rocks_B.transform.Translate(m_Rocks_A.transform.up * speed * Time.deltaTime);

			m_timer -= Time.deltaTime;
			yield return null;
		}

		m_Rocks_A.AddToPool();
	}

	private IEnumerator SpawnRocksOnEnemy() {
		// One HitData is built per cast and reused by every volley.
		HitData hitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement);
		hitData.PowerColor = m_TypedPowerData.GenericData.PowerColor;
		hitData.AttackPowerPercent = m_TypedPowerData.m_AP;

		yield return new WaitForSeconds(ROCKS_RISE_DURATION);
		// Nothing inside this loop ends it; it runs until the coroutine is stopped.
		while(true) {
			float frequenceElapsedTime = 0;
			float fallingTimer = FALLING_DURATION;
			PlayingFX rocks = PlayPowerFX(m_TypedPowerData.m_StoneProjectileFX, CombatEnemyUtil.GetRandomZoneTarget(mCaster, 10, (int)LayerMaskConstants.ENEMY, FALLING_HEIGHT), Vector3.zero, 0, -1);
			m_Rocks = rocks.GetComponent<RockNRumbleRocks>();
			m_Rocks.Init(m_TypedPowerData, hitData);
			MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_FallSFX, rocks.transform, 1.0f, 0);

			while(fallingTimer > 0) {
				// At speed 15 over the 1.5 second fall, a rock drops about 22.5 units.
				rocks.transform.Translate(Vector3.down * m_TypedPowerData.m_FallingSpeed * Time.deltaTime);

				fallingTimer -= Time.deltaTime;
				frequenceElapsedTime += Time.deltaTime;
				yield return null;
			}

			rocks.AddToPool();
			// Subtracting the fall time keeps the period equal to the frequency: 2.0 minus 1.5
			// gives a 0.5 second wait. If the fall outlasts the frequency, the wait is zero or
			// less and the next volley follows almost at once.
			yield return new WaitForSeconds(m_TypedPowerData.m_FallingRockFrequence - frequenceElapsedTime);
		}
	}
    #endregion

    #region Protected
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
		if(m_LoopSFX != null) {
			m_LoopSFX.FadeOut(FADE_OUT_LOOP);
			// Nulled so the fading sound is not touched again.
			m_LoopSFX = null;
		}

		// Only the most recent volley's rocks are held, so earlier volleys get no notice.
		if(m_Rocks != null ) {
			m_Rocks.OnPowerDone();	
		}
		
	}

    #endregion
}
