/*
 * Drives one pen: it appears, waits, then repeatedly flies to the closest enemy, strikes, and
 * returns to its orbit holder. Init prepares the debuff data and starts three coroutines: one for
 * the spawn-out near the end, one that shows the pen after 1.5 seconds and grabs its Animator, and
 * SearchAndAttack, which looks for a target every m_AttackCooldown seconds once m_CanAttack is
 * set. Update opens that gate when the parent's orbit is ready, and starts the return trip when
 * MoveToTarget sets m_IsReturning. Ordinary enemies are knocked out; big, boss or elite ones get a
 * received-damage debuff instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MightyPenPen : MonoBehaviour
{
    public GameObject m_SpawnIn;
    public GameObject m_SpawnOut;
    public GameObject m_Pen;
    public GameObject m_Trail;
    public MightyPenParent m_Container;
    public Transform m_Parent;
    MightyPenData m_Data;
    EnemyController m_Target;
    Animator m_Animator;
    Vector3  m_TargetPosition;
    ReceivedDamageModifierEffectData m_EffectData;
    float m_PowerTime;
    bool m_IsAttacking;
    bool m_IsReturning;
    bool m_CanAttack;
    bool m_PowerFinished;
        
    void Start()
    {
        m_Pen.gameObject.SetActive(false);
    }
    public void Init(MightyPenData aData)
    {
        m_Data = aData;
        m_IsAttacking = false;
        m_IsReturning = false;
        m_CanAttack = false;
        m_PowerFinished = false;
        // Pen lifetime uses the white color's duration scaling, while the debuff below uses the
        // power's own color.
        m_PowerTime = PowerUtil.GetDuration(m_Data.Duration, EPowerColor.WHITE); 
        m_EffectData = new ReceivedDamageModifierEffectData();
        m_EffectData.m_Caster = m_Data.m_Caster;
        m_EffectData.m_Duration = PowerUtil.GetDuration(m_Data.m_DebuffDuration, m_Data.GenericData.PowerColor);
        m_EffectData.DamageReduction = PowerUtil.GetEffect(m_Data.m_ColorResistanceReductionPercent, m_Data.GenericData.PowerColor);
        m_EffectData.PoolName = "Power";
        m_EffectData.VulnerabilityFX = m_Data.m_VulnerabilityEffectFX;
        m_EffectData.m_PowerColor = m_Data.GenericData.PowerColor ;
        m_EffectData.m_PowerElement = m_Data.GenericData.m_PowerElement;
        
        SpawnIn();

        StartCoroutine(WaitAndSpawnOut());
        StartCoroutine(WaitAndShowPen());
        StartCoroutine(SearchAndAttack());
    }

    public void ManageDone(bool aIsCanceled)
    {
        StopAllCoroutines();
    }

    void Update()
    {
        // SetIdle uses m_Animator, which is only assigned after WaitAndShowPen's 1.5 second wait.
        if(m_Container.IsMovementDone && m_IsAttacking == false && !m_PowerFinished)
        {
            m_CanAttack = true;
            SetIdle();
        }

		if(m_IsReturning)
		{
            // GoBackToRotationPosition clears m_IsReturning before its first yield, so this branch
            // starts it only once per return.
            StopCoroutine(GoBackToRotationPosition());
            StartCoroutine(GoBackToRotationPosition());
		}
    }

    void SetIdle()
    {
        if(m_Animator.GetBool("IsStill") == true)
        {
            m_Animator.SetBool("IsStill", false);
        }
    }

    void AttackScribe()
    {
        m_IsAttacking = true;
        m_Animator.SetBool("IsStill", true);
        m_Animator.SetTrigger("Attack");
    }

    void KillEnemy()
    {
        if(m_Target != null)
        {
            // Color-immune targets are left untouched: no explosion and no knock-out.
            if(m_Target.IsImmuneToColor(m_Data.GenericData.PowerColor))
            {
            return;
            }

            if(m_Target.GetEnemyController().m_EnemyDeathFX == null)
            {
                // The explosion is only played when no death effect is assigned yet, so repeated
                // hits do not stack explosions.
                m_Target.GetEnemyController().m_EnemyDeathFX = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ExplosionFX, 3f, "Power");
            }

            m_Target.GoKO();

        }
    }

    void ApplyElementalResistReduction()
    {
        IStatusEffect Effect = m_Target.AddStatusEffect<ReceivedDamageModifierEffect>(m_Data.GenericData.PowerColor);
        ReceivedDamageModifierEffect typedEffect = Effect as ReceivedDamageModifierEffect;
        
        if(typedEffect != null){typedEffect.Init(m_EffectData);}
       
    }

    void GetTarget()
    {
        // The overhead position is stored once here; MoveToTarget flies to this snapshot even if
        // the enemy moves.
        m_Target = CombatEnemyUtil.GetClosestEnemyInRange(transform.position, m_Data.m_EnemyDetectionRange) as EnemyController;
        if(m_Target != null)
        {
            m_TargetPosition = m_Target.VisualReference.OverheadTransform.position;
        }
    }

    void SpawnIn()
    {
        m_Pen.SetActive(false);
        m_SpawnOut.SetActive(false);
        m_SpawnIn.SetActive(true);
    }

    public void SpawnOut()
    {
        m_Pen.SetActive(false);
        m_SpawnIn.SetActive(false);
        m_SpawnOut.SetActive(true);
    }

    void ShowPen()
    {
        m_Pen.gameObject.SetActive(true);
    }

    IEnumerator GoBackToRotationPosition()
    {
		m_IsReturning = false;
        // The Lerp factor is current distance over starting distance; the first pass gives 1,
        // placing the pen on the holder at once, and the loop ends within 0.5 units.
        float distance = Vector3.Distance(transform.position, m_Parent.position);
		while(Vector3.Distance(transform.position, m_Parent.position) > 0.5f)
		{
            m_IsAttacking = false;
            transform.position = Vector3.Lerp(transform.position, m_Parent.position,  Vector3.Distance(transform.position, m_Parent.position) / distance);
            yield return null;
		}
        // Reparenting puts the pen back on the rotating holder so it orbits again.
        transform.parent = m_Parent;
        
    }

    IEnumerator MoveToTarget()
    {
        BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_Data.m_AttackSound, m_Target.transform, 1f, 0f);
        // Detaching keeps the holder's rotation from dragging the pen while it flies.
        transform.parent = null;
        float distance = Vector3.Distance(transform.position, m_Target.transform.position);
        while(Vector3.Distance(transform.position, m_TargetPosition) > 0.5f)
        {
            transform.position = Vector3.Lerp(transform.position, m_TargetPosition,  Vector3.Distance(transform.position, m_TargetPosition) / distance);
            yield return null;
        }

        AttackScribe();
        // Gives the attack animation 0.5 seconds before the knock-out or debuff is applied.
        yield return new WaitForSeconds(0.5f);

        if(m_Target != null && (m_Target.GetData().TargetType == ETargetType.BIG || m_Target.IsBoss || m_Target.IsElite))
        {
            ApplyElementalResistReduction();
        }
        else
        {
            KillEnemy();
        }

        m_IsAttacking = false;
		m_IsReturning = true;
    }

    IEnumerator SearchAndAttack()
    {
        while (true)
        {
            if(m_CanAttack)
            {
                GetTarget();
                if(m_Target != null) 
                {
                    StartCoroutine(MoveToTarget());
                }   
            }
            yield return new WaitForSeconds(m_Data.m_AttackCooldown);
        }
    }
    IEnumerator WaitAndShowPen()
    {
        yield return new WaitForSeconds(1.5f);
        ShowPen();
        m_Animator = GetComponentInChildren<Animator>();
    }
    

    IEnumerator WaitAndSpawnOut()
    {
        // With m_PowerTime 10 and a fade time of 2, the pen spawns out and stops attacking at 8
        // seconds and its trail is hidden at 11.
        yield return new WaitForSeconds(m_PowerTime - (m_Data.m_WaitingTimeFadeParticules));
        m_PowerFinished = true;
        m_CanAttack = false;
        SpawnOut();
        yield return new WaitForSeconds(m_Data.m_WaitingTimeFadeParticules);
        yield return new WaitForSeconds(1f);
        m_Trail.SetActive(false);
    }
}
