/*
 * Runs a timed power that pulls targetable enemies toward a point above the combat zone, then
 * damages and knocks upward those standing inside a triangle. Cast hands UnleashPower to the
 * caster as a callback. UnleashPower places the pull anchor, builds the pull template and hit
 * data, and starts the aura. From there, named coroutines chain the stages: WaitForAuraFx leads to
 * AddActivateFx, which turns on pulling in Update, and WaitForChargeFx later stops pulling,
 * releases the pulls and explodes. m_EnemyList records pulled enemies, and m_HasExploded tells
 * ManagePowerDone whether the explosion already ran.
 */
using System.Collections.Generic;
using System.Collections;
using ObreVik;
using BelmeZa;
using UnityEngine;

public class AlgebraGamblePower : Power
{
    // --Constants--
    private const string PULL_CC = "ALGEBRA_GAMBLE_PULL";
    /// <summary>
    /// Six ground probes are cast around the anchor position; SearchHighestY shows the angles they
    /// land on.
    /// </summary>
    private const int RAYCAST_COUNT = 6;
    private const int COMPLETE_REVOLUTION = 360;
    /// <summary>
    /// Used both as the ray length in SearchHighestY and as the distance for the screen-center
    /// fallback in AddTransform.
    /// </summary>
    private const float RAYCAST_MAX_DISTANCE = 100;
    private const float RAYCAST_ANGLE_DISTANCE = 5.0f;
    private const float Y_OFFSET = 0.1f;
    /// <summary>
    /// Shader value for fully hidden: ActivateFxLoop lerps from this to
    /// ACTIVATE_FX_RENDER_ENDING_VALUE, and ManagePowerDone restores it.
    /// </summary>
    private const float ACTIVATE_FX_RENDER_STARTING_VALUE = -1.0f;
    private const float ACTIVATE_FX_RENDER_ENDING_VALUE = 0.0f;
    private const string ACTIVATE_FX_RENDER_ID = "_Power";
    /// <summary>
    /// Coroutine names: they are started and stopped by string, so each Stop call can end a running
    /// instance before a new one starts.
    /// </summary>
    private const string ACTIVATE_FX_LOOP_COROUTINE = "ActivateFxLoop";
    private const string WAIT_FOR_AURA_FX = "WaitForAuraFx";
    private const string WAIT_FOR_CHARGE_FX = "WaitForChargeFx";

    // --Variables--
    private AlgebraGambleData m_TypedPowerData;

    // Pulling transform
    private Transform m_MiddleOfScreen;

    // Cached cc. each enemy have a copied cc
    private CrowdControlledInfo m_PullCCInfo;

    // Cached triangle. Used for the visuals and detecting enemies inside
    private AlgebraGambleTriangle m_Triangle;

    // Enemy cache. Used when releasing the cc on the power end
    private List<CharacterController> m_EnemyList; 

    // Hitdata for damaging enemies
    private HitData m_HitData;

    // For lerp shader rendering
    private Renderer m_ActivateFxRenderer;

    // For update bypassing
    private bool m_IsUpdating;

    // For manage cancel when power exploded by its own
    private bool m_HasExploded;

    // --Methods--
    public override void Cast()
    {
        // The as cast yields null if the data is not an AlgebraGambleData, and every later stage
        // reads m_TypedPowerData without a check.
        m_TypedPowerData = mPowerData.SpecificData as AlgebraGambleData;
        // UnleashPower is only passed as a callback here; the caster decides when it runs.
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);

        // Pulling stays off until AddActivateFx sets this, so Update returns early before then.
        m_IsUpdating = false;

        // A fresh list per cast: Update adds to it and ReleaseAllPullCC empties it.
        m_EnemyList = new List<CharacterController>();
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Reset per unleash, so a cancel before this cast's explosion still gets the knock-back in
        // ManagePowerDone.
        m_HasExploded = false;

        // Must run before the pull template is built, since the template's drag source is
        // m_MiddleOfScreen.
        AddTransform();

        // Cache the cc
        m_PullCCInfo = new CrowdControlledInfo(PULL_CC,
                                               typeof(DraggedBehavior),
                                               ECrowdControlPriority.MAGNETIZED,
                                               mPowerData.PowerColor,
                                               new DraggedBehavior.Params(m_TypedPowerData.m_DragParameters)
                                               {
                                                   m_DragSource = m_MiddleOfScreen,// Destination is the middle of the screen
                                                   GetDragRemainingTime = GetVortexRemainingTime
                                               });

        // Cache the HitData. Damage amount in this power is constant
        m_HitData = new HitData(m_TypedPowerData.m_FlatDamage,
                                null,
                                mPowerData.m_PowerElement)
                                {
                                    AttackPowerPercent = m_TypedPowerData.m_DamagePower,
                                    PowerColor = mPowerData.PowerColor
                                };

        // Starts the timed chain; everything after this point is driven by coroutines.
        AddAuraFx();
    }

    /// <summary>
    /// Each frame while pulling is on, candidates come from FilterExceptions against m_EnemyList,
    /// the enemies already pulled, and every enemy pulled here is then recorded there, so an enemy
    /// that becomes targetable later is still pulled.
    /// </summary>
    private void Update()
    {
        // Update bypassing
        if (!m_IsUpdating)
        {
            return;
        }

        // Cache enemy list
        CharacterController[] l_Targetable = CombatEnemyUtil.FilterExceptions(CombatEnemyUtil.GetTargetableEnemyList(),
                                                                              m_EnemyList).ToArray();


        for (int i = 0; i < l_Targetable.Length; i++)
        {
            // Null and IsTargetable are checked again for each entry before the pull is applied.
            if(l_Targetable[i] != null && l_Targetable[i].IsTargetable())
            {
                ApplyPullCC(l_Targetable[i]);
                // Add enemy in the list
                m_EnemyList.Add(l_Targetable[i]);
            }
        }
    }

    private void ApplyPullCC(CharacterController a_Character)
    {
        // Each enemy gets its own copy built from the cached template, never m_PullCCInfo itself.
        a_Character.GetCrowdControlled(new CrowdControlledInfo(m_PullCCInfo));
    }

    /// <summary>
    /// Releases by the PULL_CC id on every recorded enemy, then clears the list, which makes the
    /// later check in ManagePowerDone skip a second release.
    /// </summary>
    private void ReleaseAllPullCC()
    {
        int l_Count = m_EnemyList.Count;
        // For each enemy cached
        for (int i = 0; i < l_Count; i++)
        {
            // Release the cc
            ReleasePullCC(m_EnemyList[i]);
        }

        // Empty the cache
        m_EnemyList.Clear();
    }

    private void ReleasePullCC(CharacterController a_Character)
    {
        a_Character.ReleaseCrowdControl(PULL_CC);
    }

    private void AddAuraFx()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_AppearSfx);

        // The aura follows the caster and lasts the power's duration plus the particle fade time.
        PlayingFX l_Fx = PlayPowerFX(m_TypedPowerData.m_EnergyAccumulationFx,
                                     mCaster.VisualTransform.position,
                                     Vector3.zero,
                                     GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules,
                                     GetDuration(),
                                     false);

        // Follow hero
        l_Fx.gameObject.GetComponent<SimpleFollow>().m_Target = mCaster.VisualTransform;

        // Stopping before starting keeps at most one WaitForAuraFx running; the string overload of
        // StopCoroutine only affects coroutines started by name, as here.
        StopCoroutine(WAIT_FOR_AURA_FX);
        StartCoroutine(WAIT_FOR_AURA_FX);
    }

    /// <summary>
    /// Counts the wait down by frame time. For example, a wait of 0.5 s at 60 frames per second
    /// takes about 30 frames. A wait of zero or less skips the loop, so AddActivateFx runs in the
    /// same frame the coroutine starts.
    /// </summary>
    private IEnumerator WaitForAuraFx()
    {
        float l_Time = m_TypedPowerData.m_ActivateFxWait;

        while (l_Time > 0)
        {
            l_Time -= Time.deltaTime;

            yield return null;
        }

        AddActivateFx();

        yield break;
    }

    private void AddTransform()
    {
        // Find the area in the air where to spawn the pulling transform
        CombatZone l_Zone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
        // Uses the current combat zone's center when one exists, else the world point found from
        // the camera at screen ratio (0.5, 0.5) within RAYCAST_MAX_DISTANCE.
        Vector3 l_Position = l_Zone != null ? l_Zone.m_Center.position : CombatEnemyUtil.GetWorldPositionByRatio(MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f, 0.5f), RAYCAST_MAX_DISTANCE);
        // Only the height is replaced; x and z stay at the zone or screen-center point.
        l_Position.y = SearchHighestY(l_Position);

        // Instantiate the pulling transform
        m_MiddleOfScreen = PlayPowerFX(m_TypedPowerData.m_PullTransform,
                                     l_Position,
                                     Vector3.zero,
                                     GetDuration(),
                                     ACTIVATE_FX_RENDER_STARTING_VALUE,
                                     false).transform;
    }

    /// <summary>
    /// Returns the highest ground hit among six downward rays, plus Y_OFFSET. Angles come from
    /// integer division 360 / (i + 1): 360, 180, 120, 90, 72 and 60 degrees, each 5 units from
    /// aPos. For i = 2 the angle is 120, so the probe sits at x - 2.5, z + about 4.33. Because the
    /// result starts at 0, it stays 0 when no ray hits ground or every hit is below -0.1.
    /// </summary>
    private float SearchHighestY(Vector3 aPos)
    {
        float l_HighestY = 0;
        float l_CurrentY = 0;

        Vector3 l_TestPos;
        Ray l_Ray;
        RaycastHit l_RaycastHit;

        for (int i = 0; i < RAYCAST_COUNT; i++)
        {
            l_TestPos = new Vector3();
            l_TestPos.x = aPos.x + Mathf.Cos(COMPLETE_REVOLUTION / (i + 1) * Mathf.Deg2Rad)  * RAYCAST_ANGLE_DISTANCE;
            // Rays start at height 50 and reach 100 units down, so ground between 50 and -50 can
            // be hit.
            l_TestPos.y = 50;
            l_TestPos.z = aPos.z + Mathf.Sin(COMPLETE_REVOLUTION / (i + 1) * Mathf.Deg2Rad) * RAYCAST_ANGLE_DISTANCE;

            l_Ray = new Ray(l_TestPos, Vector3.up * -1);
            // Only the GROUND layer is tested.
            if(Physics.Raycast(l_Ray, out l_RaycastHit, RAYCAST_MAX_DISTANCE, 1 << LayerConstants.GROUND))
            {
                l_CurrentY = l_RaycastHit.point.y + Y_OFFSET;

                if(l_CurrentY > l_HighestY)
                {
                    l_HighestY = l_CurrentY;
                }
            }
        }

        return l_HighestY;
    }

    /// <summary>
    /// Spawns the beam at the anchor and caches the triangle and the renderer of the FX's first
    /// specific child. It then turns on pulling and starts both the shader fade and the charge
    /// wait.
    /// </summary>
    private void AddActivateFx()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_BeamSfx);

        PlayingFX l_ActivateFx = PlayPowerFX(m_TypedPowerData.m_ActivateFx,
                                             m_MiddleOfScreen.position,
                                             Vector3.zero,
                                             GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules,
                                             GetDuration(),
                                             false);
        // m_Triangle is non-null from here on, which is what ManagePowerDone checks before its
        // cancel knock-back.
        m_Triangle = l_ActivateFx.gameObject.GetComponent<AlgebraGambleTriangle>();

        GameObject l_SpecificChild = l_ActivateFx.gameObject.GetComponent<FXReference>().GetSpecificChild(0);
        m_ActivateFxRenderer = l_SpecificChild.GetComponent<Renderer>();

        // Pulling starts only now, after the renderer and triangle are cached.
        m_IsUpdating = true;

        StopCoroutine(ACTIVATE_FX_LOOP_COROUTINE);
        StartCoroutine(ACTIVATE_FX_LOOP_COROUTINE);

        StopCoroutine(WAIT_FOR_CHARGE_FX);
        StartCoroutine(WAIT_FOR_CHARGE_FX);

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_PullSfx);
    }

    private void AddChargeFx()
    {
        PlayPowerFX(m_TypedPowerData.m_ChargeFx,
                    m_MiddleOfScreen.position,
                    Vector3.zero,
                    RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules,
                    RemainingTime,
                    false);
    }

    // This method is called by the DraggedBehavior in order to calculate the dragging duration
    private float GetVortexRemainingTime()
    {
        return RemainingTime;
    }

    /// <summary>
    /// After m_ChargeFxWait seconds, counted down the same way as in WaitForAuraFx, ends the pull
    /// phase and detonates.
    /// </summary>
    private IEnumerator WaitForChargeFx()
    {
        float l_Time = m_TypedPowerData.m_ChargeFxWait;

        while (l_Time > 0)
        {
            l_Time -= Time.deltaTime;

            yield return null;
        }

        // Pulling is switched off before the release, so Update cannot pull anyone again
        // afterwards.
        m_IsUpdating = false;

        ReleaseAllPullCC();

        AddChargeFx();

        AddExplosionFx();
    }

    private void AddExplosionFx()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_ExplosionSfx);

        PlayPowerFX(m_TypedPowerData.m_ExplosionFx,
                    m_MiddleOfScreen.position,
                    Vector3.zero,
                    RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules,
                    RemainingTime,
                    false);

        AttackInsideTriangle();
    }

    /// <summary>
    /// Every targetable enemy whose Position lies in the triangle formed by the three corner
    /// transforms is knocked straight up and hit with the cached m_HitData. The flag set at the end
    /// stops ManagePowerDone from repeating the knock-back on cancel.
    /// </summary>
    private void AttackInsideTriangle()
    {
        //Cache targetable enemies ( enemies currently in the screen )
        CharacterController[] l_TargetableEnemies = CombatEnemyUtil.GetTargetableEnemyList().ToArray();

        for (int i = 0; i < l_TargetableEnemies.Length; i++)
        {
            if (MathUtil.IsInsideTriangle(l_TargetableEnemies[i].Position,
                                                m_Triangle.m_PointArray[0].position,
                                                m_Triangle.m_PointArray[1].position,
                                                m_Triangle.m_PointArray[2].position))
            {                
                l_TargetableEnemies[i].KnockBack(Vector3.up,
                                                    m_TypedPowerData.m_KnockBackForce);
                l_TargetableEnemies[i].ReceiveHit(m_HitData);
            }
        }

        m_HasExploded = true;
    }

    /// <summary>
    /// Fades the shader value on every material from -1 to 0 over m_ActivateFxActivation seconds.
    /// The ratio is clamped to 1: with a 2 s duration, 1 s in gives ratio 0.5 and a value of -0.5,
    /// and the last frame lands on exactly 0. With a duration of zero or less the loop never runs
    /// and no value is set.
    /// </summary>
    private IEnumerator ActivateFxLoop()
    {
        float l_Time = 0.0f;
        float l_Duration = m_TypedPowerData.m_ActivateFxActivation;
        float l_Ratio;
        // Animate shader quad
        while (l_Time < l_Duration)
        {
            l_Time += Time.deltaTime;

            l_Ratio = l_Time / l_Duration;
            l_Ratio = l_Ratio <= 1 ? l_Ratio : 1;

            //By default = 1;
            // -1 = hide
            //  0 = appear
            for (int i = 0; i < m_ActivateFxRenderer.materials.Length; i++)
            {
                //By default = 1;
                // -1 = hide
                //  0 = appear
                m_ActivateFxRenderer.materials[i].SetFloat(ACTIVATE_FX_RENDER_ID,
                                                           Mathf.Lerp(ACTIVATE_FX_RENDER_STARTING_VALUE,
                                                                      ACTIVATE_FX_RENDER_ENDING_VALUE,
                                                                      l_Ratio));
            }

            yield return null;
        }

        yield break;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stops every coroutine on this component, so a pending aura, fade or charge stage never
        // runs after the power is done.
        StopAllCoroutines();

        // If the cancel is procedurated by something else
        // AND the alg has not exploded by its own
        if (a_IsPowerCanceled && !m_HasExploded && m_Triangle != null){
            // Get all enemies ( not only those shown on-screen )
            CharacterController[] l_TargetableEnemies = CombatEnemyUtil.GetTargetableEnemyList().ToArray();

            // Because of game refonte, this would naturally be done in alg explosion method
            // Check if enemies were inside Alg triangle
            for (int i = 0; i < l_TargetableEnemies.Length; i++)
            {
                // Enemies inside the triangle at cancel time get only the upward knock-back, not
                // m_HitData.
                if (MathUtil.IsInsideTriangle(l_TargetableEnemies[i].Position,
                                                    m_Triangle.m_PointArray[0].position,
                                                    m_Triangle.m_PointArray[1].position,
                                                    m_Triangle.m_PointArray[2].position))
                {

                    l_TargetableEnemies[i].KnockBack(Vector3.up,
                                                        m_TypedPowerData.m_KnockBackForce);
                }
            }
        }

        // reset the shader data ( because prefabs share shared material )
        if(m_ActivateFxRenderer != null)
        {

            //By default = 1;
            // -1 = hide
            //  0 = appear
            for (int i = 0; i < m_ActivateFxRenderer.materials.Length; i++)
            {
                //By default = 1;
                // -1 = hide
                //  0 = appear
                m_ActivateFxRenderer.materials[i].SetFloat(ACTIVATE_FX_RENDER_ID,
                                                            ACTIVATE_FX_RENDER_STARTING_VALUE);
            }
            // Cleared so a later call skips this reset.
            m_ActivateFxRenderer = null;

        }

        // Release all the cc in case the power was canceled before the charge
        if (m_EnemyList != null && m_EnemyList.Count > 0)
        {
            ReleaseAllPullCC();
        }
    }
}
