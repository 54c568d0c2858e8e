/*
 * Casts a ring of fajitas around the caster. On unleash it builds one damage-over-time description
 * that every puddle shares, then spawns the fajitas evenly on a circle rotated by a random offset.
 * Each fajitas calls back when it touches something. The power then swaps its glow and body
 * effects for a ground puddle carrying the damage. An enemy contact also plays a sound and effect
 * and drops that enemy's taunt. When the power ends, remaining fajitas are unhooked and the taunt
 * is released on every targetable enemy.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;
public class MassiveFajitasPower : Power {
	
	#region CONST
	private const string TAUNT_ID = "FajitasTaunt";
    private const string FALL_SFX = "FajitasFall_SFX";
    private const string ENEMY_EAT_SFX = "FajitasEnemyEast_SFX";
    #endregion

    #region FIELDS
    private MassiveFajitasData m_PowerData;
    private DamageOverTimeData m_EffectData;
    private List<MassiveFajitasFajitas> m_ElementList;
    #endregion

    #region PUBLIC FUNC
    public override void Cast(){
        // The typed data is stored here because UnleashPower and the spawn code read it.
        m_PowerData = mPowerData.SpecificData as MassiveFajitasData;

        mCaster.CastPower(m_PowerData.GenericData.PowerID, UnleashPower);   
    }

    public override void UnleashPower(){
        base.UnleashPower();

        m_ElementList = new List<MassiveFajitasFajitas>(); 

       
        // The caster is written into the shared data so each fajitas can heal it on a knight
        // contact.
        m_PowerData.m_Caster = mCaster;

        m_EffectData = new DamageOverTimeData();
        m_EffectData.m_Caster = mCaster;
        m_EffectData.HitFrequency = m_PowerData.m_TickFrequency;
        m_EffectData.m_Color = Color.red;
        // The damage lasts for the activation time left at the moment of unleashing.
        m_EffectData.m_Duration = MonoSingleton<PowerActivationManager>.Instance.RemainingTime;
        m_EffectData.m_PowerColor = m_PowerData.GenericData.PowerColor;
        m_EffectData.m_StatusClass = typeof(DamageOverTimeEffect);
        m_EffectData.m_HitData = new HitData(m_PowerData.m_FlatBaseDmg, mCaster, mPowerData.m_PowerElement);
        m_EffectData.m_HitData.PowerColor = m_PowerData.GenericData.PowerColor;
        m_EffectData.m_HitData.AttackPowerPercent = m_PowerData.m_AttackPower;


        SpawnFajitas();
    }

    private void SpawnFajitas() {

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(FALL_SFX, mCaster.transform, 1f, 0f);

        // With 4 fajitas the spread is PI/2, or 90 degrees. A random offset in [0, PI/2) rotates
        // the whole ring. With a count of 0 the loop never runs and nothing spawns.
        float lAngleSpread = (Mathf.PI * 2) / m_PowerData.m_NbOfFajitas;
        float lAddRandAngle = Random.Range(0f, lAngleSpread);
        for (int i = 0; i < m_PowerData.m_NbOfFajitas; i++) {
            // This is a unit direction on the horizontal plane for slot i.
            Vector3 lPos = new Vector3(Mathf.Cos(lAngleSpread * i + lAddRandAngle), 0, Mathf.Sin(lAngleSpread * i + lAddRandAngle));
            lPos = lPos * m_PowerData.m_SpawnRadius;
            lPos = lPos + mCaster.transform.position;
            lPos.y += m_PowerData.m_SpawningHeight;
            // The raised spawn point is pulled into the arena before any effect is placed.
            lPos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(null, lPos, 2f);
            PlayingFX lFx;
            PlayingFX lGlowFX;

            lFx = PlayPowerFX(m_PowerData.m_FajitasFX, lPos, Vector3.zero, RemainingTime + m_PowerData.m_WaitingTimeFadeParticules, RemainingTime, false);
            lGlowFX = PlayPowerFX(m_PowerData.m_IdleFX, lPos, Vector3.zero, RemainingTime + m_PowerData.m_WaitingTimeFadeParticules, RemainingTime, false);
            // The glow is parented to the body effect so it moves with it during the fall.
            lGlowFX.transform.SetParent(lFx.transform);


            MassiveFajitasFajitas lElement = lFx.GetComponent<MassiveFajitasFajitas>();
            // The fall target is the clamped spawn point lowered by the spawn height. With a
            // caster at y 0 and a height of 10, the spawn is at y 10 and the target at y 0.
            lPos.y -= m_PowerData.m_SpawningHeight;
            lElement.OnCreatePuddle += OnCreatePuddle;
            lElement.OnHitEnemy += OnHitEnemy;
            
            lElement.Init(m_PowerData, lFx, lGlowFX, lPos);
            // Tracked so ManagePowerDone can unhook fajitas that never landed.
            m_ElementList.Add(lElement);

        }
    }
    
    /// <summary>
    /// The fajitas is dropped from tracking and unhooked first, so it cannot call back again.
    /// </summary>
    private void OnCreatePuddle(MassiveFajitasFajitas aElement) {
        m_ElementList.Remove(aElement);
        aElement.OnCreatePuddle -= OnCreatePuddle;
        aElement.OnHitEnemy -= OnHitEnemy;

        aElement.GlowFX.AddToPool();

        // The position is read before the body effect is returned to the pool at the end.
        Vector3 lPos = aElement.transform.position;
        // The puddle is placed at y 0 whatever height the fajitas stopped at.
        lPos.y = 0;

        PlayingFX lFX = PlayPowerFX(m_PowerData.m_PuddleFX, lPos, Vector3.zero, RemainingTime + m_PowerData.m_WaitingTimeFadeParticules, RemainingTime, false);

        MassiveFajitasPuddle lPuddle = lFX.gameObject.GetComponent<MassiveFajitasPuddle>();
        // Every puddle receives the same m_EffectData instance built in UnleashPower.
        lPuddle.Init(m_EffectData);

        aElement.FX.AddToPool();
    }

    private void OnHitEnemy(GameObject aEnemyGO, Vector3 aPos) {
        
        CharacterController lEnemy = aEnemyGO.GetComponent<CharacterController>();
        if (lEnemy != null)
        {
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(ENEMY_EAT_SFX, aPos, 0f, 500f);

            // The hit effect lives 2 seconds and is passed -1 as its duration.
            PlayingFX lHitFx = PlayPowerFX(m_PowerData.m_HitFX, aPos, Vector3.zero, 2f, -1f, false);
            lHitFx.SetFxColor(m_PowerData.m_HitColors);

            // The taunt is released only if it is still applied to this enemy.
            if (lEnemy.IsCrowdControlled(TAUNT_ID))
            {
                lEnemy.ReleaseCrowdControl(TAUNT_ID);
            }
        }

    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled){
      
        if (m_ElementList != null)
        {
            // Each remaining fajitas is unhooked before removal so later contacts no longer reach
            // this power.
            while (m_ElementList.Count > 0)
            {
                m_ElementList[0].OnCreatePuddle -= OnCreatePuddle;
                m_ElementList[0].OnHitEnemy -= OnHitEnemy;
                m_ElementList.RemoveAt(0);
            }
            m_ElementList = null;
        }

        // Taunts are released across all targetable enemies, because each fajitas tracked only its
        // own last range query.
        List<CharacterController> lEnemies = CombatEnemyUtil.GetTargetableEnemyList();
        for (int i = 0; i < lEnemies.Count; i++)
        {
            if (lEnemies[i] != null && lEnemies[i].IsTargetable() && lEnemies[i].IsCrowdControlled(TAUNT_ID))
            {
                lEnemies[i].ReleaseCrowdControl(TAUNT_ID);
            }
        }

    }
    #endregion
}
