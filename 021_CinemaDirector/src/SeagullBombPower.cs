/*
 * Casting stores the power's typed data and asks the caster to cast, with UnleashPower as the
 * callback. UnleashPower builds the direct-hit, damage-over-time and blind payloads once, attaches
 * a looping aura to the caster and starts the PlaySeagulls loop. That loop drops a bomb at a
 * random point near enemies every m_AttackFrequence seconds. Each drop starts its own Explode
 * coroutine, which waits out the fall, then lays a damage-over-time zone and hits and blinds the
 * enemies in range. ManagePowerDone stops the drop loop and ends any blind or damage-over-time
 * effect found on living enemies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SeagullBombPower : Power
{
    private SeagullBombData m_TypedPowerData;
    private HitData m_HitData;
    private BlindEffectData m_EffectData;
    private EffectZone m_EffectZone;
    private DamageOverTimeData m_DotData;

    public SeagullBombPower()
    { }

    public override void Cast()
    {
        // UnleashPower and both coroutines read this field, so Cast has to run before them.
        m_TypedPowerData = mPowerData.SpecificData as SeagullBombData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Initiate Hit Data
        m_HitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = mPowerData.PowerColor;
        m_HitData.AttackPowerPercent = m_TypedPowerData.m_AP;

        // The zone's damage over time gets its own HitData, using m_Dot as base damage and m_APDot
        // as attack-power ratio, so its numbers stay apart from the bomb hit.
        HitData dotDamageData = new HitData(m_TypedPowerData.m_Dot, mCaster, mPowerData.m_PowerElement);
        dotDamageData.AttackPowerPercent = m_TypedPowerData.m_APDot;

        // Init Dot Data
        m_DotData = new DamageOverTimeData();
        m_DotData.HitFrequency = m_TypedPowerData.m_DotAttackFrequence;
        // Blind and damage over time both last m_BlindAndDotDuration.
        m_DotData.m_Duration = m_TypedPowerData.m_BlindAndDotDuration;
        m_DotData.m_PowerColor = mPowerData.PowerColor;
        m_DotData.m_HitData = dotDamageData;
        m_DotData.m_PowerElement = mPowerData.m_PowerElement;
        m_DotData.m_Caster = mCaster;
        m_DotData.m_StatusClass = typeof(DamageOverTimeEffect);

        // Init Blind Data
        m_EffectData = new BlindEffectData();
        m_EffectData.m_Color = Color.green;
        m_EffectData.m_Duration = m_TypedPowerData.m_BlindAndDotDuration;
        m_EffectData.m_Caster = mCaster;
        m_EffectData.m_PowerColor = mPowerData.PowerColor;
        m_EffectData.m_PowerElement = mPowerData.m_PowerElement;
        // The effect belongs to the player -> so parent it on him.
        PlayingFX loopingFX = PlayPowerFX(m_TypedPowerData.m_AuraFX, mCaster.Position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, -1.0f);
        loopingFX.SetParent(mCaster.transform);

        // Play SFX
        GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_AppearSFX, loopingFX.transform.position, 0.0f, 500.0f);

        // The coroutine is started by name because Unity's StopCoroutine(string) in
        // ManagePowerDone only stops coroutines started by the same name.
        StartCoroutine("PlaySeagulls");
    }

    private IEnumerator PlaySeagulls()
    {
        // The loop has no exit of its own and keeps dropping bombs until ManagePowerDone stops it
        // by name.
        while (true)
        {
            // The wait counts down by frame time. For example, a frequency of 2 seconds at 60
            // frames per second lasts about 120 frames.
            float timeLeft = m_TypedPowerData.m_AttackFrequence;

            while (timeLeft > 0.0f)
            {
                timeLeft -= Time.deltaTime;
                yield return null;
            }

            // Play Drop FX and Floor Impact
            PlayingFX droppingFX = PlayPowerFX(m_TypedPowerData.m_DroppingFX, CombatEnemyUtil.GetRandomZoneTarget(mCaster, m_TypedPowerData.m_DroppingRadius, Layers.ENEMY, m_TypedPowerData.m_DroppingHeight), Vector3.zero, m_TypedPowerData.m_DroppingDuration, -1.0f);
            GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_FallingSFX, droppingFX.transform.position, 0.0f, 500.0f);

            // The shadow is placed at ground height (y = 0) under the drop point.
            PlayingFX shadowFX = PlayPowerFX(m_TypedPowerData.m_ShadowFX, new Vector3(droppingFX.transform.position.x, 0.0f, droppingFX.transform.position.z), Vector3.zero, 2.0f, -1.0f);

            // Explode is started from an IEnumerator rather than by name, so stopping PlaySeagulls
            // does not stop it. Bombs that are already falling still land after the power is done.
            StartCoroutine(Explode(new Vector3(droppingFX.transform.position.x, 0.0f, droppingFX.transform.position.z)));
        }
    }

    private IEnumerator Explode(Vector3 aPos)
    {
        // This waits the same m_DroppingDuration as the dropping FX, so the impact happens when
        // the fall visual ends.
        yield return new WaitForSeconds(m_TypedPowerData.m_DroppingDuration);

        GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_HitSFX, aPos, 0.0f, 500.0f);

        PlayingFX floorImpactFX = PlayPowerFX(m_TypedPowerData.m_FloorImpactFX, aPos, Vector3.zero, 4.0f, -1.0f);
        // The floor impact prefab must carry an EffectZone. The field only keeps the latest zone,
        // and each explosion overwrites it.
        m_EffectZone = floorImpactFX.GetComponent<EffectZone>();
        // The same m_DotData instance is added to every zone.
        m_EffectZone.AddStatus(m_DotData);

        KillEnemies(aPos);
    }

    private void KillEnemies(Vector3 aPos)
    {
        // Every enemy within m_BombRange of the impact gets the shared hit and an impact FX.
        List<CharacterController> l_FilteredEnemies = CombatEnemyUtil.GetEnemiesInRange(aPos, m_TypedPowerData.m_BombRange);

        for (int i = 0; i < l_FilteredEnemies.Count; i++)
        {
            l_FilteredEnemies[i].ReceiveHit(m_HitData);
            PlayPowerFX(m_TypedPowerData.m_EnemyImpactFX, l_FilteredEnemies[i].Position, Vector3.zero, 1.0f, -1.0f);

            // Blind is added only to targetable enemies that have no BlindEffect yet, so a second
            // bomb neither stacks nor restarts an existing blind.
            if (l_FilteredEnemies[i].IsTargetable() && l_FilteredEnemies[i].GetComponent<BlindEffect>() == null)
            {
                // AddStatusEffect can return null, and then the enemy is left unblinded.
                BlindEffect blindEffect = l_FilteredEnemies[i].AddStatusEffect<BlindEffect>(mPowerData.PowerColor, false);
                if (blindEffect != null)
                {
                    blindEffect.Init(m_EffectData);
                }
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Only the drop loop stops here. Explode coroutines already running still finish.
        StopCoroutine("PlaySeagulls");

        List<CharacterController> aliveEnemies = CombatEnemyUtil.GetAliveEnemyList();
        // Any BlindEffect or DamageOverTimeEffect component on a living enemy is ended, whichever
        // power added it.
        for (int i = 0; i < aliveEnemies.Count; i++)
        {
            BlindEffect blindEffect = aliveEnemies[i].GetComponent<BlindEffect>();
            if (blindEffect != null)
            {
                blindEffect.EndEffect();
            }

            DamageOverTimeEffect dotEffect = aliveEnemies[i].GetComponent<DamageOverTimeEffect>();
            if (dotEffect != null)
            {
                dotEffect.EndEffect();
            }
        }
    }
}
