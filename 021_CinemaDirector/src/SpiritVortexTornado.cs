/*
 * Extends the shared tornado so that enemies hit by its damage zone send healing particles back to
 * the caster. Every m_HitPerHealParticle-th hit on an eligible enemy throws m_NbHealingParticles
 * particles, each carrying an equal share of a heal derived from the hit damage. TornadoUpdate
 * plays the heal sound once all thrown particles are inactive, and PowerDone returns the particle
 * effects to the pool, at once if cancelled or after a fade.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class SpiritVortexTornado : AbstractTornado
{
    private const string SPIRIT_VORTEX_SFX = "SpiritVortex_Tornado";
    private const string SPIRIT_VORTEX_HEAL_SFX = "SpiritVortex_Heal";

    private SpiritVortexData m_Data = null;

    private List<GameObject> m_HealParticles = null;
    /// <summary>
    /// Hit counter per character, kept modulo m_HitPerHealParticle and cleared in Init.
    /// </summary>
    private Dictionary<CharacterController, int> m_TicksCount = new Dictionary<CharacterController, int>();
    /// <summary>
    /// Every particle effect thrown, kept for PowerDone; unlike m_HealParticles, TornadoUpdate
    /// never clears it.
    /// </summary>
    private HashSet<PlayingFX> m_HealParticleFXs = new HashSet<PlayingFX>();

    protected override AbstractTornadoData Data{get { return m_Data; }}

    public void Init(Vector3 aDirection, CharacterController aCaster, SpiritVortexData aData)
    {
        m_TicksCount.Clear();
        m_Data = aData;
        InitTornado(aDirection, aCaster, aData);
        m_HealParticles = new List<GameObject>();
    }

    protected override void PlayTornadoInitFXs()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(SPIRIT_VORTEX_SFX);
    }

    protected override  void TornadoUpdate()
    {
        base.TornadoUpdate();

        if (m_HealParticles != null)
        {
            // Returns while any particle is still active, so the sound plays once for the whole
            // batch; clearing the list stops it from replaying.
            for (int i = 0; i < m_HealParticles.Count; i++)
            {
                if (m_HealParticles[i].activeInHierarchy)
                    return;
            }
            
            if (m_HealParticles.Count > 0)
            {
                MonoSingleton<GameAudioManager>.Instance.Play2DSound(SPIRIT_VORTEX_HEAL_SFX);
                m_HealParticles.Clear();
            }
        }
    }

    protected override DamageOverTimeData ApplyDamageZone()
    {
        DamageOverTimeData data = base.ApplyDamageZone();
        // Hooks each damage tick so heal throws can be counted per enemy.
        data.m_OnHitCallback = DamageZone_OnHit;
        return data;
    }

    private void DamageZone_OnHit(CharacterController aCharacter, HitData aHitData)
    {
        var enemy = aCharacter.GetEnemyController();
        
        // Skips non-enemies, enemies that can't be tornadoed when immunity is respected, setups
        // with no particles, and enemies immune to the power colour.
        if (enemy == null || !IsEnemyTornadable(enemy) && m_Data.m_RespectImmunity || m_Data.m_NbHealingParticles == 0 || enemy.IsImmuneToColor(m_Data.GenericData.PowerColor))
            return;
        
        int ticksCount = 0;
        
        m_TicksCount.TryGetValue(aCharacter, out ticksCount);
        
        ticksCount ++;
        // Example: with m_HitPerHealParticle 2, hits give counts 1, 0, 1, 0, so every second hit
        // throws particles.
        ticksCount %= m_Data.m_HitPerHealParticle;
        m_TicksCount[aCharacter] = ticksCount;
        if (ticksCount != 0)
            return;

        ThrowParticles(aCharacter);
    }

    private void ThrowParticles(CharacterController aCharacter)
    {
        Vector3 pos = aCharacter.transform.position;
        pos.y = 1;
        for (int i = 0; i < m_Data.m_NbHealingParticles; ++i)
        {
            PlayingFX vortexParticle = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FX_SpiritVortexHealingParticles, pos, Vector3.forward, 20, "Power");

            int damageInPoint = PowerUtil.GetDamage(m_Data.m_HitFlatBaseDamage, m_Data.m_HitAttackPowerPercent, m_Data.GenericData.PowerColor);

            float effect = PowerUtil.GetEffect(m_Data.m_HealPercentage, m_Data.GenericData.PowerColor);

            // Example: damage 100 and effect 0.2 over 2 particles give 10 each; a share of 0
            // becomes 1 so each particle heals something.
            int healInPoint = (int) (damageInPoint * effect) / m_Data.m_NbHealingParticles;
            if (healInPoint == 0)
                healInPoint = 1;

            var healData = new HealEffectData(healInPoint)
            {
                m_PowerElement = m_Data.GenericData.m_PowerElement,
                m_PowerColor = m_Data.GenericData.PowerColor,
                m_WantSFX = true,
                m_SFX = SPIRIT_VORTEX_HEAL_SFX
            };

            FollowParticle.Param param = new FollowParticle.Param(){
                m_StartingPoint = aCharacter.Position,
                m_TargetToHeal = m_Caster,
                m_Target = m_Caster.VisualTransform,
                m_HealData = healData
            };
            // Each particle starts at the hit enemy and follows the caster's visual transform,
            // carrying the heal for the caster.
            vortexParticle.GetComponent<FollowParticle>().Init(param, vortexParticle);

            m_HealParticles.Add(vortexParticle.gameObject);
            m_HealParticleFXs.Add(vortexParticle);
        }
    }

    public override void PowerDone(bool aIsCanceled)
    {
        if (aIsCanceled)
        {
            foreach (PlayingFX p in m_HealParticleFXs)
            {
                p.AddToPool();
            }
        }
        else
        {
            foreach (PlayingFX p in m_HealParticleFXs)
            {
                // On a normal end, inactive effects are skipped and active ones fade over
                // m_WaitingTimeFadeParticules before pooling.
                if(p.isActiveAndEnabled)
                    p.FadeAndAddToPool(m_Data.m_WaitingTimeFadeParticules);
            }
        }
        m_HealParticleFXs.Clear();
        
        base.PowerDone(aIsCanceled);
    }
}
