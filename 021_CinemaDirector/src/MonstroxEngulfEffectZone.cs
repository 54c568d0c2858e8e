/*
 * Sets up a zone that gives whatever it touches two statuses from the same caster: a global speed
 * change with multiplier -1 and a pull toward aEnglufPoint at aPullAcceleration. The pull plays
 * aHitFx from the "CombatSpecific" pool on hit. Init must run before the zone has any effect,
 * because both statuses are added only there.
 */
using UnityEngine;
using BelmeZa;

public class MonstroxEngulfEffectZone : MonoBehaviour
{
	public EffectZone m_EffectZone;

	public void Init(Vector3 aEnglufPoint, RData aHitFx, float aPullAcceleration, CharacterController aCaster)
	{
		gameObject.SetActive(true);
		
		ChangeGlobalSpeedEffectData knightReducmentSpeed = new ChangeGlobalSpeedEffectData();
		knightReducmentSpeed.m_SpeedMultiplier = -1f;
		knightReducmentSpeed.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
		knightReducmentSpeed.m_Caster = aCaster;
		m_EffectZone.AddStatus(knightReducmentSpeed);
		
		PullEffectData pull = new PullEffectData();
		pull.m_PullOrigin = aEnglufPoint;
		pull.m_PullAcc =  aPullAcceleration;
		pull.m_FXToPlayOnHit = aHitFx;
		pull.m_FXToPlayOnHit_Pool = "CombatSpecific";
		pull.m_StatusClass = typeof(PullEffect);
		pull.m_Caster = aCaster;
		m_EffectZone.AddStatus(pull);
	}
}
