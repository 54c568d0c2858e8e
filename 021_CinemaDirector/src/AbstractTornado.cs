/*
 * InitTornado must run first: it resets all per-cast state, places the tornado and hooks the
 * CollisionSampler. After that, Update moves the tornado each frame until PowerDone or OnEnterPool
 * clears m_IsRunning. OnCharacterEnter sorts each new character into m_SpinningEnemies or
 * m_InTornadoNotSpinningEnemies and gives it one damage effect. Every way out (leaving, crowd
 * control ending, death, ReleaseEnemies) ends in Forget, which undoes that entry. Release times
 * outlive Forget so that the retornading delay can be checked when a character enters again.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

/// <summary>
/// A power's tornado: it moves along its direction, and every opposing character entering it (seen
/// by its CollisionSampler) is caught. A tornadable one spins in it (trapped-in-tornado crowd
/// control) until released; the others stay in it until they leave. While caught, a character
/// takes the damage zone's damage over time. A released character cannot be caught again for the
/// data's retornading delay. Subclasses react through the hooks.
/// </summary>
public abstract class AbstractTornado : UnityBehaviour, IPoolableObject
{
    /// <summary>
    /// Crowd control ID given when a character is trapped. It is matched when a crowd control ends
    /// and on release, so other crowd controls are left alone.
    /// </summary>
    private const string TORNADO_CC_ID = "TrappedInTornado";

    protected CharacterController m_Caster;
    protected GenericPowerData m_GenericData;
    /// <summary>
    /// A character is in at most one of these two sets, because OnCharacterEnter skips anyone
    /// already in either.
    /// </summary>
    protected HashSet<CharacterController> m_SpinningEnemies = new HashSet<CharacterController>();
    protected HashSet<CharacterController> m_InTornadoNotSpinningEnemies = new HashSet<CharacterController>();

    /// <summary>
    /// One damage effect per caught character, kept so that Forget can end exactly the effect this
    /// tornado added.
    /// </summary>
    private Dictionary<CharacterController, DamageOverTimeEffect> m_DamageZoneEffects = new Dictionary<CharacterController, DamageOverTimeEffect>();
    /// <summary>
    /// Time.time of each character's last release from spinning. Forget leaves these entries, and
    /// only InitTornado clears them.
    /// </summary>
    private Dictionary<CharacterController, float> m_ReleaseTimes = new Dictionary<CharacterController, float>();
    private CollisionSampler m_Sampler;
    private Vector3 m_Direction;
    /// <summary>
    /// False before InitTornado and after PowerDone or pooling. It stops movement and makes late
    /// collision events be ignored.
    /// </summary>
    private bool m_IsRunning;

    protected abstract AbstractTornadoData Data { get; }

    protected void InitTornado(Vector3 aDirection, CharacterController aCaster, PowerData aData)
    {
        InitTornado(aDirection, aCaster, aData.GenericData);
    }

    protected void InitTornado(Vector3 aDirection, CharacterController aCaster, GenericPowerData aGenericData)
    {
        m_Caster = aCaster;
        m_GenericData = aGenericData;
        // Flattened to the ground plane: (3, 5, 4) becomes (3, 0, 4), which normalises to (0.6, 0,
        // 0.8). A purely vertical direction flattens to zero and normalises to zero, so the
        // tornado then stays in place.
        m_Direction = new Vector3(aDirection.x, 0f, aDirection.z).normalized;
        m_SpinningEnemies.Clear();
        m_InTornadoNotSpinningEnemies.Clear();
        m_DamageZoneEffects.Clear();
        m_ReleaseTimes.Clear();
        if (Data != null)
        {
            // With that direction and an m_SpawnDistance of 5, the tornado starts 3 units along x
            // and 4 along z from the caster.
            transform.position = aCaster.transform.position + m_Direction * Data.m_SpawnDistance;
        }

        m_Sampler = GetComponentInChildren<CollisionSampler>();
        if (m_Sampler != null)
        {
            // A one-bit mask for a single layer. Casters that are knights or allies catch
            // characters on the ENEMY layer, and any other caster catches those on the KNIGHT
            // layer.
            m_Sampler.m_LayerMask = 1 << (aCaster.IsKnight() || aCaster.IsAlly() ? LayerConstants.ENEMY : LayerConstants.KNIGHT);
            // Removing first means a pooled tornado that is initialised again keeps one
            // subscription per event instead of stacking handlers. Removing an absent handler does
            // nothing.
            m_Sampler.OnCollisionStart -= OnCharacterEnter;
            m_Sampler.OnCollisionEnd -= OnCharacterLeave;
            m_Sampler.OnCollisionStart += OnCharacterEnter;
            m_Sampler.OnCollisionEnd += OnCharacterLeave;
        }
        m_IsRunning = true;
        PlayTornadoInitFXs();
    }

    protected virtual void PlayTornadoInitFXs()
    {
    }

    protected virtual void Update()
    {
        if (m_IsRunning)
        {
            TornadoUpdate();
        }
    }

    protected virtual void TornadoUpdate()
    {
        // Moves m_MoveSpeed units per second along the flattened direction, independent of frame
        // rate. Data is read here without a check, so a running tornado needs it set.
        transform.position += m_Direction * Data.m_MoveSpeed * Time.deltaTime;
    }

    private void OnCharacterEnter(GameObject aObject)
    {
        CharacterController lCharacter = aObject.GetComponent<CharacterController>();
        // Skips the caster, the dead and characters already caught, and ignores every event once
        // the tornado has stopped, so repeated enter events never stack effects.
        if (!m_IsRunning || lCharacter == null || lCharacter == m_Caster || lCharacter.IsDead()
            || m_SpinningEnemies.Contains(lCharacter) || m_InTornadoNotSpinningEnemies.Contains(lCharacter))
        {
            return;
        }

        OnHitEnemy_Pre(aObject);

        float lReleaseTime;
        // Example: a character released at time 10 with an m_DelayBeforeRetornading of 2 re-enters
        // at 11.5. Since 1.5 < 2 it cannot spin and is held as non-spinning; at 12.5 it could
        // spin. With no Data the delay is not applied.
        bool lCanSpin = IsEnemyTornadable(lCharacter)
            && !(m_ReleaseTimes.TryGetValue(lCharacter, out lReleaseTime) && Data != null && Time.time - lReleaseTime < Data.m_DelayBeforeRetornading);
        // Spinning also needs the character to accept this crowd control. When GetCrowdControlled
        // returns false, the character is held as non-spinning instead. The tornado's transform is
        // passed on to the trapped behaviour.
        bool lSpin = lCanSpin && lCharacter.GetCrowdControlled(new CrowdControlledInfo(TORNADO_CC_ID, typeof(TrappedInTornadoBehavior), ECrowdControlPriority.TRAPPED_IN_TORNADO, m_GenericData.PowerColor, transform, null));
        if (lSpin)
        {
            m_SpinningEnemies.Add(lCharacter);
            // Lets the crowd control's own end release the character through OnCrowdControlDone.
            lCharacter.CrowdControlledBehaviorDone += OnCrowdControlDone;
        }
        else
        {
            m_InTornadoNotSpinningEnemies.Add(lCharacter);
        }
        // Both kinds of caught character are watched for death, so a dying character is forgotten
        // and its damage effect ended.
        lCharacter.DeathReached += OnEnemyDeath;

        // A fresh DamageOverTimeData is built for each character. If a subclass returns null, or
        // AddStatusEffect returns null, the character stays caught without taking damage.
        DamageOverTimeData lDamageZone = ApplyDamageZone();
        if (lDamageZone != null)
        {
            DamageOverTimeEffect lEffect = lCharacter.AddStatusEffect<DamageOverTimeEffect>(m_GenericData.PowerColor);
            if (lEffect != null)
            {
                lEffect.Init(lDamageZone);
                m_DamageZoneEffects[lCharacter] = lEffect;
            }
        }

        OnHitEnemy_Post(lCharacter, lSpin);
    }

    private void OnCharacterLeave(GameObject aObject)
    {
        CharacterController lCharacter = aObject.GetComponent<CharacterController>();
        // Only non-spinning characters leave when their collision ends. Spinning ones leave
        // through their crowd control ending or through ReleaseEnemies.
        if (lCharacter != null && m_InTornadoNotSpinningEnemies.Contains(lCharacter))
        {
            NotSpinningEnemyLeaveTornado(lCharacter);
        }
    }

    private void OnCrowdControlDone(CharacterController aCharacter, string aCrowdControlID)
    {
        // The event fires for every crowd control the character ends, so the tornado's ID is
        // checked.
        if (aCrowdControlID == TORNADO_CC_ID && m_SpinningEnemies.Contains(aCharacter))
        {
            EnemyIsReleasedFromTornado(aCharacter);
        }
    }

    /// <summary>
    /// Whether the character can spin: not a boss, not immune to crowd control nor to the power's
    /// colour.
    /// </summary>
    protected bool IsEnemyTornadable(CharacterController aCharacter)
    {
        EnemyController lEnemy = aCharacter as EnemyController;
        // Characters that are not an EnemyController skip the boss test and are judged on the two
        // immunities only.
        return (lEnemy == null || !lEnemy.IsBoss) && !aCharacter.IsImmuneToCrowdControl && !aCharacter.IsImmuneToColor(m_GenericData.PowerColor);
    }

    protected virtual HitData GenerateHitData()
    {
        HitData lHitData = new HitData(Data.m_HitFlatBaseDamage, m_Caster, m_GenericData.m_PowerElement);
        lHitData.AttackPowerPercent = Data.m_HitAttackPowerPercent;
        lHitData.PowerColor = m_GenericData.PowerColor;
        return lHitData;
    }

    /// <summary>
    /// The damage over time a caught character takes while in the tornado; null for none.
    /// </summary>
    protected virtual DamageOverTimeData ApplyDamageZone()
    {
        DamageOverTimeData lData = new DamageOverTimeData();
        lData.m_Caster = m_Caster;
        lData.m_StatusClass = typeof(DamageOverTimeEffect);
        lData.m_PowerColor = m_GenericData.PowerColor;
        lData.m_PowerElement = m_GenericData.m_PowerElement;
        lData.HitFrequency = Data.m_HitFrequency;
        lData.m_HitData = GenerateHitData();
        return lData;
    }

    protected virtual void OnHitEnemy_Pre(GameObject aEnemy)
    {
    }

    protected virtual void OnHitEnemy_Post(CharacterController aCharacter, bool aSpin)
    {
    }

    /// <summary>
    /// Undoes everything OnCharacterEnter set up except the release time. Every step accepts a
    /// character that is not there, so a second call changes nothing more.
    /// </summary>
    private void Forget(CharacterController aCharacter)
    {
        m_SpinningEnemies.Remove(aCharacter);
        m_InTornadoNotSpinningEnemies.Remove(aCharacter);
        aCharacter.CrowdControlledBehaviorDone -= OnCrowdControlDone;
        aCharacter.DeathReached -= OnEnemyDeath;
        DamageOverTimeEffect lEffect;
        if (m_DamageZoneEffects.TryGetValue(aCharacter, out lEffect))
        {
            m_DamageZoneEffects.Remove(aCharacter);
            if (lEffect != null)
            {
                lEffect.EndEffect();
            }
        }
    }

    protected virtual void NotSpinningEnemyLeaveTornado(CharacterController aCharacter)
    {
        Forget(aCharacter);
    }

    protected virtual void EnemyIsReleasedFromTornado(CharacterController aCharacter)
    {
        Forget(aCharacter);
        // Recorded after Forget so that the next OnCharacterEnter can apply the retornading delay.
        m_ReleaseTimes[aCharacter] = Time.time;
    }

    protected virtual void OnEnemyDeath(CharacterController aCharacter)
    {
        Forget(aCharacter);
    }

    /// <summary>
    /// Drops every spinning character (it falls back down) and lets the others out.
    /// </summary>
    protected virtual void ReleaseEnemies()
    {
        // Iterates over a copy because EnemyIsReleasedFromTornado removes from the set, and
        // changing a HashSet while enumerating it throws.
        foreach (CharacterController lCharacter in new List<CharacterController>(m_SpinningEnemies))
        {
            // Detached first so that only the release call below handles this character, whatever
            // ReleaseCrowdControl raises.
            lCharacter.CrowdControlledBehaviorDone -= OnCrowdControlDone;
            // The tornado's crowd control is released only if the character still has it.
            if (lCharacter.HasCrowdControl(TORNADO_CC_ID))
            {
                lCharacter.ReleaseCrowdControl(TORNADO_CC_ID);
            }
            EnemyIsReleasedFromTornado(lCharacter);
        }
        // Copied for the same reason, since NotSpinningEnemyLeaveTornado ends in Forget in the
        // base class.
        foreach (CharacterController lCharacter in new List<CharacterController>(m_InTornadoNotSpinningEnemies))
        {
            NotSpinningEnemyLeaveTornado(lCharacter);
        }
    }

    public virtual void PowerDone(bool aIsCanceled)
    {
        // Stopped before the release so that collision events arriving during it are ignored.
        // Unhooked so that the sampler no longer calls this tornado's handlers.
        m_IsRunning = false;
        if (m_Sampler != null)
        {
            m_Sampler.OnCollisionStart -= OnCharacterEnter;
            m_Sampler.OnCollisionEnd -= OnCharacterLeave;
        }
        ReleaseEnemies();
    }

    public virtual void OnEnterPool()
    {
        // Only stops the tornado. PowerDone releases caught characters, and the next InitTornado
        // resets the sets and subscriptions.
        m_IsRunning = false;
    }

    public virtual void OnExitPool()
    {
    }
}
