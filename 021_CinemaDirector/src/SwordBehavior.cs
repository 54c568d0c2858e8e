/*
 * Spawns a ring of sword projectiles around the behaviour's position when its effects activate.
 * InitialisePhase must run first: it casts the phase data, writes the caster into that shared
 * data, and builds the one HitData that every sword receives. ActivateEffects then places the
 * swords evenly on a circle and hands each one its outward direction, hit data and caster
 * transform. Each sword handles its own flight and return.
 */
using UnityEngine;
using BelmeZa;

public class SwordBehavior : ComboPowerBehavior
{
    #region private attributes
    const string APPEAR_SFX = "SwordBehavior_Appear";
    const float FADE_TIME = 3f;
    private SwordBehaviorData m_TypedData = null;
    private HitData m_HitData = null;
    #endregion

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        m_TypedData = aPhaseData as SwordBehaviorData;

        // Each sword copies this caster into its damage-over-time data, so it must be set before
        // any sword is spawned.
        m_TypedData.m_Caster = m_Caster;

        this.m_HitData = new HitData(m_TypedData.m_FlatDamage, this.m_Caster, this.m_PowerData.m_PowerElement)
        {
            AttackPowerPercent = this.m_TypedData.m_AttackPowerPercent,
            PowerColor = this.m_PowerData.PowerColor,
            IsCrit = true,
        };
    }

    #region spawn swords
	void SpawnSwords()
    {
        GameAudioManager.Instance.Play3DSound(APPEAR_SFX, this.transform.position);

        // Angle step in radians between swords, for example 2π/4 gives 90°, placing four swords at
        // +x, +z, -x and -z.
        float angle = Mathf.PI * 2 / m_TypedData.m_NbOfSwords;

        for (int i = 0; i < m_TypedData.m_NbOfSwords; ++i)
        {
            Vector3 spawnDirection = new Vector3(Mathf.Cos(angle * i), 0, Mathf.Sin(angle * i));

            // Scales the unit direction to the ring radius, for example 2 units by default.
            spawnDirection *= m_TypedData.m_SpawnRadius;

            spawnDirection += this.transform.position;

            PlayingFX lFX = PlayComboFX(this.m_TypedData.m_SwordFX, spawnDirection, Vector3.zero, m_RemainingTime + FADE_TIME, m_RemainingTime);
            // The direction is the offset from the centre to the FX and is not normalised, so its
            // length scales the impulse in Init. With radius 2 and speed 30 the impulse is 60.
            lFX.GetComponent<SwordBehaviorSword>().Init(m_TypedData, lFX.transform.position - this.transform.position, m_HitData, this.m_Caster.transform, m_PowerData);
        }
    }
	#endregion

	public override void ActivateEffects()
    {
        SpawnSwords();
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
    }

}
