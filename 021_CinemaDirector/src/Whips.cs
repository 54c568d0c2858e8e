/*
 * Tags every enemy present when the whips effect starts, then buffs them after a delay. Initialize
 * builds one damage-modifier payload, and SpawnWhips attaches a whip and a floor effect to each
 * enemy the combat manager lists. It tracks these enemies in mEnemyList and listens for their
 * deaths. Two seconds later, DoPowerDamage applies the modifier to the enemies still in the list.
 * A death removes its entry and returns its effects to the pool. An empty list, whether at the
 * start or after the last death, forces the power to finish one second later.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BelmeZa;
using UnityEngine;

public class Whips : MonoBehaviour
{
    private WhiplashData mData;
    private List<WhippedEnemy> mEnemyList;

    private DamageDealtModifierEffectData m_Data;

    public void Initialize(WhiplashPower aPower)
    {
        // Duration and multiplier are scaled by the power color, and this single m_Data object is
        // handed to every whipped enemy's modifier.
        mData = PowerUtil.GetPowerData(EPower.WHIPLASH).SpecificData as WhiplashData;
        m_Data = new DamageDealtModifierEffectData()
        {
            m_Duration = PowerUtil.GetDuration(mData.Duration, mData.GenericData.PowerColor),
            m_PoolName = "Power",
            DamageMultiplier = PowerUtil.GetEffect(mData.m_DamageMultiplier, mData.GenericData.PowerColor),
            m_PowerColor = mData.GenericData.PowerColor,
            m_PowerElement = mData.GenericData.m_PowerElement
        };

        mEnemyList = new List<WhippedEnemy>();
        SpawnWhips();
    }

    private void SpawnWhips()
    {
        ReadOnlyCollection<CharacterController> enemies = CombatManager.Instance.GetEnemyList();
        if (enemies.Count > 0)
        {
            for (int i = 0; i < enemies.Count; i++)
            {
                // Both effects are placed at the enemy and then parented to it below, so they
                // follow its movement. The floor effect gets Duration and Duration minus the fade
                // wait as its timing values, for example 6 and 5 for a 6 second duration with a 1
                // second wait.
                PlayingFX whipFX = FXManager.Instance.PlayFX(mData.m_WhiplashFX, enemies[i].transform.position, Vector3.zero, 0, "Power", -1f, false, false);
                PlayingFX floorFX = FXManager.Instance.PlayFX(mData.m_WhiplashOutcomFX, enemies[i].transform.position, Vector3.zero, mData.Duration, "Power",
                                                                mData.Duration - mData.m_WaitingTimeFadeParticules, false, false);

                whipFX.transform.SetParent(enemies[i].transform);
                floorFX.transform.SetParent(enemies[i].transform);
                
                mEnemyList.Add(new WhippedEnemy(enemies[i], whipFX, floorFX));
                enemies[i].DeathReached += OnDeathReached;
            }

            StartCoroutine(DoPowerDamage());
        }
        else
        {
            StartCoroutine(ForcePowerDone());
        }
    }

    //We do a little wait so in the "even case that we are on full screen hp."
    private IEnumerator ForcePowerDone()
    {
        yield return new WaitForSeconds(1);
        PowerActivationManager.Instance.ForcePowerDone(mData.GenericData.PowerID);
    }

    void OnDeathReached(CharacterController aEnemy)
    {
        // Find returns null for an enemy that is not tracked. A repeated death event, or one
        // arriving after OnPowerDone cleared the list, therefore does nothing.
        WhippedEnemy toRemove = mEnemyList.Find(x => x.m_Enemy == aEnemy);
        if (toRemove != null)
        {
            toRemove.m_Whip.AddToPool();
            toRemove.m_FloorGlow.AddToPool();
            aEnemy.DeathReached -= OnDeathReached;
            mEnemyList.Remove(toRemove);

            if (mEnemyList.Count == 0)
            {
                StartCoroutine(ForcePowerDone());
            }
        }
    }

    public void OnPowerDone()
    {
        PlayingFX spell = GetComponent<PlayingFX>();
        if (spell != null)
        {
            spell.AddToPool();
            spell = null;
        }

        // The list is null if Initialize never ran.
        if (mEnemyList != null)
        {
            for (int i = 0; i < mEnemyList.Count; i++)
            {
                if (mEnemyList[i].m_Whip != null)
                {
                    mEnemyList[i].m_Whip.AddToPool();
                }
                if (mEnemyList[i].m_FloorGlow != null)
                {
                    mEnemyList[i].m_FloorGlow.AddToPool();
                }
            }
            mEnemyList.Clear();
        }
    }

    IEnumerator DoPowerDamage()
    {
        yield return new WaitForSeconds(2f);

        MonoSingleton<AudioManager>.Instance.PlaySound("Whiplash_AttackHit");

        // Only enemies still in the list after the delay get the modifier, because any that died
        // meanwhile were removed by OnDeathReached. A null return from AddStatusEffect skips that
        // enemy.
        for (int i = 0; i < mEnemyList.Count; i++)
        {
            DamageDealtModifier damageBuff = mEnemyList[i].m_Enemy.AddStatusEffect<DamageDealtModifier>(mData.GenericData.PowerColor);
            if (damageBuff != null)
            {
                damageBuff.Init(m_Data);
            }
        }
    }

    #region Private Class

    private class WhippedEnemy
    {
        public CharacterController m_Enemy;
        public PlayingFX m_Whip;
        public PlayingFX m_FloorGlow;

        public WhippedEnemy(CharacterController aEnemy,
                            PlayingFX aWhip,
                            PlayingFX aFloorGlow)
        {
            m_Enemy = aEnemy;
            m_Whip = aWhip;
            m_FloorGlow = aFloorGlow;
        }
    }

    #endregion
}
