/*
 * Fireball projectile for Incinerate. Init stores the settings and a target mask. On trigger
 * contact with a DEFAULT or target-mask layer, the fireball damages every HitableObject in a
 * sphere, plays impact FX and returns itself to the pool.
 */
using BelmeZa;
using UnityEngine;

public class IncinerateFireBall : MonoBehaviour,IPoolableObject
{
    IncinerateData m_PowerData;
    LayerMaskConstants m_TargetMask;
    
	public void Init(IncinerateData aPowerData, LayerMaskConstants aTargetMask = LayerMaskConstants.ENEMY){
        // Trajectory prediction is initialised only when the fireball targets the KNIGHT layer.
        if (aTargetMask == LayerMaskConstants.KNIGHT){
            GetComponent<TrajectoryPrediction>().Init("CombatSpecific", true);
        }
        MonoSingleton<AudioManager>.Instance.PlaySound("Incinerate_SFX");
            m_PowerData = aPowerData;  
            m_TargetMask = aTargetMask;
    }

    public virtual void OnEnterPool()
    {
		transform.rotation = Quaternion.identity;
		GetComponent<Rigidbody> ().velocity = Vector3.zero;
		GetComponent<Rigidbody> ().angularVelocity = Vector3.zero;
    }

    public virtual void OnExitPool()
    {
    }

    void OnTriggerEnter(Collider aCol)
    {
		// Layer test by bit: a collider on layer 8 gives 1 << 8 = 256, which passes if that bit is
		// set in DEFAULT or the target mask.
		if (((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.DEFAULT)!=0 || ((1 << aCol.gameObject.layer) & (int)m_TargetMask) != 0)
        {
			Collider[] cols = Physics.OverlapSphere(transform.position,m_PowerData.m_FireballImpactRadius, (int)m_TargetMask);
            
            MonoSingleton<AudioManager>.Instance.PlaySound("Incinerate_Fireball_Impact");
            HitData damage;

            // Only enemy-targeting fireballs set the attack power percent; for other masks it is
            // left unset.
            if (m_TargetMask == LayerMaskConstants.ENEMY)
            {
                damage = new HitData(m_PowerData.m_FlatBaseDamage, m_PowerData.m_Caster, m_PowerData.GenericData.m_PowerElement);
                damage.AttackPowerPercent = m_PowerData.m_AttackPowerPercent;
                damage.PowerColor = m_PowerData.GenericData.PowerColor;
            }
            else
            {
                damage = new HitData(m_PowerData.m_FlatBaseDamage, m_PowerData.m_Caster, m_PowerData.GenericData.m_PowerElement);
                damage.PowerColor = m_PowerData.GenericData.PowerColor;
            }

            for (int i = 0; i < cols.Length; i++)
            {
                HitableObject ho = cols[i].GetComponent<HitableObject>();
                if (ho != null)
                {
                    ho.ReceiveHit(damage);
                }
            }

            MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_impactFX, transform.position, Vector3.zero, 2);
            // Returns the fireball to the pool through its PlayingFX, if present, so a single
            // contact ends it.
            var pfx = GetComponent<PlayingFX>();
            if (pfx != null)
            {
                pfx.AddToPool();
                pfx = null;
            }
        }
    }
}
