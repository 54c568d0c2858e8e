using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

/// <summary>
/// Pepper Projectile
/// </summary>
public class ChiliConCarnage : MonoBehaviour
{
    #region Member variables
    /// <summary>
    /// Container that stores all the data. Init by calling Init()
    /// </summary>
    private ChiliConCarnageData m_PowerData;

    public Rigidbody m_Rigidbody;

    /// <summary>
    /// Object in containing all the affected character by the power + the playingFX associated to them. Init by calling Init().
    /// </summary>
    private Dictionary<CharacterController, PlayingFX> m_BurnedEnemies;

    /// <summary>
    /// Object containing all the pepper currently alive + their playingFX. Init by calling Init().
    /// </summary>
    private List<PlayingFX> m_Chilis;

    private HitData m_PepperHitData;
    private PlayingFX m_AuraFX;
    private float m_StartDelay;

    private System.Action<CharacterController> m_OnDeathReached;

    #region Magic Numbers
    /// <summary>
    /// Local offset for the FX that are spawned on the ground (aura)
    /// </summary>
    private const float PEPPER_AURA_OFFSET = -0.5f;
    /// <summary>
    /// Lifetime of the sauce explosion FX
    /// </summary>
    private const float EXPLOSION_DELAY = 1.5f;
    /// <summary>
    /// The pepper will be falling for a certain amount of time before even reaching the ground.
    /// </summary>
    private const float FALLING_DELAY = 1.0f;
    #endregion
    #endregion

    #region Init
    public void Init(ChiliConCarnageData aData, HitData aPepperHitData, List<PlayingFX> aChilis, Dictionary<CharacterController, PlayingFX> aBurnedEnemies, float aDelay, System.Action<CharacterController> aOnDeathReached)
    {
        this.m_PowerData = aData;
        this.m_BurnedEnemies = aBurnedEnemies;
        this.m_Chilis = aChilis;
        this.m_PepperHitData = aPepperHitData;
        this.m_StartDelay = aDelay;
        this.m_OnDeathReached = aOnDeathReached;
        SetRigidBody(false);
        gameObject.GetComponent<Collider>().enabled = true;
    }

    /// <summary>
    /// Set rigidbody isKinematic and gravity
    /// </summary>
    /// <param name="aIsKinematic"></param>
    private void SetRigidBody(bool aIsKinematic)
    {
        m_Rigidbody.isKinematic = aIsKinematic;
        m_Rigidbody.useGravity = !aIsKinematic;

    }
    #endregion

    #region Add Collision Management to enemies
    /// <summary>
    /// Called by unity when a pepper collide with another object, see if it's valid
    /// </summary>
    /// <param name="aCol">The collider that the pepper collided with</param>
    private void OnTriggerEnter(Collider aCol)
    {
        if (aCol.gameObject.layer == LayerConstants.GROUND)
        {
            // The ground aura lasts for what remains of the power after the start delay and the
            // fall, plus the fade wait.
            m_AuraFX = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_PepperAuraFX, gameObject.transform.position + (Vector3.up * PEPPER_AURA_OFFSET), Vector3.zero, m_PowerData.Duration - m_StartDelay - FALLING_DELAY + m_PowerData.m_WaitingTimeFadeParticules, "Power", m_PowerData.Duration - m_StartDelay - FALLING_DELAY);
            // Kinematic with gravity off, the pepper stays where it landed.
            SetRigidBody(true);
        }
        else if (aCol.gameObject.layer == LayerConstants.KNIGHT || aCol.gameObject.layer == LayerConstants.ENEMY)
        {
            // Knights also set off the pepper, but only objects carrying a CharacterController do.
            CharacterController pCharacterController = aCol.gameObject.GetComponent<CharacterController>();
            if(pCharacterController != null)
            {
                Vector3 effectPos = gameObject.transform.position;
                effectPos.y = 0;
                PlayingFX pExplodeSauceFX = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_ExplodeSauceFX, effectPos, Vector3.zero, EXPLOSION_DELAY, "Power", -1.0f);
                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_PowerData.m_EatPepperSFX, pExplodeSauceFX.transform, 1.0f, 0.0f);
                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_PowerData.m_PepperExplosionSFX, pExplodeSauceFX.transform, 1.0f, 0.0f);

                ApplyPepperDamage();

                // Removed from the shared list before pooling, so CheckForcePowerDone sees the
                // updated count.
                m_Chilis.Remove(gameObject.GetComponent<PlayingFX>());
                gameObject.GetComponent<PlayingFX>().AddToPool();

                if(m_AuraFX != null)
                {
                    m_AuraFX.AddToPool();
                    m_AuraFX = null;
                }
            }
            // Runs for any knight or enemy contact, even one without a CharacterController.
            CheckForcePowerDone();
        }
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Force the power to end if all the chilis are spent and the effects are removed.
    /// </summary>
    private void CheckForcePowerDone()
    {
        // The power ends early only when no pepper is left and no enemy still carries a mark; both
        // collections are shared with the power.
        if (m_Chilis.Count == 0 && m_BurnedEnemies.Count == 0)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(m_PowerData.GenericData.PowerID);
        }
    }

    /// <summary>
    /// Apply Damage (given to memory at object pool creation) to the enemies close to the pepper.
    /// </summary>
    private void ApplyPepperDamage()
    {
        List<CharacterController> pEnemiesInRange = CombatEnemyUtil.GetEnemiesInRange(gameObject.transform.position, m_PowerData.m_explodeRadius, null, (int)LayerMaskConstants.ENEMY);

        for (int i = 0; i < pEnemiesInRange.Count; i++)
        {
            if (pEnemiesInRange[i].IsTargetable())
            {
                // we stock the action to merlok death notify 
                pEnemiesInRange[i].DeathReached -= m_OnDeathReached;
                pEnemiesInRange[i].DeathReached += m_OnDeathReached;
                pEnemiesInRange[i].ReceiveHit(m_PepperHitData);
                ApplyChiliEffect(pEnemiesInRange[i]);
            }
        }
    }

    /// <summary>
    /// Add a Chili FX to an enemy
    /// </summary>
    /// <param name="aEnemy">Enemy hit by pepper</param>
    private void ApplyChiliEffect(CharacterController aEnemy)
    {
        //Looping FX that follows enemies (good looking FX)
        if (!aEnemy.IsDead() && !m_BurnedEnemies.ContainsKey(aEnemy) && !aEnemy.IsImmuneToColor(m_PowerData.GenericData.PowerColor))
        {
            // The flag is parented to the enemy so it follows them until removed.
            PlayingFX flagFX = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_RedFlagFX, aEnemy.transform.position, Vector3.zero, 0f, "Power", -1.0f);
            flagFX.transform.SetParent(aEnemy.transform);
            m_BurnedEnemies.Add(aEnemy, flagFX);
        }
    }
    #endregion

    #region Power Callbacks

    /// <summary>
    /// Called by chilicon carnage power when the power is done; removes the aura if cancelled
    /// </summary>
    public void OnPowerDone(bool aIsCanceled)
    {
        // On normal completion the aura is left to expire on its own duration.
        if (aIsCanceled && m_AuraFX != null)
        {
            m_AuraFX.AddToPool();
            m_AuraFX = null;
        }
    }
    #endregion
}
