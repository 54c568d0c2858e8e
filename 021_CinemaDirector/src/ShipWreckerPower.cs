/*
 * Spawns the anchor beside the screen on the side opposite the caster, aimed across toward them,
 * and plays its impact FX after the impact delay. UnleashPower chooses the side and spawn point by
 * raycasting from a screen ratio, then hands the data, direction and position to
 * ShipWreckerAnchor. SpawnFxs plays the timed impact and crack FX, and ManagePowerDone stops it.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class ShipWreckerPower : Power
{
    private const float RAYCAST_Y_RATIO = 0.5f;
    private const float RAYCAST_DISTANCE = 100f;
    private const float IMPACT_LIFETIME = 2f;

    private const string SPAWN_SFX = "Spawn_SFX";
    private const string IMPACT_SFX = "Impact_SFX";

    private ShipWreckerData m_TypedPowerData;
    private PlayingFX m_Anchor;
    private Vector3 m_SpawnPos;
    private Camera m_HudCamera;
    private Vector3 m_Rotation;


    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as ShipWreckerData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);

        m_TypedPowerData.m_Caster = mCaster;
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_HudCamera = CombatManager.Instance.CombatHUD.m_ScreenCameras[0];

        m_SpawnPos = GetSpawnPosition();
        // The raycast supplies x and y, but depth comes from the caster so the anchor travels in
        // the caster's plane.
        m_SpawnPos.z = mCaster.transform.position.z;
        m_Anchor = PlayPowerFX(m_TypedPowerData.m_AnchorFX, m_SpawnPos, m_Rotation, GetDuration());
        m_Anchor.GetComponent<ShipWreckerAnchor>().Init(m_TypedPowerData, m_Rotation, m_SpawnPos);

        GameAudioManager.Instance.Play3DSoundWithParent(SPAWN_SFX, m_Anchor.transform, 1f, IMPACT_LIFETIME);
        StartCoroutine(SpawnFxs());
    }

    #region Position-Related
    /**
     * @brief Gets the world position acording with the provided ratio
     * @param Vector2 const &a_Ratio X and Y ratios to check on the screen
     * @return Vector3 Hit Position if raycast has hit, Vector3.zero Otherwise
     */
    private Vector3 GetWorldPositionByRatio(Vector2 a_Ratio)
    {
        // Pixel coordinates come from the HUD camera's size, but the ray is cast from the combat
        // camera. If the ray hits nothing, the default RaycastHit gives Vector3.zero.
        Ray ray = CombatManager.Instance.GetCamera.ScreenPointToRay(new Vector3(m_HudCamera.pixelWidth * a_Ratio.x, m_HudCamera.pixelHeight * a_Ratio.y, 0.0f));

        RaycastHit raycastHit;
        Physics.Raycast(ray, out raycastHit, RAYCAST_DISTANCE, (int)LayerMaskConstants.POWERHUDCOL);

        return raycastHit.point;
    }

    private Vector3 GetSpawnPosition()
    {
        // A caster at or to the right of the camera's x gets the left ratio (-0.25 by default) and
        // direction Vector3.left. Otherwise the anchor gets the right ratio (1.25) and
        // Vector3.right. m_Rotation is set here as a side effect and is read later.
        bool isCasterOnRightSide = mCaster.transform.position.x >= CombatManager.Instance.GetCamera.transform.position.x;
        Vector3 spawnPosition = GetWorldPositionByRatio(
            new Vector2(
            (isCasterOnRightSide) ? m_TypedPowerData.m_LeftStartingPoint : m_TypedPowerData.m_RightStartingPoint,
            RAYCAST_Y_RATIO));
        m_Rotation = (isCasterOnRightSide) ? Vector3.left : Vector3.right;

        return spawnPosition;
    }
    #endregion

    /// <summary>
    /// Waits the same m_ImpactDelay the anchor uses before enabling its collider. The crack FX
    /// lasts the whole power, while the impact FX lasts only IMPACT_LIFETIME.
    /// </summary>
    private IEnumerator SpawnFxs()
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_ImpactDelay);
        GameAudioManager.Instance.Play3DSoundWithParent(IMPACT_SFX, m_Anchor.transform, 1f, GetDuration());
        PlayPowerFX(m_TypedPowerData.m_ImpactFX, m_SpawnPos, Vector3.zero, IMPACT_LIFETIME);
        PlayPowerFX(m_TypedPowerData.m_CrackFX, m_SpawnPos, m_Rotation, GetDuration());
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
    }
}
