/*
 * Sends a wave across the field that catches enemies, spins them, and hits them all when it stops.
 * UnleashPower plays a tinted activation FX on the caster and starts WaitActivate, which calls
 * CreateWave after m_WaveDelay. CreateWave picks a side from the caster's position relative to the
 * combat camera and raycasts screen ratios onto the ground for the start and end points. It then
 * starts MoveWave, which slides the wave and its trail between them. Touched enemies are twirled
 * and parented to the wave; MovingWaveStopped detaches, releases and damages them. ManagePowerDone
 * releases them without damage.
 */
using System.Collections.Generic;
using System.Collections;

using BelmeZa;
using UnityEngine;

public class WaterWallPower : Power
{
    private const string TWIRL_ID = "Twirl";
    private const string WAIT_ACTIVATE_ID = "WaitActivate";
    private const string MOVE_WAVE_ID = "MoveWave";
    private const float RAYCAST_DISTANCE = 100f;
    private const float RAYCAST_Y_RATIO = 0.5f;
    /// <summary>
    /// Set in Cast and read by every later step.
    /// </summary>
    private WaterWallData mTypedPowerData;

    private WaterWallHitzone m_Hitzone;

    private PlayingFX m_ActivateFx;
    private PlayingFX m_WaveFx;
    private PlayingFX m_WaveCrashFx;
    private PlayingFX m_TrailFx;

    /// <summary>
    /// Set by CreateWave and read each frame by MoveWave as the lerp target.
    /// </summary>
    private Vector3 m_WaveEndingPosition;

    /// <summary>
    /// The first screen camera of the combat HUD; its pixel size scales the screen ratios in
    /// GetWorldPositionByRatio.
    /// </summary>
    private Camera m_HudCamera;

    private AudioObject m_LoopingSfx;


    /// <summary>
    /// Trail yaw for a wave travelling from the left side, versus the right side below.
    /// </summary>
    private readonly Vector3 WAVE_LEFT_ORIENT = new Vector3(0f, -90f, 0f);

    private readonly Vector3 WAVE_RIGHT_ORIENT = new Vector3(0f, 90f, 0f);

    /// <summary>
    /// Enemies currently caught by the wave; it also stops one enemy from being caught twice. It is
    /// set to null once the wave resolves, which tells ManagePowerDone there is nothing left to
    /// release.
    /// </summary>
    private List<CharacterController> m_EnemyList;

    /// <summary>
    /// Starts at the tween duration, and MoveWave subtracts each frame's time, so an enemy caught
    /// later gets a shorter twirl that ends about when the wave stops. Example: with 2 s of travel,
    /// an enemy caught 0.5 s in twirls for about 1.5 s.
    /// </summary>
    private float m_TwirlBehaviorDuration;

    //========================================================================//

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as WaterWallData;
        mCaster.CastPower(mPowerData.PowerID, () => { UnleashPower(); }, null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_TwirlBehaviorDuration = mTypedPowerData.m_WaveTweenDuration;

        m_HudCamera = MonoSingleton<CombatManager>.Instance.CombatHUD.m_ScreenCameras[0];

        m_EnemyList = new List<CharacterController>();

        CreateActivateFx();

        StopCoroutine(WAIT_ACTIVATE_ID);
        StartCoroutine(WAIT_ACTIVATE_ID);
    }

    //========================================================================//

    private void CreateActivateFx()
    {
        m_ActivateFx = PlayPowerFX(mTypedPowerData.m_ActivateFx, mCaster.transform.position, Vector3.zero, mTypedPowerData.m_ActivateDuration);

        // Tints the activation FX with m_ActivateFxColor, then parents it to the caster while
        // keeping its world position.
        m_ActivateFx.GetComponent<FXStartColor>().SetColor(mTypedPowerData.m_ActivateFxColor);
        m_ActivateFx.transform.SetParent(mCaster.transform, true);
    }

    //========================================================================//

    private IEnumerator WaitActivate()
    {
        float time = 0f;
        // Uses <= so the wave never starts before m_WaveDelay has fully passed.
        while (time <= mTypedPowerData.m_WaveDelay)
        {
            time += Time.deltaTime;
            yield return 0;
        }
        CreateWave();
    }

    //========================================================================//

    private Vector3 GetWorldPositionByRatio(Vector2 a_Ratio)
    {
        // Ratios are multiplied by the HUD camera's pixel size to get a screen point, and the ray
        // is cast through the combat camera. Example: ratio (0.75, 0.5) on a 1920×1080 screen
        // gives pixel (1440, 540).
        Ray lRay = MonoSingleton<CombatManager>.Instance.GetCamera.ScreenPointToRay(new Vector3(m_HudCamera.pixelWidth * a_Ratio.x, m_HudCamera.pixelHeight * a_Ratio.y, 0.0f));
        RaycastHit hit;
        // Only the terrain mask, layer 10, is hit; on a miss, hit.point stays at its default of
        // zero.
        Physics.Raycast(lRay,out hit,RAYCAST_DISTANCE,(int)LayerMaskConstants.GROUND);

        return hit.point;
    }

    //========================================================================//

    private void CreateWave()
    {
        // A caster at or to the right of the camera's x uses the left start and end ratios,
        // otherwise the right ones; y is always mid-screen.
        bool lIsLeft = mCaster.transform.position.x >= MonoSingleton<CombatManager>.Instance.GetCamera.transform.position.x ? true : false;
        Vector3 lWaveStartingPosition = GetWorldPositionByRatio(new Vector2(lIsLeft ? mTypedPowerData.m_LeftStartingPoint : mTypedPowerData.m_RightStartingPoint, RAYCAST_Y_RATIO));
        m_WaveEndingPosition = GetWorldPositionByRatio(new Vector2(lIsLeft ? mTypedPowerData.m_LeftEndingPoint : mTypedPowerData.m_RightEndingPoint, RAYCAST_Y_RATIO));

        Quaternion lTrailRotation;
        lTrailRotation = new Quaternion();
        lTrailRotation.eulerAngles = lIsLeft ? WAVE_LEFT_ORIENT : WAVE_RIGHT_ORIENT;

        m_WaveFx = PlayPowerFX(mTypedPowerData.m_WaveFx, lWaveStartingPosition, Vector3.forward, 0f, -1, false);
        // Facing the end point makes the wave's forward axis its travel direction, which
        // MovingWaveStopped later uses to aim the crash.
        m_WaveFx.transform.LookAt(m_WaveEndingPosition);

        m_Hitzone = m_WaveFx.gameObject.GetComponent<WaterWallHitzone>();
        // The hitzone leaves the pool with collisions off; they are switched on only after the
        // handler is attached.
        m_Hitzone.m_CollisionSampler.OnCollisionStart += OnCollisionStart;
        m_Hitzone.IsColliderEnabled(true);

        m_LoopingSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(mTypedPowerData.m_LoopingSfxLinkage, m_WaveFx.transform);
        if (m_LoopingSfx != null)
        {
            // Nulls the field when the loop finishes, so MovingWaveStopped does not stop a
            // finished sound.
            m_LoopingSfx.SetPlayingCompleteCallback((aAudioObject) => m_LoopingSfx = null);
        }

        // The trail lives for the power's duration plus the particle fade time, so its particles
        // can fade after the movement ends.
        m_TrailFx = PlayPowerFX(mTypedPowerData.m_WaveTrailFx, m_WaveFx.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
        m_TrailFx.transform.rotation = lTrailRotation;

        StopCoroutine(MOVE_WAVE_ID);
        StartCoroutine(MoveWave(lTrailRotation));
    }

    //========================================================================//

    private void OnCollisionStart(GameObject a_EnemyGameObject)
    {
        // Objects without a CharacterController are ignored.
        CharacterController lEnemy = a_EnemyGameObject.GetComponent<CharacterController>();
        if (lEnemy == null)
        {
            return;
        }

        if (!m_EnemyList.Contains(lEnemy))
        {
            CrowdControlledInfo lCrowCtrlInfo = new CrowdControlledInfo(
                TWIRL_ID,
                typeof(TwirlBehaviour),
                ECrowdControlPriority.BLIND,
                mPowerData.PowerColor,
                new Vector3(360,0,0),
                m_TwirlBehaviorDuration,
                3);

            // An enemy is recorded and parented only when the crowd control is accepted, so
            // refused enemies are neither carried nor hit.
            if (lEnemy.GetCrowdControlled(lCrowCtrlInfo))
            {
                m_EnemyList.Add(lEnemy);
                // Parenting with world position kept makes the enemy travel with the wave from
                // where it was touched.
                a_EnemyGameObject.transform.SetParent(m_WaveFx.transform, true);
            }
        }
    }

    //========================================================================//

    private IEnumerator MoveWave(Quaternion a_Rotation)
    {
        Vector3 lStartingPosition = m_WaveFx.transform.position;
        Vector3 lNewPosition = lStartingPosition;

        float lTime = 0f;
        float lRatio = 0f;

        while (lTime <= mTypedPowerData.m_WaveTweenDuration)
        {
            float lDeltaTime = Time.deltaTime;
            lTime += lDeltaTime;
            m_TwirlBehaviorDuration -= lDeltaTime;
            lRatio = lTime / mTypedPowerData.m_WaveTweenDuration;
            // Clamping makes the last frame land exactly on the end point even when lTime
            // overshoots. Example: with a 2 s tween and lTime reaching 2.01, the ratio is 1 and
            // the loop then exits.
            lRatio = lRatio <= 1 ? lRatio : 1;
            lNewPosition = Vector3.Lerp(lStartingPosition, m_WaveEndingPosition, lRatio);

            m_WaveFx.transform.position = lNewPosition;
            m_TrailFx.transform.position = lNewPosition;

            yield return 0;
        }
        // Passes the last position so the crash spawns where the wave stopped.
        MovingWaveStopped(lNewPosition,a_Rotation);
    }

    //========================================================================//

    private void MovingWaveStopped(Vector3 a_NewPosition, Quaternion a_Rotation)
    {
        // Unhooked first so no enemy is caught while the wave is torn down.
        m_Hitzone.m_CollisionSampler.OnCollisionStart -= OnCollisionStart;

        if (m_LoopingSfx != null)
        {
            m_LoopingSfx.Stop();
            m_LoopingSfx = null;
        }
        if (m_EnemyList != null)
        {
            // Enemies are detached and released before the hit; the list is then cleared and
            // nulled so ManagePowerDone skips it.
            DetachEnemyFromParent();
            HitAllEnemy();
            m_EnemyList.Clear();
            m_EnemyList = null;
        }

        m_WaveCrashFx = PlayPowerFX(mTypedPowerData.m_WaveCrashFx, a_NewPosition, Vector3.forward, mTypedPowerData.m_WaveTweenDuration);
        // The crash is aimed along the wave's forward axis, which needs m_WaveFx before it returns
        // to the pool just below.
        m_WaveCrashFx.transform.LookAt(m_WaveFx.transform.position + (m_WaveFx.transform.forward * 10));

        if (m_WaveFx != null)
        {
            m_WaveFx.AddToPool();
            m_WaveFx = null;
        }

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(mTypedPowerData.m_CrashSfxLinkage, m_WaveCrashFx.transform);
    }

    //========================================================================//

    private void DetachEnemyFromParent()
    {
        if (m_EnemyList != null)
        {
            for (int i = m_EnemyList.Count, j = 0; j < i; j++)
            {
                // Null entries are skipped.
                if (m_EnemyList[j] != null)
                {
                    m_EnemyList[j].transform.parent = null;
                    m_EnemyList[j].ReleaseCrowdControl(TWIRL_ID);
                }
            }
        }
    }

    //========================================================================//

    private void HitAllEnemy()
    {
        // Only reached from MovingWaveStopped, while m_EnemyList is still non-null.
        for (int i = m_EnemyList.Count, j = 0; j < i; j++)
        {
            AddHit(m_EnemyList[j]);
        }
    }

    //========================================================================//

    private void AddHit(CharacterController a_CharacterController)
    {
        // Flat damage, with m_RatioDamage as the attack power percent, plus the power's colour and
        // element.
        HitData lHitData = new HitData(
            mTypedPowerData.m_FlatDamage,
            mCaster,
            mPowerData.m_PowerElement);

        lHitData.PowerColor = mPowerData.PowerColor;
        lHitData.AttackPowerPercent = mTypedPowerData.m_RatioDamage;

        a_CharacterController.ReceiveHit(lHitData);
    }

    //========================================================================//

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stops WaitActivate and MoveWave, so a cancelled wave never reaches MovingWaveStopped.
        StopAllCoroutines();
        if (m_Hitzone != null)
        {
            m_Hitzone.m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
        }

        // Enemies still caught are detached and released without damage.
        if (m_EnemyList != null)
        {
            DetachEnemyFromParent();
            m_EnemyList.Clear();
            m_EnemyList = null;
        }
    }
}
