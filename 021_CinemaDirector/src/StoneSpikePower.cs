/*
 * Drops a stone spike effect on the nearest enemy, or ahead of the caster inside the arena, and
 * hands it what it needs to hit. Cast stores the typed data and passes UnleashPower to the caster
 * as a callback. UnleashPower plays a coloured activation effect at the weapon's ground point and
 * spawns the spike effect. It then moves the spike with GetSpawnPos, plays the crack sound there,
 * and calls StoneSpikeSpikes.Init with a new HitData, the radius and the knock-back force; that
 * component deals the damage. ManagePowerDone only stops this power's coroutines.
 */
using UnityEngine;
using BelmeZa;

//=========================================================================================
public class StoneSpikePower : Power
{
    //=========================================================================================
    const string CRACK_SFX = "Crack_SFX";
    const string SHATTER_SFX = "Shatter_SFX";
    const string GROUND_HIT_SFX = "GroundHit_SFX";

    const float ACTIVATION_FX_DURATION = 2f;

    //=========================================================================================

    private StoneSpikeData m_TypedPowerData;
    private PlayingFX m_StoneSpikeFX;

    //=========================================================================================
    public StoneSpikePower()
    {

    }

    //=========================================================================================
    public override void Cast()
    {
        m_TypedPowerData = (StoneSpikeData)mPowerData.SpecificData;

        mCaster.CastPower(mPowerData.PowerID, () =>
        {
            UnleashPower();
        });
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        Vector3 weaponPos = mCaster.GetWeaponBone().position;
        // Flattening y places the activation effect on the ground below the weapon.
        weaponPos.y = 0f;
        var activationFXAux = this.PlayPowerFX(m_TypedPowerData.m_ActivationFX, weaponPos, Vector3.zero, ACTIVATION_FX_DURATION, -1f, false);
        activationFXAux.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.m_ActivationFXColor);

        // The spike effect lives for the power duration plus the fade time; the duration alone is
        // also passed as the next argument.
        float fxTime = this.GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules;
        // m_StoneSpikeFX must exist before GetSpawnPos runs, because the arena fallback reads its
        // collider.
        m_StoneSpikeFX = this.PlayPowerFX(m_TypedPowerData.m_StoneSpikes,
                                          mCaster.transform.position,
                                          Vector3.zero,
                                          fxTime,
                                          this.GetDuration(),
                                          false
        );
        

        // spawn on the closest enemy, if no enemies, in front of the caster inside the arena
        m_StoneSpikeFX.transform.position = GetSpawnPos();
        // GetSpawnPos is evaluated a second time for the sound instead of reusing the effect's
        // position.
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(CRACK_SFX, GetSpawnPos());

        StoneSpikeSpikes _spikes = m_StoneSpikeFX.GetComponentInChildren<StoneSpikeSpikes>();
        _spikes.Init(CreateHitData(), m_TypedPowerData.m_Radius, m_TypedPowerData.m_KnockBackForce);
    }

    private HitData CreateHitData()
    {
        // A new HitData is built per cast, carrying the flat damage, element, colour and attack
        // percent.
        HitData hitData = new HitData(m_TypedPowerData.m_FlatBaseDmg, mCaster, mPowerData.m_PowerElement);
        hitData.PowerColor = mPowerData.PowerColor;
        hitData.AttackPowerPercent = m_TypedPowerData.m_DamgePercent;
        return hitData;
    }

    private Vector3 GetSpawnPos()
    {
        Vector3 ret = Vector3.zero;
        // When no enemy is found, the fallback below is used.
        CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position, null, true);
        if (closestEnemy != null)
        {
            ret = closestEnemy.transform.position;
        } else
        {
            // Takes a point m_SpawnDistance ahead of the caster, e.g. 5 units along its forward,
            // then moves it to the nearest arena position that fits the spike's collider.
            Vector3 pos = mCaster.transform.position + (mCaster.transform.forward * m_TypedPowerData.m_SpawnDistance);
            ret = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(m_StoneSpikeFX.GetComponentInChildren<Collider>(), pos, 0);
        }

        return ret;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
    }
}
