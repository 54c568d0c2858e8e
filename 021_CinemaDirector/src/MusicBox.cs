/*
 * Runs the falling music box of the jester power. Init receives the pooled effect, the power data
 * and the stun list owned by HailToTheJesterPower. When the box first touches ground or an enemy,
 * it stops falling, plays music and starts LureEnemies. That coroutine taunts every living enemy
 * toward the box, waits through the music and the pop-out, then explodes, stuns nearby enemies
 * into the shared list and removes the box. DestroyMusicBox releases any remaining taunts and
 * returns the effects to the pool, and OnEnterPool re-arms the trigger for the next use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class MusicBox : MonoBehaviour, IPoolableObject
{
    private const string TAUNT_ID = "Pull_Enemy";

    private HailToTheJesterData m_Data;
    private PlayingFX m_MusicFX;
    private PlayingFX m_OpenMusicBoxFX;
    private PlayingFX m_MusicBoxFX;
    private Collider m_Collider;
    private Animator m_BoxAnimator;
    private Rigidbody m_Body;

    private List<CharacterController> m_StunedEnemies;
    private List<CharacterController> m_CurrentEnemyList;

    #region IPoolableObject implementation

    public virtual void OnEnterPool()
    {
        // Stops the lure sequence, so a box pooled partway through it does not explode later.
        StopAllCoroutines();
        // Re-enabled because OnTriggerEnter disables the collider on landing.
        m_Collider.enabled = true;
    }

    public virtual void OnExitPool()
    {
    }
    #endregion

    public void Init(PlayingFX aMusicBox, HailToTheJesterData aData, List<CharacterController> aEnemies)
    {
        m_Data = aData;
        m_MusicBoxFX = aMusicBox;
        m_Collider = GetComponent<Collider>();
        m_BoxAnimator = GetComponentInChildren<Animator>();
        m_StunedEnemies = aEnemies;
        m_Body = m_MusicBoxFX.GetComponent<UnityEngine.Rigidbody>();
    }

    void OnTriggerEnter(Collider aCol)
    {
        // Reacts only to objects on the ground or enemy layer.
        if (((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.GROUND) != 0 || ((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.ENEMY) != 0)
        {
            // Making the body kinematic freezes the box where it landed.
            m_Body.isKinematic = true;
            m_MusicFX = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_MusicFX, transform.position, Vector3.zero, 0.0f, "Power", -1,false, false);
            m_MusicFX.transform.SetParent(transform);
            // Disabled so the landing logic runs only once per use.
            m_Collider.enabled = false;
            StartCoroutine(LureEnemies());
            BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound("HailToTheJester_SFX", 1.0f, 0.0f);
        }
    }

    IEnumerator LureEnemies()
    {
        // Kept so DestroyMusicBox can release the taunt from these same enemies.
        m_CurrentEnemyList = CombatEnemyUtil.GetEnemyAliveListExcept(null);

        for (int i = 0; i < m_CurrentEnemyList.Count; i++)
        {
            // Each taunt pulls the enemy toward this transform for the lure duration.
            m_CurrentEnemyList[i].GetCrowdControlled(new CrowdControlledInfo(TAUNT_ID, typeof(TauntBehaviour), ECrowdControlPriority.BLIND, m_Data.GenericData.PowerColor, new object[] { 0f, m_Data.m_LureDuration, this.transform }));
        }


        yield return new WaitForSeconds(m_Data.m_MusicDuration);

        m_BoxAnimator.SetTrigger("PopOut");

        m_OpenMusicBoxFX = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_OpenMusicBoxFX, transform.position, Vector3.zero, 1.0f, "Power", -1,false, false);
        m_OpenMusicBoxFX.transform.SetParent(this.transform);
        yield return new WaitForSeconds(m_Data.m_ExplosionDelay);

        BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ExplosionFX, transform.position, Vector3.up, 1.0f, "Power", -1,false, false);
        ApplyStunEffect();
        DestroyMusicBox();
    }

    private void ApplyStunEffect()
    {
        // The radius is half the diameter: the default 4 catches enemies within 2 units.
        List<CharacterController> enemiesInRange = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_Data.m_StunDiameter / 2.0f);

        for (int i = 0; i < enemiesInRange.Count; i++)
        {
            if (!enemiesInRange[i].IsDead())
            {
                StunnedEffect effect = enemiesInRange[i].AddStatusEffect<StunnedEffect>(m_Data.GenericData.PowerColor, false);

                StatusEffectData data = new StatusEffectData();
                data.m_Duration = PowerUtil.GetEffect(m_Data.m_StunDuration, m_Data.GenericData.PowerColor);
                data.m_StatusClass = typeof(StunnedEffect);
                data.m_PowerColor = m_Data.GenericData.PowerColor;
                data.m_PowerElement = m_Data.GenericData.m_PowerElement;

                // Only enemies that actually received the effect join the shared list, which
                // HailToTheJesterPower empties as they die.
                if (effect != null)
                {
                    m_StunedEnemies.Add(enemiesInRange[i]);
                    effect.Init(data);
                }
            }
        }
        // No actif ennemy face it's easy to win
        if (m_StunedEnemies.Count == 0)
        {
            // With nothing stunned, no death could end the power, so it is ended here.
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(m_Data.GenericData.PowerID);
        }


    }


    public void DestroyMusicBox()
    {
        if (m_CurrentEnemyList != null)
        {
            for (int i = 0; i < m_CurrentEnemyList.Count; i++)
            {
                // Enemies may be gone or no longer taunted; only those still under this taunt key
                // are released.
                if (m_CurrentEnemyList[i] != null && m_CurrentEnemyList[i].IsCrowdControlled(TAUNT_ID))
                {
                    m_CurrentEnemyList[i].ReleaseCrowdControl(TAUNT_ID);
                }
            }
            m_CurrentEnemyList.Clear();
            m_CurrentEnemyList = null;
        }

        // Restores physics, so the pooled box falls again when next used.
        m_Body.isKinematic = false;
        if (m_MusicBoxFX != null)
        {
            m_MusicBoxFX.AddToPool();
        }
        if (m_MusicFX != null)
        {
            m_MusicFX.AddToPool();
        }

    }
}
