/*
 * Drops a music box from above a random point near the caster and keeps the power running until
 * every enemy the box stunned has died. UnleashPower creates the stun list and hands it to the
 * box's MusicBox, which fills it when the box explodes. The power listens to the caster's enemy
 * hits, removes dead stunned enemies from that same list, and forces the power done when the list
 * empties. On cancel, ManagePowerDone ends the remaining stuns and destroys the box; the hit
 * handler is unsubscribed in every case.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class HailToTheJesterData : PowerData
{
    public RData m_MusicBoxFX;
    public RData m_MusicFX;
    public RData m_ExplosionFX;
    public RData m_OpenMusicBoxFX;

    /// <summary>
    /// Added to the ground point's height, so the box spawns this many units up and falls in.
    /// </summary>
    public float m_FallingHeight = 10.0f;

    public float m_FallingPosDistance = 2.0f;
    public float m_StunDiameter = 4f;
    public float m_LureDuration = 5.0f;
    public float m_StunDuration = 3.0f;
    public float m_MusicDuration = 2.0f;
    public float m_ExplosionDelay = 3.0f;
}

public class HailToTheJesterPower : Power
{
    private HailToTheJesterData mTypedPowerData;
    private PlayingFX m_MusicBoxFX;
    private List<CharacterController> m_StunedEnemies;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as HailToTheJesterData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Paired with the unsubscription in ManagePowerDone, which stops this handler from running
        // after the power ends.
        mCaster.OnHitEnemy += OnHitEnemy;

        // A fresh list for each unleash, shared by reference with the music box, which adds
        // stunned enemies to it.
        m_StunedEnemies = new List<CharacterController>();

        Vector3 fallingPos = CombatEnemyUtil.GetRandomPositionAround(mCaster.transform, mTypedPowerData.m_FallingPosDistance, 0f, 0.7f);
        fallingPos.y += mTypedPowerData.m_FallingHeight;
        m_MusicBoxFX = PlayPowerFX(mTypedPowerData.m_MusicBoxFX, fallingPos, Vector3.zero, 0,-1, false);
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("HailToTheJesterFalling_SFX", m_MusicBoxFX.transform, 1.0f, 0.0f);

        m_MusicBoxFX.GetComponent<MusicBox>().Init(m_MusicBoxFX, mTypedPowerData, m_StunedEnemies);
    }


    private void OnHitEnemy(GameObject aEnemy, HitData aDamage)
    {
        EnemyController lEnemy = aEnemy.GetComponent<EnemyController>();
        if (lEnemy.IsDead())
        {
            // Killing an enemy that was never stunned does not reach this check, so it cannot end
            // the power.
            if (m_StunedEnemies.Contains(lEnemy) && UpdateStunedList(lEnemy) == 0)
            {

                MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID); 
            }
        }
    }

    /// <summary>
    /// Removes the enemy if present and returns how many stunned enemies remain. For example, with
    /// two stunned and one dying, it returns 1.
    /// </summary>
    private int UpdateStunedList(EnemyController aEnemy)
    {
        if (m_StunedEnemies.Contains(aEnemy))
        {
            m_StunedEnemies.Remove(aEnemy);
        }
        return m_StunedEnemies.Count;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Only a cancel ends the remaining stuns and removes the box here; otherwise both are left
        // as they are.
        if (a_IsPowerCanceled)
        {
            if (m_StunedEnemies != null)
            {
                for (int i = 0; i < m_StunedEnemies.Count; i++)
                {
                    if (m_StunedEnemies[i] != null)
                    {
                        StunnedEffect effect = m_StunedEnemies[i].GetComponent<StunnedEffect>();
                        if (effect != null)
                        {
                            effect.EndEffect();
                        }
                    }
                }
                m_StunedEnemies.Clear();
                m_StunedEnemies = null;
            }

            if (m_MusicBoxFX != null)
            {
                m_MusicBoxFX.GetComponent<MusicBox>().DestroyMusicBox();
            }
        }
        if (mCaster != null)
        {
            mCaster.OnHitEnemy -= OnHitEnemy;
        }

    }
}
