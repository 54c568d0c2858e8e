/*
 * Rides with the rushing caster and decides what each contact does: walls, obstacles and power
 * obstacles end the power, while enemies take the stored hit or are knocked out. Init arms the
 * trigger with the hit data, which may be null, and with the impact effect. Entering or leaving
 * the pool disarms it.
 */
using UnityEngine;
using BelmeZa;

public class RushingStrikeTrigger : UnityBehaviour, IPoolableObject {
	private const int WALL_MASK = 1048576;
	private const int OBSTACLE_MASK = 16384;
	private const int POWER_OBSTACLE_MASK = 134217728;
	private const int ENEMY_MASK = 65536;

	private HitData m_HitData;
	private RushingStrikeData m_PowerData;
	
	public bool m_IsTriggerable = false;
	public RData m_ImpactFx;

	protected void OnDestroy() {
		m_HitData = null;
		m_ImpactFx = null;

		base.OnDestroy();
	}

	public void Init(HitData aData, RData aImpact, RushingStrikeData aPowerData) {
		m_PowerData = aPowerData;
		m_HitData = aData;
		m_ImpactFx = aImpact;
		m_IsTriggerable = true;
	}
	
	private void OnTriggerEnter(Collider aCol) {
		if(!m_IsTriggerable) {
			return;
		}
		
		// Each mask is tested against 1 shifted by the collider's layer index.
		if((1 << aCol.gameObject.layer & WALL_MASK) != 0 ||
		   (1 << aCol.gameObject.layer & OBSTACLE_MASK) != 0 ||
		    (1 << aCol.gameObject.layer & POWER_OBSTACLE_MASK) != 0) {
			MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(m_PowerData.GenericData.PowerID);
		} else if((1 << aCol.gameObject.layer & ENEMY_MASK) != 0) {
			EnemyController target = aCol.gameObject.GetComponent<EnemyController>();
			
			if(target == null) {
				return;
			}
			
			MonoSingleton<FXManager>.Instance.PlayFX(m_ImpactFx, target.transform.position, Vector3.zero, 3.0f, "Power", -1.0f, false, false);
			
			// Enemies immune to the power's color only get the impact effect.
			if(!target.IsImmuneToColor(m_PowerData.GenericData.PowerColor)) {
				
				// Elite, boss and non-small enemies take the hit, and a big one also ends the
				// rush. Small regular enemies are knocked out outright.
				if(target.IsElite || target.IsBoss || target.GetData().TargetType != ETargetType.SMALL) {
					target.ReceiveHit(m_HitData);
					
					if(target.GetData().TargetType == ETargetType.BIG) {
						MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(m_PowerData.GenericData.PowerID);
					} 
					
				} else {
					target.GoKO();
				}
				
			}
			
		}
	}
	
	#region IPoolableObject implementation	
	public void OnEnterPool() {
		m_IsTriggerable = false;
		m_HitData = null;
		m_ImpactFx = null; 
	}
	public void OnExitPool() {
		m_IsTriggerable = false;
	}
	#endregion
}
