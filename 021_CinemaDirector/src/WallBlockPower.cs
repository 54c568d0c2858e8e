/*
 * Raises a row of rock pillars across the current combat zone. Cast hands UnleashPower to the
 * caster as the callback, and UnleashPower plays the ground effect and sound. SpawnWallBlock then
 * measures the arena along z and centres a row of pillar-width blocks in it. For each block it
 * starts one coroutine that lifts it and one that plays its explosion after the power's duration.
 */
using UnityEngine;
using System.Collections;

public class WallBlockPower : Power
{
    public static float ARENA_MAX_SIZE = 100.0f;
    public static string ARENA_LIMIT_LAYER_NAME = "ArenaLimit";
    public static string WALL_BLOCK_HACK = "WallBlockHack";

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as WallBlockData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower ();
        m_Activate = PlayPowerFX(mTypedPowerData.m_ActivateFX,mCaster.transform.position,Vector3.zero, 2f);

        GameAudioManager.Instance.Play3DSound( mTypedPowerData.m_HitGroundSound,m_Activate.gameObject.transform.position );
        SpawnWallBlock();
    }

    private void SpawnWallBlock()
    {
        CombatZone currentCombatZone = EnemySpawnManager.Instance.GetCurrentCombatZone();
        // Falls back to the zone index stored by the previous cast when the spawn manager reports
        // no current zone.
        if (currentCombatZone == null)
        {
            currentCombatZone = CombatManager.Instance.GetCombatZoneAtIndex(m_CurrentCombatZoneIndex);
        }
        m_CurrentCombatZoneIndex = CombatManager.Instance.GetCombatZoneIndex(currentCombatZone);
        Vector3 combatZonePosition = currentCombatZone.m_Center.position;
        RaycastHit hit;
        int factoryID = LayerMask.NameToLayer(ARENA_LIMIT_LAYER_NAME);
        int wallBlockHackID = LayerMask.NameToLayer(WALL_BLOCK_HACK);
        // Rays cast forward and backward along z from the zone centre, up to ARENA_MAX_SIZE,
        // against the arena-limit and wall layers give the arena's span.
        Physics.Raycast(combatZonePosition, Vector3.forward, out hit, ARENA_MAX_SIZE, (1 << factoryID) | (1 << wallBlockHackID));
        float distance = hit.distance;

        Physics.Raycast(combatZonePosition, -Vector3.forward, out hit, ARENA_MAX_SIZE, (1 << factoryID) | (1 << wallBlockHackID));

        float distance2 = hit.distance;
        float totalDistance = distance + distance2;
        // Holds the z midpoint of the span: hits at z 12 and -8 give a total of 20, and -8 + 10 =
        // 2.
        float factoryPosX = hit.point.z + totalDistance / 2;
        combatZonePosition = new Vector3(combatZonePosition.x, combatZonePosition.y, factoryPosX);
    
        // With a total of 20 and width 4.77, four pillars fit. The offset 4*4.77/2 - 4.77/2 =
        // 7.155 places the first at z -5.155, so the row at -5.155, -0.385, 4.385 and 9.155 is
        // centred on 2.
        int numberWallBlock = Mathf.FloorToInt(totalDistance / mTypedPowerData.m_PillarWidth);

        float offsetNbBlock = numberWallBlock * mTypedPowerData.m_PillarWidth / 2 - mTypedPowerData.m_PillarWidth / 2;
        combatZonePosition += new Vector3(0, 0, -offsetNbBlock);

        for (int i = 0; i < numberWallBlock; ++i)
        {
            PlayPowerFX(mTypedPowerData.m_PilarEffectFX, combatZonePosition, Vector3.zero, GetDuration());
            m_Rock = PlayPowerFX(mTypedPowerData.m_RockFX, combatZonePosition, Vector3.zero, GetDuration());
            StartCoroutine(RaiseRock(m_Rock));
            StartCoroutine(Explode(m_Rock));
            combatZonePosition += new Vector3(0, 0, mTypedPowerData.m_PillarWidth);
        }
    }

    private IEnumerator RaiseRock(PlayingFX wallFX)
    {
        yield return new WaitForSeconds(1f);
        GameAudioManager.Instance.Play3DSound( mTypedPowerData.m_RaiseSound,wallFX.transform.position );
        Vector3 originalPosition = wallFX.transform.position;
        Vector3 targetPosition = wallFX.transform.position + new Vector3(0, mTypedPowerData.m_PillarHeight, 0);
        float step = 0.0f;

        while (wallFX.transform.position.y < targetPosition.y)
        {
            wallFX.transform.position = Vector3.Lerp(originalPosition, targetPosition, step);
            // Each fixed update advances the lerp by 1/(raise time * 30), so the default 2 seconds
            // takes 60 fixed updates. Lerp clamps at the target height, which ends the loop.
            step += 1.0f / (mTypedPowerData.m_PillarRaiseTimeSeconds * 30.0f);
            yield return new WaitForFixedUpdate();
        }
    }

    private IEnumerator Explode(PlayingFX wallFX)
    {
        yield return new WaitForSeconds(GetDuration());
        PlayingFX explode = PlayPowerFX(mTypedPowerData.m_ExplodeFX, wallFX.transform.position, Vector3.zero, mTypedPowerData.m_ExplodeDuration);
        GameAudioManager.Instance.Play3DSound( mTypedPowerData.m_ExplodeSound,explode.transform.position );
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
    }

    private WallBlockData mTypedPowerData;

    private PlayingFX m_Activate;

    private PlayingFX m_Rock;

    private int m_CurrentCombatZoneIndex;
}
