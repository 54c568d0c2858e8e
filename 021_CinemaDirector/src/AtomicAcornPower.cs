/*
 * A falling acorn that explodes across the whole battlefield. UnleashPower builds two hits from
 * the caster's stats, drops the projectile FX on the ground point under the screen centre, and
 * starts ExplodeCloud. After DELAY_BEFORE_EXPLOSION seconds the cloud FX appears at the
 * projectile. Each alive enemy that is not immune to the power color is then either hit (bosses
 * and elites) or knocked out (everyone else). Finally the caster hits itself for a fraction of its
 * HP.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class AtomicAcornPower : Power
{
    private const float FX_DURATION = 8.0f;
    private const float DELAY_BEFORE_EXPLOSION = 2.3f;

    private AtomicAcornData mTypedPowerData;

    private PlayingFX m_Projectile;
    private PlayingFX m_Cloud;

    private HitData m_EnemyHitData;
    private HitData m_KnightHitData;

    public AtomicAcornPower() { }

    #region Core

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as AtomicAcornData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_EnemyHitData = new HitData(mTypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement)
        {
            PowerColor = mPowerData.PowerColor,
            AttackPowerPercent = mTypedPowerData.m_AttackPowerPercent
        };

        // HP is read at unleash time and the int cast truncates. For example, HP 500 × 0.2 = 100
        // damage to the knight.
        m_KnightHitData = new HitData((int)(mCaster.HP * mTypedPowerData.m_LowerKnightHealthTo))
        {
            PowerColor = mPowerData.PowerColor
        };

        // 0.5, 0.5 is the centre of the viewport.
        m_Projectile = PlayPowerFX(mTypedPowerData.m_ProjectileFX, GetWorldPosAtViewportPoint(0.5f, 0.5f), Vector3.zero, FX_DURATION);

        GameAudioManager.Instance.Play3DSoundWithParent("AtomicAcorn_Fall", m_Projectile.transform, 1.0f);

        StartCoroutine(ExplodeCloud());
    }

    private System.Collections.IEnumerator ExplodeCloud()
    {
        yield return new WaitForSeconds(DELAY_BEFORE_EXPLOSION);

        // Uses the projectile's position at explosion time.
        m_Cloud = PlayPowerFX(mTypedPowerData.m_CloudFX, m_Projectile.transform.position, Vector3.zero, FX_DURATION);

        GameAudioManager.Instance.Play3DSoundWithParent("AtomicAcorn_Explode", m_Cloud.transform, 1.0f);

        List<CharacterController> enemies = CombatEnemyUtil.GetEnemyAliveListExcept(null);

        ApplyDamage(enemies);

        ApplyEffectToKnight();
    }

    private void ApplyDamage(List<CharacterController> aEnemies)
    {
        for (int i = 0; i < aEnemies.Count; i++)
        {
            if (!aEnemies[i].IsImmuneToColor(mPowerData.PowerColor))
            {
                // Only bosses and elites take scaled damage; other non-immune enemies go straight
                // to GoKO.
                if (aEnemies[i].GetEnemyController().IsBoss || aEnemies[i].GetEnemyController().IsElite)
                {
                    aEnemies[i].ReceiveHit(m_EnemyHitData);
                }
                else
                {
                    aEnemies[i].GoKO();
                }
            }
        }
    }

    private void ApplyEffectToKnight()
    {
        // Skipped when HP is 1 or lower, but the damage amount was fixed at unleash time from the
        // HP back then.
        if (mCaster.HP > 1)
        {
            mCaster.ReceiveHit(m_KnightHitData);
        }
    }

    // Get 3D point at screen space coordinate (0,0) to (1,1)  
    Vector3 GetWorldPosAtViewportPoint(float vx, float vy)
    {
        // Casts a ray through the viewport point and intersects it with the horizontal plane at y
        // = 0. The return value of Raycast is ignored and the distance it writes is used as is.
        Ray ray = CombatManager.Instance.GetCamera.ViewportPointToRay(new Vector3(vx, vy, 0));
        Plane p = new Plane(Vector3.up, Vector3.zero);
        float d;
        p.Raycast(ray, out d);
        return ray.GetPoint(d);
    }

    #endregion

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {

    }
}
