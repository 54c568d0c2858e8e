/*
 * Runs the ToothBuster power: a big tooth appears near the arena center, turns into a blinking
 * loop effect, explodes, and throws small teeth outward that each explode when they land. Control
 * passes from Cast to UnleashPower, then the WaitAndExplode coroutine, then SpawnSmallTeeth, and
 * then per-tooth collision callbacks. m_NbOnTeeth counts the small teeth still in the air. When it
 * reaches zero, the power is forced done after half a second. Pool callbacks remove the color
 * modifiers and event handlers added here, so a reused pooled effect does not call back into this
 * power.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class ToothBusterPower : Power
{
    /// <summary>
    /// Sound keys passed to GameAudioManager.
    /// </summary>
    private const string APPEAR_SFX = "ToothBuster_Appear";
    private const string FLASH_SFX = "ToothBuster_Flash";
    private const string EXPLODE_BIG_SFX = "ToothBuster_ExplodeBig";
    private const string EXPLODE_SMALL_SFX = "ToothBuster_ExplodeSmall";

    /// <summary>
    /// Seconds the spawn-in effect plays before the loop effect replaces it.
    /// </summary>
    private const float SPAWN_IN_DURATION = 1.5f;
    private const float EXPLOSION_LIFETIME = 2f;

    /// <summary>
    /// Power-specific settings taken from SpecificData in Cast; every later method reads it.
    /// </summary>
    private ToothBusterData m_PowerData;

    private ColorModifier m_BigToothColorMod;
    private ColorModifier m_SmallToothColorMod;

    private PlayingFX m_BigTooth;
    private PlayingFX m_BigToothLoop;

    private HitData m_BigHitData;
    private HitData m_SmallHitData;

    private CombatCamera m_Cam;

    /// <summary>
    /// Small teeth that have not yet hit the ground; it starts at m_NbOfSmallTeeth and drops by one
    /// per landing.
    /// </summary>
    private int m_NbOnTeeth;

    public override void Cast()
    {
        // The `as` cast gives null if SpecificData is not a ToothBusterData, and UnleashPower
        // would then fail on its first read.
        m_PowerData = mPowerData.SpecificData as ToothBusterData;

        mCaster.CastPower(mPowerData.PowerID, new Action(UnleashPower));
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // With m_NbOfSmallTeeth at 3, three ground landings bring this to zero and end the power.
        m_NbOnTeeth = m_PowerData.m_NbOfSmallTeeth;

        m_Cam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;

        List<EElement> powerElements = mPowerData.m_PowerElement;
        EPowerColor powerColor = mPowerData.PowerColor;

        // Both hit payloads are built once here and shared by every enemy struck by the matching
        // explosion size.
        m_BigHitData = new HitData(m_PowerData.m_BigFlatDamage, mCaster, powerElements)
        {
            AttackPowerPercent = m_PowerData.m_BigAttackPower,
            PowerColor = powerColor
        };

        m_SmallHitData = new HitData(m_PowerData.m_SmallFlatDamage, mCaster, powerElements)
        {
            AttackPowerPercent = m_PowerData.m_SmallAttackPower,
            PowerColor = powerColor
        };

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(APPEAR_SFX);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(FLASH_SFX);

        // The casting effect is parented to the caster so it follows them, and it is given the
        // fade time on top of the power duration.
        var castingFx = PlayPowerFX(m_PowerData.m_CastingFX, mCaster.Position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration());
        castingFx.transform.SetParent(mCaster.transform);
        castingFx.SetFxColor(m_PowerData.m_FXColors);

        // Lifetimes of -1 leave the big tooth alive until WaitAndExplode pools it.
        m_BigTooth = PlayPowerFX(m_PowerData.m_BigTooth, GetRandomPositionAroundCenter(), Vector3.zero, -1f, -1f, m_PowerData.m_WantDissolveSpawnIn);

        // Keeps the boss from physically pushing or blocking the tooth.
        IgnoreCollisionWithBoss(m_BigTooth.Collider);

        StartCoroutine("WaitAndExplode");
    }

    private void IgnoreCollisionWithBoss(Collider aCollider)
    {
        // With no boss present, no collision is ignored.
        CharacterController boss = CombatEnemyUtil.GetBoss();
        if (boss != null)
            Physics.IgnoreCollision(aCollider, boss.Collider);
    }

    private IEnumerator WaitAndExplode()
    {
        yield return new WaitForSeconds(SPAWN_IN_DURATION);

        // The loop effect is placed at the big tooth's position before that tooth is pooled just
        // below, so the position is still valid when read.
        m_BigToothLoop = PlayPowerFX(m_PowerData.m_BigToothLoop, m_BigTooth.transform.position, Vector3.zero);

        IgnoreCollisionWithBoss(m_BigToothLoop.Collider);

        // The handler destroys the ColorModifier added next once the loop effect returns to the
        // pool.
        m_BigToothLoop.OnAddedToPool += OnBigToothPooled;

        m_BigToothColorMod = m_BigToothLoop.GetComponent<FXReference>().ChildFx.AddComponent<ColorModifier>();
        m_BigToothColorMod.Init(Color.red, false, m_PowerData.m_BlinkSpeed);

        m_BigTooth.AddToPool();

        // The blinking lasts m_DelayBeforeExplosion seconds before the big blast.
        yield return new WaitForSeconds(m_PowerData.m_DelayBeforeExplosion);

        // The explosion point is read from the loop effect before it goes back to the pool at the
        // end.
        Vector3 spawnPos = m_BigToothLoop.transform.position;
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(EXPLODE_BIG_SFX, spawnPos);

        HitEnemies(spawnPos, true);
        if (m_Cam != null)
        {
            m_Cam.AddCameraShake(m_PowerData.m_CamShake);
        }
        PlayPowerFX(m_PowerData.m_BigExplosionFX, spawnPos, Vector3.zero, EXPLOSION_LIFETIME).SetFxColor(m_PowerData.m_FXColors);

        // Small teeth start at the big blast point and are thrown outward from there.
        SpawnSmallTeeth(spawnPos);

        m_BigToothLoop.AddToPool();
    }

    private void SpawnSmallTeeth(Vector3 aSpawnPos)
    {
        Vector3[] spawnPos = new Vector3[m_NbOnTeeth];
        // Picks m_NbOnTeeth target points between the minimum and maximum distance around the
        // blast; each only sets a throw direction.
        spawnPos = CombatEnemyUtil.GetPositionInCircleSlices(aSpawnPos, m_NbOnTeeth, m_PowerData.m_MinSmallTeethDistance, m_PowerData.m_MaxSmallTeehtDistance, 10f);

        for (int i = 0; i < spawnPos.Length; i++)
        {
            // Every tooth spawns at the center; the impulse below scatters it.
            var toothFx = PlayPowerFX(m_PowerData.m_SmallTooth, aSpawnPos, Vector3.zero);

            m_SmallToothColorMod = toothFx.GetComponent<FXReference>().ChildFx.AddComponent<ColorModifier>();
            // Small teeth blink at twice the big tooth's speed.
            m_SmallToothColorMod.Init(Color.red, false, m_PowerData.m_BlinkSpeed * 2);

            toothFx.OnAddedToPool += OnSmallToothPooled;

            // The direction is normalized, so each tooth gets the same impulse strength,
            // m_SmallTeethForce, whatever the distance to its target point.
            toothFx.GetComponent<Rigidbody>().AddForce((spawnPos[i] - aSpawnPos).normalized * m_PowerData.m_SmallTeethForce, ForceMode.Impulse);
            toothFx.GetComponent<CollisionSampler>().OnCollisionStartDetailed += OnCollisionStart;
        }
    }

    private void OnCollisionStart(GameObject aOther, GameObject aObject)
    {
        // Only ground contacts count; a hit on anything else leaves the tooth bouncing and still
        // counted.
        if (aOther.layer == LayerConstants.GROUND)
        {
            m_NbOnTeeth--;

            MonoSingleton<GameAudioManager>.Instance.Play3DSound(EXPLODE_SMALL_SFX, aObject.transform.position);

            HitEnemies(aObject.transform.position, false);
            // Unsubscribing here and again in OnSmallToothPooled does no harm, because removing a
            // handler that is absent is a no-op in C#.
            aObject.GetComponent<CollisionSampler>().OnCollisionStartDetailed -= OnCollisionStart;

            Vector3 pos = aObject.transform.position;
            // Puts the small explosion effect at a fixed height just above the ground, whatever
            // height the tooth hit at.
            pos.y = 0.2f;
            PlayPowerFX(m_PowerData.m_SmallEpxlosionFX, pos, Vector3.zero, EXPLOSION_LIFETIME);

            PlayingFX fx = aObject.GetComponent<PlayingFX>();

            if (fx != null)
            {
                fx.AddToPool();
                fx = null;
            }

            // The last landing triggers the delayed end; `<=` still fires if the count goes below
            // zero.
            if (m_NbOnTeeth <= 0)
                StartCoroutine("WaitAndKillPower");
        }
    }

    private IEnumerator WaitAndKillPower()
    {
        yield return new WaitForSeconds(0.5f);
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    private void OnSmallToothPooled(PlayingFX aFX)
    {
        aFX.OnAddedToPool -= OnSmallToothPooled;
        Rigidbody rigidBody = aFX.GetComponent<Rigidbody>();
        // Clears leftover motion so a reused tooth does not start with the last throw's speed.
        rigidBody.velocity = Vector3.zero;
        rigidBody.angularVelocity = Vector3.zero;

        aFX.gameObject.GetComponent<CollisionSampler>().OnCollisionStartDetailed -= OnCollisionStart;
        GameObject.Destroy(m_SmallToothColorMod);
    }

    private void OnBigToothPooled(PlayingFX aFX)
    {
        aFX.OnAddedToPool -= OnBigToothPooled;
        Destroy(m_BigToothColorMod);
    }

    private void HitEnemies(Vector3 aOrigin, bool aIsBig)
    {
        // The size flag picks both the radius and the HitData, so big and small blasts never mix
        // settings.
        List<CharacterController> enemiesHit = CombatEnemyUtil.GetEnemiesInRange(aOrigin, aIsBig ? m_PowerData.m_BigExplosionRange : m_PowerData.m_SmallExplosionRange);

        for (int i = 0; i < enemiesHit.Count; i++)
        {
            CharacterController enemy = enemiesHit[i];
            enemy.ReceiveHit(aIsBig ? m_BigHitData : m_SmallHitData);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // A cancel during WaitAndExplode or WaitAndKillPower stops those steps right there.
        StopAllCoroutines();

        if (m_Cam != null)
            m_Cam.StopCamShake();
    }

}
