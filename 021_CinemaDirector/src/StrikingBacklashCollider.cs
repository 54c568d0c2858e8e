/*
 * Works as the hit volume of one striking backlash dash. After Init subscribes to the sampler,
 * each collision with a targetable enemy-layer object plays a hit sound and effect and knocks the
 * enemy upward. Crowd-control-immune enemies take the hit at once. Other enemies are knocked into
 * the air, pushed down after a delay, and take the hit when that crowd-control behaviour ends.
 * Entering the pool stops pending knock-downs and unsubscribes from the sampler.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;

public class StrikingBacklashCollider : MonoBehaviour, IPoolableObject
{
    const string HIT_SFX = "StrikingBacklash_Hit_SFX";
    const string LAND_SFX = "StrikingBacklash_Land_SFX";
    const string CC_ID = "StrikingBacklashKnock";

    const float DUST_FX_DURATION = 1f;
    const float HIT_FX_DURATION = 2f;

    public CollisionSampler m_Sampler;

    private StrikingBacklashData m_Data;
    private HitData m_HitData;

    public void Init(StrikingBacklashData aData, HitData aHitData)
    {
        m_Data = aData;
        m_HitData = aHitData;

        // The handler is added on every Init, and OnEnterPool removes it, so a reused collider
        // keeps a single subscription.
        m_Sampler.OnCollisionStart += OnEnterCollision;
    }

    private void OnEnterCollision(GameObject aOther)
    {
        if (aOther.layer == LayerConstants.ENEMY)
        {
            CharacterController lEnemy = aOther.GetComponent<CharacterController>();

            // Nothing happens at all when the hit's power colour is on the challenge immunity
            // list.
            if (lEnemy != null && lEnemy.IsTargetable() && !ChallengeManager.Instance.IsColorInImmunityList(m_HitData.PowerColor))
            {
                GameAudioManager.Instance.Play3DSoundWithParent(HIT_SFX, lEnemy.transform);

                PlayingFX fx = FXManager.Instance.PlayFX(m_Data.m_HitFX, lEnemy.VisualReference.HitFXParent.position
                                                                       , Vector3.zero, HIT_FX_DURATION, "Power");
                fx.GetComponentInChildren<FXStartColor>().SetColor(m_Data.m_HitColors);

                // The upward knock applies to crowd-control-immune enemies too.
                lEnemy.KnockBack(Vector3.up, m_Data.m_KnockUpForce);

                if (lEnemy.IsImmuneToCrowdControl)
                    lEnemy.ReceiveHit(m_HitData);
                else
                {
                    lEnemy.GetCrowdControlled(new CrowdControlledInfo(CC_ID, typeof(KnockedInAirNotTargetableBehavior),
                                              ECrowdControlPriority.KNOCKED_IN_AIR, m_Data.GenericData.PowerColor));
                    // These handlers are removed in OnBehaviourDone or OnDeath.
                    lEnemy.CrowdControlledBehaviorDone += OnBehaviourDone;
                    lEnemy.DeathReached += OnDeath;
                    // Started by name so that StopAllCoroutines in OnEnterPool cancels any
                    // knock-down still waiting.
                    StartCoroutine("WaitAndKnockDown", lEnemy);
                }
            }
        }
    }

    IEnumerator WaitAndKnockDown(CharacterController aEnemy)
    {
        yield return (new WaitForSeconds(m_Data.m_KnockDownDelay));

        // The same force as the knock-up, pointed downward.
        aEnemy.KnockBack(Vector3.down, m_Data.m_KnockUpForce);
    }

    private void OnDeath(CharacterController aEnemy)
    {
        aEnemy.DeathReached -= OnDeath;
        aEnemy.CrowdControlledBehaviorDone -= OnBehaviourDone;
    }

    private void OnBehaviourDone(CharacterController aEnemy, string aID)
    {
        // Unsubscribes whenever any behaviour ends, even one with a different ID. The death
        // handler stays attached.
        aEnemy.CrowdControlledBehaviorDone -= OnBehaviourDone;

        // Only the knock-in-air behaviour with this collider's ID counts, so the delayed damage
        // lands on touchdown.
        if (aID == CC_ID && aEnemy != null && aEnemy.IsTargetable())
        {
            GameAudioManager.Instance.Play3DSoundWithParent(LAND_SFX, aEnemy.transform);

            aEnemy.ReceiveHit(m_HitData);

            FXManager.Instance.PlayFX(m_Data.m_SmokeFX, aEnemy.transform.position, Vector3.zero, DUST_FX_DURATION, "Power");
        }
    }

    public void OnEnterPool()
    {
        StopAllCoroutines();

        m_Sampler.OnCollisionStart -= OnEnterCollision;
    }

    public void OnExitPool()
    {

    }
}
