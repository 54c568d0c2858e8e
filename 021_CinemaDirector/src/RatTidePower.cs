/*
 * Runs a rat swarm power: once the caster confirms the cast, it plays the activation sound and
 * effect, builds the hit and poison data, and sends a fan of rats out from behind the caster
 * toward the closest enemy. Each rat reports its trigger contacts back through OnRatBeginTouch,
 * and the power damages and poisons each collider at most once per cast. The power ends through
 * ForcePowerDone when the rats have been removed and no enemy it poisoned is still poisoned. The
 * timed removal and the last PoisonDone callback can each be the one that ends it. ClearAll shares
 * the sound list with the coroutines and is what tears them down.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class RatTidePower : Power
{
    // ------------------------------------------------------------------------
    // CONSTANTS
    // ------------------------------------------------------------------------

    private const string POWER_ACTIVATE_SFX = "Power_RatTide";
    private const string POWER_SQUEAK_SFX = "Power_RatTide_Squeak";
    private const string POWER_HIT_SFX = "Power_RatTide_Hit";


    // ------------------------------------------------------------------------
    // MEMBERS
    // ------------------------------------------------------------------------

    private RatTideData m_TypedPowerData;
    private List<AudioObject> m_PlayingSounds;
    private float m_LastTimeSqueakSFXPlayed;
    private Vector3 m_RatSpawnPosition;
    private HashSet<Collider> m_TouchedColliders;
    private HashSet<CharacterController> m_PoisonedEnemies;
    private HitData m_HitData;
    private PoisonStatusData m_PoisonStatusData;
    private bool m_AreRatsPresent;


    // ------------------------------------------------------------------------
    // METHODS - Overrides
    // ------------------------------------------------------------------------

    public override void Cast()
    {
        // Convert generic effect data to typed effect data
        m_TypedPowerData = mPowerData.SpecificData as RatTideData;

        // Call the caster
        mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        
        // The capacity covers the activation sound plus at most one squeak per rat, since each
        // EnableRatAfterDelay adds no more than one entry.
        m_PlayingSounds = new List<AudioObject>(m_TypedPowerData.m_RatAmount + 1);

        AudioObject activateSound = GameAudioManager.Instance.Play2DSound(POWER_ACTIVATE_SFX, 1.0f, 0.0f);
        m_PlayingSounds.Add(activateSound);

        PlayPowerFX(m_TypedPowerData.m_ActivateFX, mCaster.transform.position, Vector3.zero, 2.0f + m_TypedPowerData.m_WaitingTimeFadeParticules, 2.0f);
        
        // These sets are recreated on each unleash, so contacts and poisoned enemies from an
        // earlier cast do not carry over.
        m_TouchedColliders = new HashSet<Collider>();
        m_PoisonedEnemies = new HashSet<CharacterController>();
        InitDamageData();
        SpawnRats();        
    }

    protected override void ManagePowerDone(bool aIsPowerCanceled)
    {
        ClearAll(aIsPowerCanceled);
    }

    // ------------------------------------------------------------------------
    // METHODS
    // ------------------------------------------------------------------------

    private void InitDamageData()
    {
        m_HitData = new HitData(m_TypedPowerData.m_RatBaseDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_RatAP,
            PowerColor = mPowerData.PowerColor,
        };

        // The poison data is built once per cast and shared by every enemy the rats touch.
        m_PoisonStatusData = new PoisonStatusData
        {
            m_HitData = new HitData(m_TypedPowerData.m_PoisonBaseDamage, mCaster, mPowerData.m_PowerElement)
            {
                AttackPowerPercent = m_TypedPowerData.m_PoisonAP,
                PowerColor = mPowerData.PowerColor,
            },
            HitFrequency = m_TypedPowerData.m_PoisonFrequency,
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
            m_Duration = GetDuration() - m_TypedPowerData.m_RatDuration - m_TypedPowerData.m_RandomWaitMaxDelay,
            m_StatusClass = typeof(PoisonEffect),
            m_Caster = mCaster,
        };
    }

    private void SpawnRats()
    {
        m_AreRatsPresent = true;

        Vector3 directionToClosestEnemy = CombatEnemyUtil.GetClosestTargetDirection(mCaster);
        // Flattening the direction keeps the spawn offset and the fan rotation in the horizontal
        // plane.
        directionToClosestEnemy.y = 0.0f;

        PlayingFX playingFX;
        RatTideRat ratTideRat;
        // The cone is split by the rat count, starting at half the cone. For example, a cone of 90
        // with 5 rats gives steps of -18 and yaws of 45, 27, 9, -9 and -27.
        float angleDiff = -m_TypedPowerData.m_ConeAngle / m_TypedPowerData.m_RatAmount;
        float currentAngle = m_TypedPowerData.m_ConeAngle / 2.0f;
        float delayMax = m_TypedPowerData.m_IntraZigzagIntervalDelayMax;
        float delayMin = m_TypedPowerData.m_IntraZigzagIntervalDelayMin;

        // Rats start behind the caster, on the side away from the closest enemy, and run through
        // the caster's position toward it.
        m_RatSpawnPosition = mCaster.transform.position - directionToClosestEnemy * m_TypedPowerData.m_SpawnBehindPlayerUnits;

        // The loop counts down only to run RatAmount times. The index itself is not used.
        for (int i = m_TypedPowerData.m_RatAmount - 1; i >= 0; --i)
        {
            // Instantiate the rat FX
            playingFX = PlayPowerFX(m_TypedPowerData.m_RatFX, m_RatSpawnPosition, directionToClosestEnemy, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());

            // The yaw is applied on top of the facing that PlayPowerFX gave the rat from the enemy
            // direction.
            playingFX.transform.rotation *= Quaternion.Euler(new Vector3(0.0f, currentAngle, 0.0f));
            currentAngle += angleDiff;

            // Append the zigzag behavior to the rat
            ratTideRat = playingFX.GetComponent<RatTideRat>();
            // Each rat gets its own zigzag switch interval, drawn between the configured min and
            // max, so the rats do not turn in step.
            ratTideRat.Init(this, m_TypedPowerData.m_Speed, Random.Range(delayMin, delayMax), m_TypedPowerData.m_ZigzagAngleFromStraightLine, m_TypedPowerData.m_RandomInitialAngleDirection);

            // Hide the rat...
            playingFX.gameObject.SetActive(false);
            // Waiting a random delay left of m_RandomWaitMaxDelay (introduces the "WaitingInterval" aspect)...
            StartCoroutine(EnableRatAfterDelay(Random.Range(0.0f, m_TypedPowerData.m_RandomWaitMaxDelay), playingFX.gameObject));
        }

        // Removal waits the rat duration plus the largest possible wait. A rat shown after delay d
        // therefore stays visible for at least the full rat duration.
        StartCoroutine(RemoveAllRats(m_TypedPowerData.m_RatDuration + m_TypedPowerData.m_RandomWaitMaxDelay));
    }

    private System.Collections.IEnumerator EnableRatAfterDelay(float aDelay, GameObject aGO)
    {
        yield return new WaitForSeconds(aDelay);

        aGO.SetActive(true);
        // This throttles squeaks to one per m_MinTimeBetweenSqueakSFX, whichever rat appears, so a
        // burst of rats plays only a few sounds.
        if (Time.time >= m_LastTimeSqueakSFXPlayed + m_TypedPowerData.m_MinTimeBetweenSqueakSFX)
        {
            AudioObject audioObj = GameAudioManager.Instance.Play3DSoundWithParent(POWER_SQUEAK_SFX, aGO.transform);
            audioObj.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject)
            {
                audioObj = null;
            });
            // Each played squeak is tracked so ClearAll can stop it or fade it out later.
            m_PlayingSounds.Add(audioObj);
            m_LastTimeSqueakSFXPlayed = Time.time;
        }
    }

    private System.Collections.IEnumerator RemoveAllRats(float aDelay)
    {
        yield return new WaitForSeconds(aDelay);

        // StopAllCoroutines inside ClearAll also covers this coroutine. The lines below still run
        // in this step because no further yield follows.
        ClearAll(false);
        // The flag is cleared only now, so a PoisonDone that arrives earlier cannot finish the
        // power while rats are still running.
        m_AreRatsPresent = false;

        // Wait for any poisoned enemies to be done before telling the power is finished
        if (m_PoisonedEnemies.Count == 0)
        {
            // With nothing poisoned, the power ends here. Otherwise the last PoisonDone ends it.
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
    }

    public void OnRatBeginTouch(Collider aOther)
    {
        // HashSet.Add returns false for a collider already seen, so each collider is handled once
        // per cast, even when several rats hit it.
        if (!m_TouchedColliders.Add(aOther))
        {
            // This collider already received the damage
            return;
        }

        // Any hit on an enemy?
        CharacterController enemyController = aOther.GetComponent<EnemyController>();
        // The lookup is for EnemyController, so only enemies that are still alive are damaged or
        // poisoned.
        if(enemyController != null && !enemyController.IsDead())
        {
            // Is immune to this power? Ignore it
            if(enemyController.IsImmuneToColor(mPowerData.PowerColor))
            {
                // The collider was already recorded above, so an immune enemy shows the icon once
                // and is not retried by later rats.
                enemyController.AddIcon(EFX.IMMUNE_ICON, 1.5f, "CombatGeneric");
                return;
            }
    
            // Deal damage
            enemyController.ReceiveHit(m_HitData);

            // Play FX / sound
            FXStartColor impactFXStartColor = PlayPowerFX(m_TypedPowerData.m_ImpactFX, aOther.transform.position, Vector3.zero, 1 + m_TypedPowerData.m_WaitingTimeFadeParticules, 1.0f).GetComponent<FXStartColor>();
            impactFXStartColor.SetColor(m_TypedPowerData.m_ImpactFXColor);
            GameAudioManager.Instance.Play3DSoundWithParent(POWER_HIT_SFX, aOther.transform);

            // The hit above may have killed the enemy, so poison is only applied if it survived.
            if(!enemyController.IsDead())
            {
                // The enemy is tracked before the poison starts. PoisonDone removes it, and the
                // power cannot end while it is present.
                m_PoisonedEnemies.Add(enemyController);

                // Poison ?
                PoisonEffect poisonEffect = enemyController.AddStatusEffect<PoisonEffect>(mPowerData.PowerColor, false);
                // The done callback is registered before Init, so PoisonDone is already in place
                // when the poison starts.
                poisonEffect.RegisterEffectDone(PoisonDone);
                poisonEffect.Init(m_PoisonStatusData);
            }
        }
    }

    /// <summary>
    /// Called when a poison from this power ends. It unregisters itself, then ends the power if
    /// this was the last poisoned enemy and the rats are already gone.
    /// </summary>
    private void PoisonDone(CharacterController aController, StatusEffect aEffect)
    {
        aEffect.UnregisterEffectDone(PoisonDone);
        m_PoisonedEnemies.Remove(aController);

        if(m_PoisonedEnemies.Count == 0 && !m_AreRatsPresent)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
    }

    /// <summary>
    /// Called from ManagePowerDone and from RemoveAllRats. After the first call the sound list is
    /// null, so later calls only stop coroutines.
    /// </summary>
    private void ClearAll(bool aIsPowerCanceled)
    {
        StopAllCoroutines();

        if (m_PlayingSounds != null)
        {
            if (aIsPowerCanceled)
            {
                // On cancel, any PoisonEffect on an alive enemy is ended, found by component type,
                // and tracked sounds stop at once.
                List<CharacterController> aliveEnemyList = CombatEnemyUtil.GetAliveEnemyList();

                for(int i = 0; i < aliveEnemyList.Count; ++i)
                {
                    CharacterController enemy = aliveEnemyList[i];
                    PoisonEffect poison = enemy.GetComponent<PoisonEffect>();
                    if(poison != null)
                    {
                        poison.EndEffect();
                    }
                }
                for (int i = m_PlayingSounds.Count - 1; i >= 0; --i)
                {
                    if (m_PlayingSounds[i] != null && m_PlayingSounds[i].IsPlaying())
                    {
                        m_PlayingSounds[i].Stop();
                    }
                }
            }
            else
            {
                for (int i = m_PlayingSounds.Count - 1; i >= 0; --i)
                {
                    if (m_PlayingSounds[i] != null && m_PlayingSounds[i].IsPlaying())
                    {
                        // On a normal end, sounds are detached from the rat transform they follow
                        // and faded to silence instead of being cut.
                        m_PlayingSounds[i].transform.parent = null;
                        GameAudioManager.Instance.FadeSound(m_PlayingSounds[i], 0.0f);
                    }
                }
            }
            m_PlayingSounds.Clear();
            m_PlayingSounds = null;
        }
    }
}
