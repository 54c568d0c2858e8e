/*
 * Slows enemies inside a bubble around the caster and deflects projectiles that reach it. Init
 * kills projectiles already overlapping the bubble when it appears, and later ones are bounced
 * away from its centre. Each enemy entering the trigger gets a global speed effect, which ends
 * when the enemy leaves or dies. When the power is canceled or its duration runs out, OnPowerEnd
 * stops listening for projectiles; RemoveAllEffect ends every slow still tracked.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class BubbleGumMisfire : MonoBehaviour 
{
    public CollisionSampler m_CollisionSampler;

    private BubbleGumMisfireData m_PowerData;

    private List<CharacterController> m_SlowedEnemies;

    public void Init(BubbleGumMisfireData aData)
    {
        m_PowerData = aData;

        this.GetComponentInChildren<MeshRenderer>().material.SetFloat("_Dissolve", 0f);

        m_SlowedEnemies = new List<CharacterController>();

        m_CollisionSampler.OnCollisionStart += OnReceiveProjectile;

        m_CollisionSampler.SampleCollisions(
            OnInitialSample,
            LayerMaskConstants.PROJECTILE
        );

        // Both power end events go to OnPowerEnd, which ignores any other power ID.
        BelmeZa.MonoSingleton<PowerActivationManager>.Instance.PowerCanceled += new System.Action<EPower>(this.OnPowerEnd);
        BelmeZa.MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone += new System.Action<EPower>(this.OnPowerEnd);
    }

    private void OnPowerEnd(EPower aPower)
    {
        if (aPower == m_PowerData.GenericData.PowerID)
        {
            // Removing a newly created delegate works because delegates with the same target and
            // method compare equal.
            BelmeZa.MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= new System.Action<EPower>(this.OnPowerEnd);
            BelmeZa.MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= new System.Action<EPower>(this.OnPowerEnd);

            m_CollisionSampler.OnCollisionStart -= OnReceiveProjectile;
        }
    }
    
    private void OnInitialSample(List<GameObject> aProjectiles)
    {
        for (int i = aProjectiles.Count, j = 0; j < i; j++)
        {
            Projectile crappyRock = aProjectiles[j].GetComponent<Projectile>();

            if (crappyRock != null)
            {
                crappyRock.Kill();
            }
        }
    }

    private void OnReceiveProjectile(GameObject aProjectile)
    {
        Projectile crappyRock = aProjectile.GetComponent<Projectile>();

        if (crappyRock != null)
        {
            // The bounce points from the bubble's centre out to the projectile, so a rock arriving
            // from the left is pushed back to the left.
            Vector3 bounceDirection = (crappyRock.transform.position - this.transform.position).normalized;

            crappyRock.Bounce(bounceDirection);

			BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("BubbleGumMisfireBounce",crappyRock.transform, 1, 0);
        }
    }

    private void OnTriggerEnter(Collider aCol)
    {
        // Only layers whose bit is set in the enemy layer mask are slowed.
        if ((1 << aCol.gameObject.layer & (int)LayerMaskConstants.ENEMY) != 0)
        {
            CharacterController aCharacter = aCol.GetComponent<CharacterController>();

            if (aCharacter != null)
            {
                ChangeGlobalSpeedEffect statusEffect = aCharacter.AddStatusEffect<ChangeGlobalSpeedEffect>
                (
                    m_PowerData.GenericData.PowerColor,
                    false
                );

                // The effect is set up only when AddStatusEffect returns one. The enemy is then
                // tracked and watched for death, so the slow can be ended without an exit event.
                if (statusEffect != null)
                {
                    ChangeGlobalSpeedEffectData statusData = new ChangeGlobalSpeedEffectData();

                    statusData.m_SpeedMultiplier = PowerUtil.GetEffect(m_PowerData.m_SlowMoveRatio, m_PowerData.GenericData.PowerColor);
                    statusData.m_PoolName = "Power";
                    statusData.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
                    statusData.m_PowerColor = m_PowerData.GenericData.PowerColor;
                    statusData.m_PowerElement = m_PowerData.GenericData.m_PowerElement;
                    statusEffect.Init(statusData);

                    // Death is the second path to RemoveEffect, besides leaving the trigger.
                    aCharacter.DeathReached += OnDeathReached;

                    m_SlowedEnemies.Add(aCharacter);
                }
            }
        }
    }

    private void OnDeathReached(CharacterController aEnemy)
    {
        RemoveEffect(aEnemy);
    }

    private void OnTriggerExit(Collider aCol)
    {
        if ((1 << aCol.gameObject.layer & (int)LayerMaskConstants.ENEMY) != 0)
        {
            CharacterController aCharacter = aCol.GetComponent<CharacterController>();

            RemoveEffect(aCharacter);
        }
    }

    /// <summary>
    /// Null input does nothing. Otherwise the death subscription, the list entry and whatever
    /// ChangeGlobalSpeedEffect the enemy carries are all removed.
    /// </summary>
    private void RemoveEffect(CharacterController aEnemy)
    {
        if (aEnemy != null)
        {
            aEnemy.DeathReached -= OnDeathReached;

            m_SlowedEnemies.Remove(aEnemy);

            ChangeGlobalSpeedEffect statusEffect = aEnemy.GetComponent<ChangeGlobalSpeedEffect>();

            if (statusEffect != null)
            {
                statusEffect.EndEffect();
            }
        }
    }

    public void RemoveAllEffect()
    {
        // The loop runs from the end because RemoveEffect removes each enemy from this same list.
        // Going forward would skip the element that shifts into the freed index.
        for (int i = m_SlowedEnemies.Count - 1; i >= 0; i--)
        {
            RemoveEffect(m_SlowedEnemies[i]);
        }

        m_SlowedEnemies.Clear();

        m_CollisionSampler.OnCollisionStart -= OnReceiveProjectile;
    }
}
