/*
 * Performs the bite of a crocodile-tears attack. Init stores the enemies to bite, the data and the
 * caster, and must run before OnBite. OnBite plays a sound and splash, hits every listed enemy
 * that is not dead, and stuns those without a StunnedEffect. The pool hooks do nothing, so the
 * list from Init is kept until the next Init.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class CrocTearsAttack : MonoBehaviour, IPoolableObject
{
	private List<EnemyController> mToBite;
	private CrocTearsData m_TypedData;
    private CharacterController mCaster;
	
	public void Init(List<EnemyController> aToBite, CrocTearsData a_TypedData, CharacterController aCaster)
	{
		mToBite = aToBite;
		m_TypedData = a_TypedData;
	    mCaster = aCaster;
	}
	
	public void OnEnterPool() {}
	public void OnExitPool() {}
	public void OnBite()
	{
        GameAudioManager.Instance.Play3DSound(m_TypedData.m_Attack_SFX_Linkage, this.transform.position, 0, 500);
		SplashIn();
        
        HitData hitData = new HitData(m_TypedData.m_FlatDamage, mCaster, m_TypedData.GenericData.m_PowerElement);
        hitData.AttackPowerPercent = m_TypedData.m_DamageRatio;
        hitData.PowerColor         = m_TypedData.GenericData.PowerColor;

        for (int f = 0; f < mToBite.Count; f++)
        {
            if (!mToBite[f].IsDead())
            {
                mToBite[f].ReceiveHit(hitData);

                // try apply paralyze effect
                if (mToBite[f].GetComponents<StunnedEffect>().Length == 0)
                {
                    StunnedEffect e = mToBite[f].AddStatusEffect<StunnedEffect>(m_TypedData.GenericData.PowerColor);
                    // AddStatusEffect can return null, in which case no stun is set up.
                    if (e != null)
                    {
                        StatusEffectData effectData = new StatusEffectData();
                        // The paralyze duration is passed through PowerUtil.GetDuration with the
                        // power color before use.
                        effectData.m_Duration      = PowerUtil.GetDuration(m_TypedData.m_ParalyzeDuration, m_TypedData.GenericData.PowerColor);
                        effectData.m_StatusClass   = typeof(StunnedEffect);
                        effectData.m_PowerColor    = m_TypedData.GenericData.PowerColor;
                        effectData.m_PowerElement  = m_TypedData.GenericData.m_PowerElement;

                        e.Init(effectData);
                    }
                }
            }
        }
	}
	
	public void SplashIn()
	{
		FXManager.Instance.PlayFX( m_TypedData.m_FX_Splash, this.transform.position, Vector3.forward, 2, "Power" );
	}
}
