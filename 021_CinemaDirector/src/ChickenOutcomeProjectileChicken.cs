/*
 * Chicken thrown by a power at a target point. Init stores the data, builds the hit data and
 * launches the body along a ballistic velocity from the caster. On an enemy-layer hit it plays an
 * explosion sound. If the enemy is also targetable, it freezes, deals damage, and spawns an egg
 * burst plus a collectable heal item above the enemy. On a ground-layer hit it spawns only the
 * burst, at its own position. Every hit, whatever the layer, ends with Kill, which resets the body
 * and returns the object's PlayingFX to its pool.
 */
using BelmeZa;
using UnityEngine;

public class ChickenOutcomeProjectileChicken : Projectile
{
    private const float ANIM_SHORT_CUT = 1.5f;
    private const float ANIM_FADE = 0.5f;
    private const float YOLK_Y_SPAWN_OFFSET = 1.4f;
    private const float YOLK_Y_MISS_OFFSET = 0.6f;
    public Rigidbody m_Body;
    public FakeGravity m_FakeGrav;
    private ChickenOutcomeData m_Data;
    private GenericPowerData m_PowerData;
    private HitData m_DamageData;

    public void Init(ChickenOutcomeData aData, Vector3 aTarget, Vector3 aCasterPos, GenericPowerData aPowerData)
    {
        m_Data = aData;
        m_PowerData = aPowerData;
        // Hit data has to be built before launch because it reads m_Data and m_PowerData, which
        // are set just above.
        SetHitData();
        Launch(aTarget, aCasterPos);
    }

    private void SetHitData()
    {
        m_DamageData = new HitData(m_Data.m_FlatDamage, MonoSingleton<CombatManager>.Instance.GetControlledMech(), m_PowerData.m_PowerElement)
        {
            AttackPowerPercent = m_Data.m_AttackPowerPercent,
            PowerColor = m_PowerData.PowerColor,
            IsCrit = true,
            DamageColor = Color.yellow
        };
    }

    private void Launch(Vector3 aTarget, Vector3 aFrom)
    {
        // Clears leftover velocity and kinematic state from a previous pooled use before the new
        // velocity is set.
        ResetBody();
        m_Body.velocity = BallisticVel(aTarget, aFrom, 75f);
    }

    protected override void OnHit(Collider aHitObject)
    {
        if (aHitObject.gameObject.layer == LayerConstants.ENEMY)
        {
            EnemyController enemy = aHitObject.GetComponentInChildren<EnemyController>();
            // The sound plays for any enemy that is found, even a non-targetable one, which gets
            // no damage and no burst.
            if (enemy)
                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_Data.m_ExplodeSFX, enemy.transform, 1f, 0.0f);
            if (enemy && enemy.IsTargetable())
            {
                m_Body.isKinematic = true;
                enemy.ReceiveHit(m_DamageData);
                SpawnHealItem(enemy, true);
            }
        }
        if (aHitObject.gameObject.layer == LayerConstants.GROUND)
        {
            SpawnHealItem(null, false);
        }
        Kill();
    }

    private void SpawnHealItem(EnemyController enemy, bool hasHitEnemy)
    {
        if (hasHitEnemy)
        {
            // Spawns 1.4 units above the enemy's position; for example, an enemy at y = 2 gives y
            // = 3.4.
            Vector3 pos = new Vector3()
            {
                x = enemy.Position.x,
                z = enemy.Position.z,
                y = enemy.Position.y + YOLK_Y_SPAWN_OFFSET
            };
            MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_EggBurstFX, pos, Vector3.zero, m_Data.m_Duration, "Power", -1f, false, false);
            // The heal FX lives for m_DelayToCollect, the same value that is passed to the
            // Poulet's Init.
            Poulet poulet = MonoSingleton<FXManager>.Instance.PlayFX(EFX.POULET, pos, Vector3.zero, m_Data.m_DelayToCollect, "CombatGeneric", -1f, false, false).GetComponent<Poulet>();
            poulet.Init(m_Data.m_HealPercentage, "Power", pos, true, true, m_Data.m_DelayToCollect);
            poulet.SetTemporaryHealFx(m_Data.m_GenHealFX);
        }
        else
        {
            // On a miss the burst is placed at the projectile's own position, and no heal item is
            // created.
            MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_EggBurstFX, transform.position, Vector3.zero, m_Data.m_Duration, "Power", -1f, false, false);
        }
    }

    private void ResetBody()
    {
        m_Body.isKinematic = false;
        m_Body.velocity = Vector3.zero;
        m_Body.angularVelocity = Vector3.zero;
    }

    public override void Kill()
    {
        // Resetting here keeps a pooled instance from carrying velocity or a frozen state into its
        // next launch.
        ResetBody();
        PlayingFX playingFX = GetComponent<PlayingFX>();
        if (playingFX != null)
        {
            playingFX.AddToPool();
        }
    }
}
