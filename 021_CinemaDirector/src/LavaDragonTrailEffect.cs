/*
 * Extends the trail status effect so that enemies stepping into the trail get a burn. At a timed
 * point, a tornado grows and a nova explodes, hitting enemies around it. Init stores the data and
 * starts WaitToDropNova. That coroutine spawns a hidden wind zone partway through, then shows it,
 * spawns the tornado and stops dropping trail colliders. After m_TimeBeforeExplode it plays the
 * nova, pools the trail FX and hits enemies in range. m_CharacterAffected tracks enemies this
 * effect burned, so EffectDone can end their burns and pool the FX.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
using System.Collections;

public class LavaDragonTrailEffect : TrailEffect
{
	private LavaDragonTrailEffectData m_Data;
	private PlayingFX m_WindZone;
	private PlayingFX m_Tornado;
	private PlayingFX m_Nova;
	private List<CharacterController> m_CharacterAffected;

	public override void Init (StatusEffectData aData)
	{
		// The trail callbacks and the nova coroutine read m_Data and the list, so both are set
		// before base.Init and before the coroutine starts.
		m_Data = (aData as LavaDragonTrailEffectData);
		m_CharacterAffected = new List<CharacterController>();

		base.Init(aData);
		StartCoroutine("WaitToDropNova");
	}

	protected override void ColliderDropped(TrailCollider aCollider) {}

	protected override void CharacterEnteredTrail(CharacterController aEnemy)
	{
		// An enemy that already burns gets no second burn. Such an enemy is only dropped from
		// tracking when its burn came from the controlled knight and the enemy is dead.
		BurnEffect burnEffect = aEnemy.GetComponent<BurnEffect>();

		if (burnEffect != null) {
				if (burnEffect.Caster == MonoSingleton<CombatManager>.Instance.GetControlledKnight() && aEnemy.IsDead()) {
					m_CharacterAffected.Remove(aEnemy);
				}
		}
		else {
			BurnEffect effect = aEnemy.AddStatusEffect<BurnEffect>(m_Data.m_PowerColor, false);
			if (effect != null){
				// The burn's fade time and damage color come from the registered LAVA_DRAGON data.
				LavaDragonData typedData = PowerUtil.GetPowerData (EPower.LAVA_DRAGON).SpecificData as LavaDragonData;
				BurnStatusData data = new BurnStatusData ();
				data.HitFrequency = m_Data.m_LavaHitFrequency;
				data.m_DamageColor = typedData.GenericData.PowerColor;
				// Every burn shares the same m_LavaDamage instance.
				data.m_HitData = m_Data.m_LavaDamage;
				data.m_FadeDuration = typedData.m_WaitingTimeFadeParticules;
				data.PoolName = "Power";
				data.m_Caster = m_Caster;
				data.m_PowerColor = m_Data.m_PowerColor;
				data.m_PowerElement = m_StatusElement;
				effect.Init(data);
				m_CharacterAffected.Add(aEnemy);
			}
		}
	}

	protected override void EffectDone()
	{
		// Stopping by name matches here, because the coroutine was started from a string.
		StopCoroutine("WaitToDropNova");
		if (this.m_WindZone != null) {
			this.m_WindZone.AddToPool ();
			this.m_WindZone = null;
		}
		if (this.m_Tornado != null) {
			this.m_Tornado.AddToPool ();
			this.m_Tornado = null;
		}
		if (this.m_Nova != null) {
			this.m_Nova.AddToPool ();
			this.m_Nova = null;
		}
		// For each tracked enemy, the current BurnEffect is looked up and ended, whichever burn it
		// is at that moment.
		for(int i = 0; i < m_CharacterAffected.Count; i++) {
			CharacterController enemy = m_CharacterAffected[i];
			BurnEffect burnEffect = enemy.GetComponent<BurnEffect>();
			if (burnEffect != null) {
					burnEffect.EndEffect();
			}
		}
		m_CharacterAffected.Clear();
		base.EffectDone ();
	}

	protected override void CharacterLeavedTrail(CharacterController aEnemy)
	{
		BurnEffect burnEffect = aEnemy.GetComponent<BurnEffect>();
		// Leaving the trail ends only burns cast by the controlled knight.
		if (burnEffect != null && burnEffect.Caster == MonoSingleton<CombatManager>.Instance.GetControlledKnight()) {
				burnEffect.EndEffect();
		}
	}

	private IEnumerator WaitToDropNova() {
		LavaDragonData typedData = PowerUtil.GetPowerData(EPower.LAVA_DRAGON).SpecificData as LavaDragonData;
		// Example: with a duration of 10, explode time 3 and nova fade 2, the spare 5 s splits
		// into two 2.5 s waits. The tornado then grows for 3 s, leaving 2 s for the nova before
		// the duration runs out.
		float timeToWaitBeforeExplosion = m_Data.m_Duration - typedData.m_TimeBeforeExplode - typedData.m_TimeFadeNova;
		yield return new WaitForSeconds(timeToWaitBeforeExplosion / 2.0f);

		// The wind zone spawns at the caster's position at this moment. The tornado, nova and hit
		// test all use this spot, and it stays hidden until the second wait ends.
		m_WindZone = MonoSingleton<FXManager>.Instance.PlayFX(typedData.m_WindZone, m_Caster.transform.position, Vector3.zero, 0f);
		m_WindZone.gameObject.SetActive(false);
		yield return new WaitForSeconds(timeToWaitBeforeExplosion / 2.0f);
		m_WindZone.gameObject.SetActive(true);
		m_Tornado = MonoSingleton<FXManager>.Instance.PlayFX(typedData.m_LavaTornado, m_WindZone.transform.position, Vector3.zero, typedData.m_TimeBeforeExplode);
		// The tornado starts at half scale. Each frame it grows by deltaTime while x is below 1,
		// so it reaches full size in about 0.5 s and may overshoot slightly on the last step.
		m_Tornado.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		StopDroppingColliders();

		float explosionTimer = 0;
		while (explosionTimer < typedData.m_TimeBeforeExplode) {
			if (m_Tornado.transform.localScale.x < 1f) {
				m_Tornado.transform.localScale += new Vector3(Time.deltaTime, Time.deltaTime, Time.deltaTime);
			}
			explosionTimer += Time.deltaTime;
			yield return null;
		}

		m_Nova = MonoSingleton<FXManager>.Instance.PlayFX(typedData.m_Nova, m_WindZone.transform.position, Vector3.zero, typedData.m_TimeFadeNova);
		MonoSingleton<AudioManager>.Instance.PlaySound("LavaDragon_Explosion_SFX", transform);

		// The trail FX is pooled at the moment of the explosion, not when the effect ends.
		if (mTrailFX != null) {
			mTrailFX.AddToPool ();
			mTrailFX = null;
		}

		// Each enemy in nova range that has a HitableObject receives the nova HitData once.
		List<CharacterController> enemyList = CombatEnemyUtil.GetEnemiesInRange(m_WindZone.transform.position, m_Data.m_NovaRadius, null);
		for (int i = 0; i < enemyList.Count; i++) {
			HitableObject hitableObject = enemyList[i].GetComponent<HitableObject>();
			HitData hitData = m_Data.m_NovaDamage;
			if (hitableObject != null) {
				hitableObject.ReceiveHit(hitData);
			}
		}
	}
}
