/*
 * Casts the power through the caster, then gives the caster a received-damage reduction status for
 * the power's duration, shows an icon FX that follows the caster, starts a looping sound and
 * spawns collectible petals. Petals come from two sources. The SummonPetals coroutine spawns one
 * on a fixed interval. A hit on the caster also spawns one, after which the hit handler
 * unsubscribes and DelayToNextHit re-subscribes it m_DelayToPetal seconds later. Collected petals
 * leave both lists and return to the pool. When the power ends, the coroutines stop and every
 * remaining petal is faded and killed. Cast must run before UnleashPower, because it sets m_Data.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;
using System.Collections.Generic;

public class KingsRosePower : Power {
	/// <summary>
	/// Built once per unleash from m_DelayToPetal and reused by every DelayToNextHit run, so no new
	/// wait object is created per hit.
	/// </summary>
	private WaitForSeconds m_NextHitDelay;
	private AudioObject m_LoopSFX;
	private KingsRoseData m_Data;
	/// <summary>
	/// Kept in step with m_PetalList: PlayPetal appends to both and OnPetalCollected removes from
	/// both. Both are null before unleash and after the power ends, which is why PlayPetal
	/// null-checks them.
	/// </summary>
	private List<PlayingFX> m_PetalFXList;
	private List<KingsRosePetal> m_PetalList;
	private ReceivedDamageModifierEffect m_Effect;

	private const float PETAL_SPAWN_OFFSET = 2.0f;
	private const float PETAL_FADE_DURATION = 2.5f;

	/// <summary>
	/// StartCoroutine and StopCoroutine use these strings, so each must match its method name
	/// exactly or ManagePowerDone cannot stop that coroutine.
	/// </summary>
	const string PETAL_COOLDOWN_ID = "DelayToNextHit";
	const string SUMMON_PETAL_ID = "SummonPetals";
	const string APP_SFX = "KingsRose_Appear_SFX";
	const string HIT_SFX = "KingsRose_Knight_Hit_SFX";
	const string TAKE_SFX = "KingsRose_PickUp_Petal_SFX";
	const string LOOP_SFX = "KingsRose_Loop_SFX";

	public override void Cast() {
		// UnleashPower and every petal method read m_Data, so this assignment has to happen first.
		m_Data = mPowerData.SpecificData as KingsRoseData;

		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower() {
		base.UnleashPower();

		m_PetalFXList = new List<PlayingFX>();
		m_PetalList = new List<KingsRosePetal>();

		ReceivedDamageModifierEffectData data = new ReceivedDamageModifierEffectData();
		data.m_Caster = mCaster;
		data.DamageReduction = m_Data.m_DamageReduction;
		data.m_Duration = GetDuration();
		data.m_PowerColor = mPowerData.PowerColor;
		data.m_PowerElement = mPowerData.m_PowerElement;
		data.m_StatusClass = typeof(ReceivedDamageModifierEffect);

		// The icon lives for the duration plus the fade wait, e.g. 10 s + 2 s = 12 s.
		PlayingFX iconFX = PlayPowerFX(m_Data.m_RoseIconFX, mCaster.Position, Vector3.zero, GetDuration() + m_Data.m_WaitingTimeFadeParticules, GetDuration(), false);
		iconFX.SetFollowParent(mCaster.transform, Vector3.zero);

		m_NextHitDelay = new WaitForSeconds(m_Data.m_DelayToPetal);

		m_Effect = mCaster.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor, true);
		// Init runs only when AddStatusEffect actually returned an effect.
		if (m_Effect)
			m_Effect.Init(data);

		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(LOOP_SFX, 1f);
		// Clearing the field when the sound completes keeps ManagePowerDone from stopping an audio
		// object that has already finished.
		if (m_LoopSFX) m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) => { m_LoopSFX = null; });
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(APP_SFX, mCaster.Position);

		// Hit-triggered petals and timed petals both start at unleash.
		mCaster.HitReceived += OnHitReceived;
		StartCoroutine(SUMMON_PETAL_ID);
	}

	private void OnHitReceived(CharacterController aHitter, float ignored) {
		// Unsubscribing first means later hits spawn nothing until DelayToNextHit re-subscribes,
		// so hits give at most one petal per delay window.
		mCaster.HitReceived -= OnHitReceived;
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(HIT_SFX, mCaster.Position);
		PlayPetal(true);
	}

	private void PlayPetal(bool aTriggeredByHit) {
		// The petal FX lifetime is the power's remaining time plus the fade wait, so a petal never
		// outlives the power by more than that wait.
		PlayingFX petalFX = PlayPowerFX(m_Data.m_RosePetalFX, mCaster.VisualReference.OverheadTransform.position, Vector3.zero, RemainingTime + m_Data.m_WaitingTimeFadeParticules, RemainingTime, false);
		KingsRosePetal petal = petalFX.GetComponent<KingsRosePetal>();

		Vector3 petalDropPosition = Vector3.zero;
		// First try random positions around knight
		Vector3 randomPositionAroundKnight = CombatEnemyUtil.GetRandomPositionAroundPosition(mCaster.Position, m_Data.m_MaxPetalDropDistance, m_Data.m_MinPetalDropDistance);
		// The random point lies between the min and max drop distance from the caster and is then
		// moved to the closest valid arena position.
		petalDropPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(null, randomPositionAroundKnight, 0);

		if (m_PetalFXList != null)
			m_PetalFXList.Add(petalFX);
		if (m_PetalList != null)
			m_PetalList.Add(petal);

		petal.Init(mCaster.Position, petalDropPosition, petalFX, m_Data);
		petal.OnCollected += OnPetalCollected;

		// Only hit-spawned petals start the cooldown. Timed petals leave the hit subscription
		// alone.
		if (aTriggeredByHit)
			StartCoroutine(PETAL_COOLDOWN_ID);
	}

	private IEnumerator SummonPetals() {
		float startTime = Time.time;
		while (true) {
			// The comparison is strict and polled each frame. With a frequency of 3 s, a petal
			// spawns on the first frame after more than 3 s and the timer restarts from that
			// frame.
			if (startTime + m_Data.m_PetalFrequence < Time.time) {
				startTime = Time.time;
				PlayPetal(false);
			}
			yield return null;
		}
	}

	private IEnumerator DelayToNextHit() {
		yield return m_NextHitDelay;
		mCaster.HitReceived += OnHitReceived;
	}

	private void OnPetalCollected(KingsRosePetal aPetal, PlayingFX aFX) {
		aPetal.OnCollected -= OnPetalCollected;
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(TAKE_SFX, mCaster.Position);
		m_PetalList.Remove(aPetal);
		m_PetalFXList.Remove(aFX);

		// A collected petal is pooled at once rather than faded; only the fade FX marks its
		// removal.
		FadePetal(aFX, false);
	}

	private void FadePetal(PlayingFX aFX, bool aIsPowerEnd) {
		// The fade FX plays at the petal's position in both cases. At power end the petal itself
		// fades over 1 s before pooling.
		MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_PetalFadeFX, aFX.transform.position, Vector3.zero, PETAL_FADE_DURATION, "Power");
		if (aIsPowerEnd) {
			aFX.FadeAndAddToPool(1f);
		}
		else {
			aFX.AddToPool();
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled) {
		// Stopping both coroutines prevents new timed petals and keeps a pending cooldown from
		// re-subscribing the hit handler after the power is over.
		StopCoroutine(SUMMON_PETAL_ID);
		StopCoroutine(PETAL_COOLDOWN_ID);
		if (mCaster != null)
			mCaster.HitReceived -= OnHitReceived;

		if (m_LoopSFX)
			m_LoopSFX.Stop(a_IsPowerCanceled ? 0f : 1f);

		// Remove petal effect (fade it out)
		if (m_PetalList != null) {
			for (int i = 0; i < m_PetalList.Count; ++i) {
				// On a natural end, petals fade over 1 s. On cancel, they go straight back to the
				// pool.
				FadePetal(m_PetalList[i].GetComponent<PlayingFX>(), !a_IsPowerCanceled);

				m_PetalList[i].OnCollected -= OnPetalCollected;
				m_PetalList[i].KillPetal();
			}

			m_PetalList.Clear();
			// Nulling the list makes PlayPetal's null checks skip it for the rest of the object's
			// life.
			m_PetalList = null;
		}

		if (m_PetalFXList != null) {
			for(int i = 0; i < m_PetalFXList.Count; ++i) {
				// On cancel, each FX in this list also gets AddToPool. On a natural end, pooling
				// is left to FadeAndAddToPool above.
				if (a_IsPowerCanceled)
					m_PetalFXList[i].AddToPool();
			}

			m_PetalFXList.Clear();
			m_PetalFXList = null;
		}
	}
}
