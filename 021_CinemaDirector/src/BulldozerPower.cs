/*
 * Drives a bulldozer FX across the arena from one side of the screen, hitting and knocking back
 * each enemy once. UnleashPower builds the hit data, plays the horn and casting FX, picks a ground
 * spawn point from screen ratios, spawns the bulldozer far away and starts WaitAndActivateBull.
 * That coroutine moves the bulldozer into place a frame later, shakes the camera and starts the
 * loop sound; it then enables hits and, after a further delay, arena limit detection. Touching an
 * arena limit ends the power one second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class BulldozerPower : Power
{
    private const string HORN_SFX = "Bulldozer_Horn";

    private const string LOOP_SFX = "Bulldozer_Loop";

    private const string CC_ID = "BULLDOZER_CC";

    private const float LIMIT_DETECTION_DELAY = 0.5f;

    private const int NB_OF_REVOLUTIONS = 4;

    private const float RAYCAST_Y_RATIO = 0.5f;

    private const float RAYCAST_DISTANCE = 100f;

    private const int GROUND_LAYER_MASK = 1024;

    /// <summary>
    /// Cleared on the first arena limit hit, so the cancel coroutine starts only once.
    /// </summary>
    private bool m_CanPickUpEnemies;

    /// <summary>
    /// Stays false until LIMIT_DETECTION_DELAY after collisions are enabled, so limit hits right
    /// after the bulldozer appears are ignored.
    /// </summary>
    private bool m_CanDetectLimit;

    private BulldozerData m_PowerData;

    private Camera m_HudCamera;

    private Vector3 m_Rotation;

    private List<CharacterController> m_EnemyList;

    private CollisionSampler m_Sampler;

    private PlayingFX m_BulldozerFX;

    private HitData m_HitData;

    private Animator m_Animator;

    private Vector3 m_SpawnPos;

    private CombatCamera m_Cam;

    private AudioObject m_LoopSFX;
    private ParticleSystem[] m_ParticleSystems;

    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as BulldozerData;

        mCaster.CastPower(
            mPowerData.PowerID,
            UnleashPower,
            null
        );
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_CanPickUpEnemies = true;
        m_CanDetectLimit = false;

        m_Cam = BelmeZa.MonoSingleton<CombatManager>.Instance.GetCombatCamera;
        m_ParticleSystems = new ParticleSystem[2];

        m_EnemyList = new List<CharacterController>();
        m_HudCamera = BelmeZa.MonoSingleton<CombatManager>.Instance.CombatHUD.m_ScreenCameras[0];

        m_HitData = new HitData(m_PowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            PowerColor = mPowerData.PowerColor,
            AttackPowerPercent = m_PowerData.m_AttackPower,
            HitFX = m_PowerData.m_HitFX,
            HitFXColors = m_PowerData.m_PowerColors,
            FxPoolName = "Power"
        };

		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(HORN_SFX);
        PlayingFX castFX = PlayPowerFX(m_PowerData.m_CastingFX,
                                       mCaster.Position,
                                       Vector3.zero,
                                       GetDuration() + m_PowerData.m_WaitingTimeFadeParticules,
                                       GetDuration(),
                                       false);


        castFX.SetFxColor(m_PowerData.m_PowerColors);
        castFX.transform.SetParent(mCaster.transform);
        m_SpawnPos = GetSpawnPosition();

        // Spawned at a far-off point, then moved to m_SpawnPos one frame later in
        // WaitAndActivateBull, after its particle systems are stopped.
        m_BulldozerFX = PlayPowerFX(m_PowerData.m_BullDozerFX, 
            new Vector3(1000, 1000, 1000), 
            m_Rotation, 
            GetDuration(), 
            -1,
            false);

        // Relies on the prefab's FXReference holding the sampler in script slot 0, the animator on
        // child 1 and the two particle systems on children 2 and 3.
        FXReference fxRef = m_BulldozerFX.GetComponent<FXReference>();
        m_Sampler = fxRef.GetSpecificScript(0) as CollisionSampler;
        m_Animator = fxRef.GetSpecificChild(1).GetComponent<Animator>();
        m_Animator.enabled = true;
        m_ParticleSystems[0] = fxRef.GetSpecificChild(2).GetComponent<ParticleSystem>();
        m_ParticleSystems[1] = fxRef.GetSpecificChild(3).GetComponent<ParticleSystem>();

        StartCoroutine("WaitAndActivateBull");
    }

    private IEnumerator WaitAndCancelPower()
    {
        yield return new WaitForSeconds(1);

        BelmeZa.MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    private IEnumerator WaitAndActivateBull()
    {
        for(int i = 0; i < m_ParticleSystems.Length; i++)
        {
            m_ParticleSystems[i].Stop();
        }

        yield return null;

        m_BulldozerFX.transform.position = m_SpawnPos;

        if (m_Cam != null)
        {
            m_Cam.AddCameraShake(m_PowerData.m_CameraShake);
        }
        m_LoopSFX = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX, m_BulldozerFX.transform);

        if (m_LoopSFX != null)
        {
            m_LoopSFX.SetPlayingCompleteCallback(delegate (BelmeZa.IAudioObject aAudioObject)
              {
                  m_LoopSFX = null;//Clearing the reference because it was destructed by the audio system
              }
            );
        }
        yield return new WaitForSeconds(m_PowerData.m_ActivateCollisionDelay);

        m_Sampler.OnCollisionStart += OnCollisionStart;

        for(int i = 0; i < m_ParticleSystems.Length; i++)
        {
            m_ParticleSystems[i].Play();
        }

        yield return new WaitForSeconds(LIMIT_DETECTION_DELAY);

        m_CanDetectLimit = true;
    }

    /// <summary>
    /// Converts a screen ratio into HUD camera pixels, casts a ray from the combat camera through
    /// that point and returns the first hit in the ground mask within 100 units. For example, (0.2,
    /// 0.5) on a 1920 by 1080 view gives pixel (384, 540). If nothing is hit, the default zero
    /// vector is returned.
    /// </summary>
    private Vector3 GetWorldPositionByRatio(Vector2 aRatio)
    {
        // PowerPosition
        Ray ray = BelmeZa.MonoSingleton<CombatManager>.Instance.GetCamera
                 .ScreenPointToRay(
                 new Vector3(m_HudCamera.pixelWidth * aRatio.x,
                             m_HudCamera.pixelHeight * aRatio.y,
                             0
                             ));

        RaycastHit aHit;
        Physics.Raycast(ray, out aHit, RAYCAST_DISTANCE, GROUND_LAYER_MASK);

        return aHit.point;
    }

    private Vector3 GetSpawnPosition()
    {
        // The caster counts as on the left when its x is at or past the camera's x; that case uses
        // the left starting ratio and a forward direction. Otherwise the right ratio and a
        // backward direction are used.
        bool isCharacterInLeftScreen = mCaster.transform.position.x >=
                                       BelmeZa.MonoSingleton<CombatManager>.Instance.GetCamera.transform.position.x;

        float xPos = (isCharacterInLeftScreen) ? m_PowerData.m_LeftStartingPoint : m_PowerData.m_RightStartingPoint;

        Vector3 aPos = GetWorldPositionByRatio(new Vector2(xPos, RAYCAST_Y_RATIO));

        m_Rotation = (isCharacterInLeftScreen) ? Vector3.forward : Vector3.back;

        return aPos;
    }

    private void OnCollisionStart(GameObject aOther)
    {
        // Only the first limit hit after detection is enabled starts the delayed cancel. Later
        // limit hits fall through to the enemy branch, where an object with no enemy controller is
        // ignored.
        if (m_CanDetectLimit &&
            aOther.layer == LayerConstants.ARENA_LIMIT &&
            m_CanPickUpEnemies)
        {
            m_CanPickUpEnemies = false;

            StartCoroutine("WaitAndCancelPower");
        }
        else
        {
            EnemyController aEnemy = aOther.GetComponent<CharacterController>() as EnemyController;

            // Each enemy is hit at most once per cast, and enemies immune to the power colour are
            // skipped.
            if (aEnemy != null &&
                !aEnemy.IsImmuneToColor(mPowerData.PowerColor) &&
                !m_EnemyList.Contains(aEnemy))
            {
                m_EnemyList.Add(aEnemy);

                aEnemy.ReceiveHit(m_HitData);

                // The push is the offset from the sampler with y replaced by the knock-back
                // height. For example, offset (3, 0.2, 4) and height 1 give (3, 1, 4), which
                // normalises to about (0.59, 0.20, 0.78).
                Vector3 aDirection = aEnemy.Position - m_Sampler.transform.position;
                aDirection.y = m_PowerData.m_KnockBackHeight;
                aDirection.Normalize();

                aEnemy.KnockBack(aDirection, m_PowerData.m_KnockBackStrenght);
            }
        }

    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_Animator != null)
        {
            m_Animator.enabled = false;
        }

       // Stops every coroutine started here, including a pending WaitAndActivateBull or
       // WaitAndCancelPower.
       StopAllCoroutines();

        if (m_Sampler != null)
        {
            m_Sampler.OnCollisionStart -= OnCollisionStart;
        }

        if (m_EnemyList != null)
        {
            m_EnemyList.Clear();
        }

        if (m_LoopSFX != null)
        {
            m_LoopSFX.Stop( a_IsPowerCanceled ? 0.0f : 1.0f ); 
        }

        if (a_IsPowerCanceled && m_Cam != null)
        {
            m_Cam.StopCamShake();
        }
    }
}
