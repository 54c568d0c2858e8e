/*
 * Moves a pooled thorn collider from its spawn point toward a point in front of the caster. On
 * each live character it touches, it plays a hit sound and thorn FX, deals direct damage and
 * applies poison. Init builds the hit and poison data and subscribes to the sampler; OnEnterPool
 * unsubscribes and disables the sampler. Each Init therefore needs a pool return before the next
 * Init, or the handler ends up subscribed twice.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class RippingThornCollider : MonoBehaviour, IPoolableObject {
	private const string HIT_SOUND_ID = "Vine_SFX";
	private const float HIT_FX_LIFETIME = 2.0f;

	public CollisionSampler m_Sampler;
	public BoxCollider m_Collider;

	private HitData m_PoisonHitData;
    private HitData m_HitData;
	private PoisonStatusData m_PoisonData;
	private RippingThornsData m_Data;
	private Vector3 m_ToGo;

    #region Public
	public void Init(RippingThornsData aData, Vector3 aDir) {
		m_Data = aData;
		m_Sampler.OnCollisionStart += OnCollisionStart;
		m_HitData = new HitData(m_Data.m_FlatBaseDmg, m_Data.m_Caster, m_Data.GenericData.m_PowerElement) {AttackPowerPercent = m_Data.m_PowerAttackPercent, PowerColor = m_Data.GenericData.PowerColor};
		m_PoisonHitData = new HitData(m_Data.m_FlatDotDmg, m_Data.m_Caster, m_Data.GenericData.m_PowerElement) {AttackPowerPercent = m_Data.m_DotAttackPercent, PowerColor = m_Data.GenericData.PowerColor};
		m_PoisonData = new PoisonStatusData() { m_HitData = m_PoisonHitData, m_PowerColor = m_Data.GenericData.PowerColor, HitFrequency = m_Data.m_TickFrequency, m_PowerElement = m_Data.GenericData.m_PowerElement };
		// The target is range units from the caster along aDir: with range 3 and aDir (0,0,1), it
		// is 3 units in front of the caster.
		m_ToGo = m_Data.m_Caster.transform.position + aDir * m_Data.m_PowerRange;
		StartCoroutine(Move());
    }

    private void OnCollisionStart(GameObject aOther) {
		if(aOther != null) {
			CharacterController target = aOther.GetComponent<CharacterController>();

			if(target != null && !target.IsDead()) {
				MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(HIT_SOUND_ID, target.transform, 1.0f, 0.0f);
				MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ThornFX, target.transform.position, Vector3.zero, HIT_FX_LIFETIME + m_Data.m_WaitingTimeFadeParticules, "Power", HIT_FX_LIFETIME);
				target.ReceiveHit(m_HitData);
				PoisonEffect poisonEffect = target.AddStatusEffect<PoisonEffect>(m_Data.GenericData.PowerColor);
				if(poisonEffect != null) {
					// Poison lasts the smaller of PowerActivationManager's remaining time and the
					// colour-scaled poison duration; a remaining time of 3 against a scaled
					// duration of 5 gives 3.
					m_PoisonData.m_Duration = MonoSingleton<PowerActivationManager>.Instance.RemainingTime;
					if(m_PoisonData.m_Duration > PowerUtil.GetEffect(m_Data.m_PoisonDuration, m_Data.GenericData.PowerColor)) {
						m_PoisonData.m_Duration = PowerUtil.GetEffect(m_Data.m_PoisonDuration, m_Data.GenericData.PowerColor);
					}
					poisonEffect.Init(m_PoisonData);
				}
			}
		}
	}
    #endregion

    #region Private
	private IEnumerator Move() {
		float distanceTraveledInPercent = 0;
		float maxMagnitude = Vector3.Distance(transform.position, m_ToGo);
		// Speed divided by distance gives the fraction added per second: speed 3 over 3 units adds
		// 1 per second.
		float speedRatio = m_Data.m_ColliderSpeed / maxMagnitude;

		while(distanceTraveledInPercent < 1.0f) {
			distanceTraveledInPercent += speedRatio * Time.deltaTime;
			// Lerping from the current position with a growing fraction eases the motion out, and
			// a fraction of 1 or more lands exactly on the target and ends the loop.
			transform.position = Vector3.Lerp(transform.position, m_ToGo, distanceTraveledInPercent);
			yield return null;
		}
	}
    #endregion

    #region IPoolableObject
    public void OnEnterPool() {
		StopAllCoroutines();
		m_Sampler.OnCollisionStart -= OnCollisionStart;
		m_Sampler.enabled = false;
	}

	public void OnExitPool() {
		m_Sampler.enabled = true;
    }
    #endregion
}
