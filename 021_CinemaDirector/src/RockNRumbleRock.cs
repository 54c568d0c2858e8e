/*
 * A rock that, once initialised, reacts to its first trigger contact with a ground-layer or
 * enemy-layer object. It then disables its collider, plays the explosion FX, deactivates itself,
 * raises OnDamageEnemy with the contact's position and plays the hit sound.
 */
using UnityEngine;
using BelmeZa;

public class RockNRumbleRock : MonoBehaviour {
	private RockNRumbleAttackData m_PowerData;
	private Collider m_Collider;
	private bool m_IsInit;

	public System.Action<Vector3> OnDamageEnemy;

	#region Public
	public void Init(RockNRumbleAttackData aData, HitData aHitData) {
		m_PowerData = aData;
		m_Collider = gameObject.GetComponent<Collider>();
		m_Collider.enabled = true;
		gameObject.SetActive(true);
		m_IsInit = true;
	}

	private void OnTriggerEnter(Collider aCol)
    {
		if(m_IsInit) {
			// Shifting 1 left by the layer index gives that layer's bit, which is then tested
			// against each mask.
			if (((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.GROUND) != 0 ||
				((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.ENEMY) != 0) {
				if(m_Collider != null ) {			
					m_Collider.enabled = false;
				}
				Explode();
				if(OnDamageEnemy != null) {
					OnDamageEnemy(aCol.transform.position);
				}
				MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_PowerData.m_HitSFX, gameObject.transform);
			}
		}
    }

	private void Explode() {
		if(gameObject != null && m_IsInit) {
			MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_StoneExplosionFX, gameObject.transform.position, Vector3.zero, 1, "Power", -1);
			gameObject.SetActive(false);
		}
    }
	#endregion
}
