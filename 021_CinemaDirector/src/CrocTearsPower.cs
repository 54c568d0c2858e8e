/*
 * Casts a hit-zone power. Once the caster's cast calls back, two effects play and the ground
 * strike is recolored. The hit zone component carried by the activation effect is then placed on
 * the nearest enemy, or ahead of the caster when there is none. When the power ends normally the
 * zone is told to disappear; on cancel the reference is only dropped.
 */
using UnityEngine;
using UnityEngine.UI;
using BelmeZa;

public class CrocTearsPower : Power 
{
    private CrocTearsHitzone m_CrocTearsHitzone = null;
    
    private CrocTearsData mTypedPowerData = null;

    private PlayingFX m_FX_Activate;
    private PlayingFX m_FX_GenericGroundStrike;

	public override void Cast()
    {
        // The typed data is cached here because UnleashPower and SpawnHitZone read it later; if
        // SpecificData is another type this stays null.
        mTypedPowerData = mPowerData.SpecificData as CrocTearsData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_FX_Activate = PlayPowerFX(mTypedPowerData.m_FX_Activate, Vector3.zero, Vector3.zero, 0f, -1f);
        m_FX_GenericGroundStrike = PlayPowerFX(mTypedPowerData.m_FX_GenericGroundStrike, Vector3.zero, Vector3.zero, 0f, -1f);
        m_FX_GenericGroundStrike.GetComponent<FXStartColor>().SetColor(mTypedPowerData.m_Color_GenericGroundStrike);

        m_CrocTearsHitzone = m_FX_Activate.GetComponent<CrocTearsHitzone>();
        SpawnHitZone();
    }

    private void SpawnHitZone()
    {
        Vector3 playerPosition = mCaster.transform.position;
        Vector3 spawnPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(m_CrocTearsHitzone.GetComponent<Collider>(), mCaster.transform.position + mCaster.transform.forward * mTypedPowerData.m_SpawningDistance);

        CharacterController enemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position);

        // The closest enemy's position wins; with no enemy the zone lands m_RaycastDistance in
        // front of the caster along its forward axis.
        if (enemy != null)
        {
            spawnPosition = enemy.transform.position;
        }
        else
        {
            spawnPosition = mCaster.transform.position + mCaster.transform.forward * mTypedPowerData.m_RaycastDistance;
        }

        spawnPosition.y += 0.1f;
        playerPosition.y += 0.1f;

        m_CrocTearsHitzone.Spawn(spawnPosition, playerPosition, mTypedPowerData, mCaster);
    }      

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (a_IsPowerCanceled && m_CrocTearsHitzone != null)
        {
            m_CrocTearsHitzone = null;
        }
        else if (m_CrocTearsHitzone != null)
        {
            m_CrocTearsHitzone.Disappear();
        }
    }
}
