/*
 * Summons a chained head at a random point near the center that hunts characters on the opposing
 * layer while the power lasts. UnleashPower sets up hit data, effect children and cached waits,
 * then starts SeekTarget. SeekTarget keeps launching orbit steps in Rotate until GetTarget finds a
 * targetable character. Attack then starts a MoveToAttack lunge every attack cooldown, retargets
 * the farthest character each time, and returns to SeekTarget when no target remains. The shared
 * flag m_IsAttacking stops Update from turning the head during a lunge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class WreckingWrathPower : Power
{
    #region Sound Names
    private const string APPEAR_SFX = "WreckingWrath_Appear";
    private const string LOOP_SFX = "WreckingWrath_Loop";
    private const string LAUGH_SFX = "WreckingWrath_Laugh";
    private const string ATTACK_SFX = "WreckingWrath_Attack";
    private const string HIT_SFX = "WreckingWrath_Hit";
    #endregion Sound Names

    private const float IMPACT_DURATION = 1.5f;

    private WreckingWrathData m_PowerData;
    private GameObject m_ChompHead;
    private GameObject m_Chain;
    private GameObject m_SnapAnim;
    private Transform m_ChompTransform;
    /// <summary>
    /// Orbit center and targeting origin; range checks use this point rather than the head's
    /// position.
    /// </summary>
    private Vector3 m_SpawnPos;
    private CharacterController m_Target;
    private CollisionSampler m_Sampler;
    private PlayingFX m_ChompFX;
    private HitData m_HitData;
    private CharacterController m_PowerCaster;
    private Coroutine m_RotateCoroutine;
    private Animator m_Animator;
    private WaitForSeconds m_AttackCD;
    private WaitForSeconds m_AttackDelay;
    private WaitForSeconds m_ReturnDelay;
    private AudioObject m_LoopSFX;
    private AudioObject m_LaughSFX;

    private WaitForEndOfFrame m_WaitForFrame;

    /// <summary>
    /// Set by MoveToAttack for a lunge's travel, bite and return; Update leaves the head's facing
    /// alone while it is true.
    /// </summary>
    private bool m_IsAttacking;
    private int m_CurrentLayer;
    /// <summary>
    /// Direction of the previous orbit step; it starts at 0, so the first step always realigns the
    /// head.
    /// </summary>
    private int m_LastDirection;
    /// <summary>
    /// 1 for a knight caster, m_BossDmgRatio otherwise; it scales only AttackPowerPercent, not the
    /// flat damage.
    /// </summary>
    private float m_DmgRatio;
    private float m_BaseHeight;
    private List<CharacterController> m_EnemiesInRange;

    #region Main Methods

    /// <summary>
    /// Override of Ipower.Cast method
    /// </summary>
    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as WreckingWrathData;

        // With a knight caster, the caster triggers UnleashPower; otherwise the enemy caster
        // becomes the hit source and the activation manager is told of the power directly.
        if (mCaster != null)
        {
            m_DmgRatio = 1f;
            m_PowerCaster = mCaster;

            mCaster.CastPower(m_PowerData.GenericData.PowerID, UnleashPower);
        }
        else
        {
            m_PowerCaster = mEnemyCaster;
            MonoSingleton<PowerActivationManager>.Instance.ActivatePower(mPowerData.PowerID, GetDuration(), false);
            m_DmgRatio = m_PowerData.m_BossDmgRatio;
        }
    }
    /// <summary>
    /// Main logic of the power
    /// </summary>
    public override void UnleashPower()
    {
        base.UnleashPower();

        m_WaitForFrame = new WaitForEndOfFrame();
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(APPEAR_SFX);
        m_EnemiesInRange = new List<CharacterController>();
        m_IsAttacking = false;
        m_BaseHeight = .2f;
        m_HitData = new HitData(m_PowerData.m_FlatDamage, m_PowerCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_PowerData.m_AttackPower * m_DmgRatio,
            PowerColor = mPowerData.PowerColor,
            HitFX = m_PowerData.m_HitFX,
            FxPoolName = "Power",
            HitFXColors = m_PowerData.m_AuraColors,
            HitSoundName = HIT_SFX
        };
        
        // Targets are on the side opposite the caster: enemies for a knight caster, knights
        // otherwise.
        m_CurrentLayer = IsCasterKnight ? (int)LayerMaskConstants.ENEMY : (int)LayerMaskConstants.KNIGHT;
        m_SpawnPos = GetRandomPositionAroundCenter(0, 0, null, .2f);
        m_ChompFX = PlayPowerFX(m_PowerData.m_ChompChompFX, m_SpawnPos, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration());
        FXReference refScript = m_ChompFX.GetComponent<FXReference>();


        //get fx references and set them up
        m_ChompHead = refScript.GetSpecificChild(0);
        // Child indices 0 to 3 must match the effect's FXReference setup: head, animated object,
        // chain and snap animation.
        m_Animator = refScript.GetSpecificChild(1).GetComponent<Animator>();        
        m_Chain = refScript.GetSpecificChild(2);
        m_SnapAnim = refScript.GetSpecificChild(3);
        m_Chain.SetActive(true);
        m_Chain.GetComponent<AdvancedLineRenderer>().lineMaterial.SetFloat("_InvFade", 1);
        // The animator stays off until Attack enables it, and Attack turns it off again when
        // attacking stops.
        m_Animator.enabled = false;
        m_ChompHead.transform.position = m_ChompHead.transform.position.uSetY(m_BaseHeight);
        m_ChompTransform = m_ChompHead.transform;
        m_Sampler = m_ChompHead.GetComponentInChildren<CollisionSampler>();
        // The sampler mask holds a single bit, built by shifting the opposing layer index.
        m_Sampler.m_LayerMask = 1 << (IsCasterKnight ? LayerConstants.ENEMY : LayerConstants.KNIGHT);
        m_AttackCD = new WaitForSeconds(m_PowerData.m_AttackCD);
        m_AttackDelay = new WaitForSeconds(m_PowerData.m_FirstAttackDelay);
        m_ReturnDelay = new WaitForSeconds(m_PowerData.m_ReturnDelay);

        //play the aura on power cast
        PlayAuraFX(m_PowerData.m_AuraFX, m_PowerData.m_AuraColors);
        PlayZoneFX(m_PowerData.m_ForbiddenZoneFX, m_PowerData.m_AuraColors, m_SpawnPos);

        StartCoroutine("StartLoopSFX");
        StartCoroutine("SeekTarget");
    }

    private IEnumerator StartLoopSFX()
    {
        yield return new WaitForSeconds(m_PowerData.m_LoopStartDelay);

        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(LOOP_SFX);

        if (m_LoopSFX != null)
        {
            // Clearing the reference when playback ends keeps ManagePowerDone from stopping a
            // finished audio object.
            m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) => { m_LoopSFX = null; });
        }

        m_LaughSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(LAUGH_SFX);

        if (m_LaughSFX != null)
        {
            m_LaughSFX.SetPlayingCompleteCallback((aAudioObject) => { m_LaughSFX = null; });
        }
    }

    private void Update()
    {
        if (m_Target == null)
            return;

        // The look point is set to the head's own height, so the head turns only around the
        // vertical axis.
        if (m_Target.IsTargetable() && !m_IsAttacking)
            m_ChompTransform.LookAt(m_Target.Position.uSetY(m_ChompTransform.position.y));
    }

    /// <summary>
    /// Get a target farthest away each attack
    /// </summary>
    private void GetTarget()
    {
        // Callers treat a null result as no target within m_MaxRange of the spawn point.
        m_Target = CombatEnemyUtil.GetFarthestCharacterInRange(m_SpawnPos, m_PowerData.m_MaxRange, m_CurrentLayer);
    }

    /// <summary>
    /// Seek for the target to attack or rotate until there's a target avaible
    /// </summary>
    private IEnumerator SeekTarget()
    {
        // Each frame a new orbit step starts if none is running, because Rotate clears
        // m_RotateCoroutine when it ends; then the target is searched again.
        while (m_Target == null || !m_Target.IsTargetable())
        {
            if (m_RotateCoroutine == null)
                m_RotateCoroutine = StartCoroutine("Rotate");

            GetTarget();
            yield return m_WaitForFrame;
        }

        // Stopping by name halts the running orbit step wherever it is; Attack then resets the
        // head to base height.
        StopCoroutine("Rotate");
        m_RotateCoroutine = null;
        StartCoroutine("Attack");
    }

    /// <summary>
    /// Rotate the chomp structure around it's own axis
    /// </summary>
    private IEnumerator Rotate()
    {
        //randomize a new rotation direction
        int direction = Random.Range(-1, 2) > 0 ? 1 : -1;

        //timers and other stuff
        float timer = 0;
        float y = 0;
        float yToGo = m_PowerData.m_MaxHeight;
        float yStart = m_ChompTransform.position.y;

        //if switching direction, rotate the head back to the starting rotation
        Quaternion baseRotation = Quaternion.LookRotation((m_ChompTransform.position - m_SpawnPos).uSetY(0));

        // Random.Range(-1, 2) yields -1, 0 or 1, and only 1 maps to 1, so a step orbits in
        // direction 1 one time in three. When the direction changes, the head slerps back to face
        // outward from the spawn point until it is within half a degree.
        while (Mathf.Abs(m_ChompTransform.localEulerAngles.y - baseRotation.eulerAngles.y) > 0.5f && m_LastDirection != direction)
        {
            m_ChompTransform.localRotation = Quaternion.Slerp(m_ChompTransform.localRotation, baseRotation, Time.deltaTime * m_PowerData.m_HeadRotateSpeed);
            yield return m_WaitForFrame;
        }

        //after the head is back to the original position, then rotate the head based on the direction
        Vector3 lookPos = m_ChompTransform.right * direction;

        // The head looks along its right side times direction and then turns back by
        // m_HeadMaxRotation: with direction 1 and 60 degrees it ends 30 degrees right of its
        // current facing.
        Quaternion rotation = Quaternion.LookRotation(lookPos.uSetY(0));
        rotation *= Quaternion.Euler(0, m_PowerData.m_HeadMaxRotation * -direction, 0);

        while (timer < m_PowerData.m_RotateStepDuration)
        {
            timer += Time.deltaTime;

            // The head turns only on steps that change direction; otherwise it keeps its facing
            // while orbiting.
            if (Mathf.Abs(m_ChompTransform.localEulerAngles.y - rotation.eulerAngles.y) > 0.5f && m_LastDirection != direction)
            {
                m_ChompTransform.localRotation = Quaternion.Slerp(m_ChompTransform.localRotation, rotation, Time.deltaTime * m_PowerData.m_HeadRotateSpeed);
            }

            y = Mathf.Lerp(yStart, yToGo, m_PowerData.m_RotatingHeightCurve.Evaluate(timer / m_PowerData.m_RotateStepDuration));

            // The head orbits m_RotateSpeed degrees per second about the effect's up axis, so 60
            // over a 1-second step covers 60 degrees; the curve value then overwrites its height.
            m_ChompTransform.RotateAround(m_SpawnPos, m_ChompFX.transform.up, Time.deltaTime * m_PowerData.m_RotateSpeed * direction);
            var toGo = m_ChompTransform.position;
            toGo.y = y;
            m_ChompTransform.position = toGo;
            yield return m_WaitForFrame;
        }

        // Clearing the handle lets SeekTarget start the next step.
        m_LastDirection = direction;
        m_RotateCoroutine = null;
    }

    /// <summary>
    /// Attack logic
    /// </summary>
    private IEnumerator Attack()
    {
        // The head drops back to base height so every attack run starts from the same level.
        var headPos = m_ChompHead.transform.position;
        headPos.y = m_BaseHeight;
        m_ChompHead.transform.position = headPos;
        m_Animator.enabled = true;

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(ATTACK_SFX, m_ChompTransform.position);

        while (m_Target != null && m_Target.IsTargetable())
        {
            // The lunge runs alongside this loop, so the next one starts after m_AttackCD even if
            // the last is still moving; with the defaults, 0.5 + 0.5 + 0.25 + 0.5 = 1.75 seconds
            // fits inside the 2-second cooldown.
            StartCoroutine("MoveToAttack");

            yield return m_AttackCD;
            GetTarget();
        }

        m_IsAttacking = false;
        m_Animator.enabled = false;
        StartCoroutine("SeekTarget");
    }

    /// <summary>
    /// Multi hit handling
    /// </summary>
    private void OnCollisionStart(GameObject aOther)
    {
        // Any targetable CharacterController the sampler reports during forward travel is hit, so
        // one character can be hit on contact and again by the bite's area damage.
        CharacterController controller = aOther.GetComponent<CharacterController>();

        if (controller != null && controller.IsTargetable())
        {
            controller.ReceiveHit(m_HitData);
        }
    }

    /// <summary>
    /// Moves to the target forwards and backwards
    /// </summary>
    private IEnumerator MoveToAttack()
    {
        yield return m_AttackDelay;

        // The target can be lost during the first delay; the lunge is then skipped.
        if (m_Target == null)
            yield break;

        m_SnapAnim.SetActive(true);
        m_IsAttacking = true;

        //moving vars
        float timer = 0;
        float y = 0;
        float yToGo = m_PowerData.m_MaxHeight;
        float travelDuration = m_PowerData.m_TravelDuration;
        AnimationCurve attackHeightCurve = m_PowerData.m_AttackHeightCurve;
        AnimationCurve attackCurve = m_PowerData.m_AttackCurve;

        //positions
        Vector3 startPos = m_ChompTransform.position;
        // The target's position is read once, so the lunge lands where the target stood when it
        // began, not where it moves afterwards.
        Vector3 posToGo = m_Target.Position;

        //subscribe to collider event        
        m_Sampler.OnCollisionStart += OnCollisionStart;

        //attack movement logic
        while (timer < m_PowerData.m_TravelDuration)
        {
            timer += Time.deltaTime;
            // Height goes from the start height toward m_MaxHeight by the height curve, so a value
            // of 0 at the curve's end lands the head at its starting height; horizontal position
            // follows the attack curve separately.
            y = Mathf.Lerp(startPos.y, yToGo, attackHeightCurve.Evaluate(timer / travelDuration));

            var toGo = Vector3.Lerp(startPos, posToGo, attackCurve.Evaluate(timer / travelDuration));
            toGo.y = y;
            m_ChompTransform.position = toGo;
            yield return m_WaitForFrame;
        }

        //unsuscribe from collision event
        m_Sampler.OnCollisionStart -= OnCollisionStart;

        //play shockwave on bite and queue damage
        PlayPowerFX(m_PowerData.m_GroundImpactFX, m_ChompHead.transform.position, Vector3.zero, IMPACT_DURATION);

        // Every character on the target layer within m_AOEOnBite of the head takes the hit,
        // including characters already hit on contact.
        m_EnemiesInRange = CombatEnemyUtil.GetCharactersInRange(m_ChompTransform.position, m_PowerData.m_AOEOnBite, m_CurrentLayer);

        for (int i = 0; i < m_EnemiesInRange.Count; i++)
        {
            m_EnemiesInRange[i].ReceiveHit(m_HitData);
        }

        yield return m_ReturnDelay;

        //move the head back to where the lunge started
        timer = 0;
        Vector3 bitePos = m_ChompTransform.position;
        while (timer < travelDuration)
        {
            timer += Time.deltaTime;
            m_ChompTransform.position = Vector3.Lerp(bitePos, startPos, m_PowerData.m_ReturnCurve.Evaluate(timer / travelDuration));
            yield return m_WaitForFrame;
        }

        m_EnemiesInRange.Clear();
        m_EnemiesInRange = null;
        m_SnapAnim.SetActive(false);
        m_IsAttacking = false;
    }

    #endregion Main Methods

    #region Destroy Methods

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_Sampler != null)
        {
            m_Sampler.OnCollisionStart -= OnCollisionStart;
        }

        // This stops any orbit step, lunge, seek loop or pending sound start.
        StopAllCoroutines();

        if (m_ChompHead != null)
        {
            Vector3 pos = m_ChompHead.transform.position;
            pos.y = m_BaseHeight;
            m_ChompHead.transform.position = pos;
        }
        if (m_EnemiesInRange != null)
        {
            m_EnemiesInRange.Clear();
            m_EnemiesInRange = null;
        }
        if (m_SnapAnim)
        {
            m_SnapAnim.SetActive(false);
        }
        if (m_Chain != null)
        {
            if (a_IsPowerCanceled)
            {
                m_Chain.SetActive(false);
            }
            else
            {
                // The delayed hide runs on CoroutineManager, so the StopAllCoroutines call above
                // does not cancel it; a normal end keeps the chain visible for half a second,
                // while a cancel hides it at once.
                MonoSingleton<CoroutineManager>.Instance.StartCoroutine(LateKillChain(.5f));
            }
        }
        // Sounds stop at once on cancel and after a 1-second delay otherwise.
        float stopDelay = a_IsPowerCanceled ? 0 : 1;

        if (m_LoopSFX != null)
        {
            m_LoopSFX.Stop(stopDelay);
        }
        if (m_LaughSFX != null)
        {
            m_LaughSFX.Stop(stopDelay);
        }
    }

    private IEnumerator LateKillChain(float aDelay)
    {
        yield return new WaitForSeconds(aDelay);
        m_Chain.SetActive(false);
    }

    #endregion Destroy Methods
}
