/*
 * Moves a pooled projectile forward in a side-to-side weave and reports, once, either the first
 * enemy it reaches or that it has left the arena. Init stores speed, radius and swing limits. Move
 * then seeds the yaw state and creates a TargetHelper, and Update does nothing until that helper
 * exists. Each frame is split into substeps that turn, advance and refresh targets. A hit or
 * leaving the arena fires OnCollisionEnterSnake, sets the animator trigger and deletes the helper,
 * which stops further movement. OnExitPool must run before Update, since that is where m_Animator
 * is fetched.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SnakeOutcomeProjectile : BelmeZa.UnityBehaviour, BelmeZa.IPoolableObject
{
    /// <summary>
    /// Number of substeps per frame; turning and movement are both divided by it, so targets are
    /// checked along the frame's path and not only at its end.
    /// </summary>
    private const int COLLISION_DETECTION_COUNT  = 3;
    /// <summary>
    /// Degrees pulled back inside a swing limit when it is reached, so the next substep does not
    /// trip the same limit again.
    /// </summary>
    private const float ROTATION_RESET_OFFSET    = 0.1f;

    //Public variables
    public Action<SnakeOutcomeProjectile, CharacterController> OnCollisionEnterSnake = null;
    public FXReference      m_FXReference           = null;
    public string           m_AnimatorTrigger       = "Burry";
    public int              m_ChildIndex            = 0;

	//Private variables
    private TargetHelper m_TargetHelper;
    private Animator 	m_Animator;
	private PlayingFX 	m_Fx 					= null;
    private Vector3 	m_InitialEulerAngles;
    private Vector3 	m_CurrentEulerAngles;
    float 	m_Speed;
    float 	m_Radius;
    float 	m_MinAngleOscillation;
    float 	m_MaxAngleOscillation;
    float 	m_AngleOscillationIncrementation;
    /// <summary>
    /// Either +1 or -1: the direction the yaw is currently swinging.
    /// </summary>
    int 	m_AngleOrient;

    public void Init(float a_Speed, float a_Radius, float a_MaxAngleOscillation, float a_AngleOscillationIncrementation, PlayingFX a_Fx) 
    {
        m_Speed 						= a_Speed;
        m_Radius 						= a_Radius;   
        // The swing is symmetric around the starting yaw: a max of 30 gives limits of -30 and 30.
        m_MinAngleOscillation 			= a_MaxAngleOscillation * -1;
        m_MaxAngleOscillation 			= a_MaxAngleOscillation;
        m_AngleOscillationIncrementation= a_AngleOscillationIncrementation;
	    m_Fx 							= a_Fx;
    }

    /// <summary>
    /// Must follow Init; the current rotation becomes the centre of the swing, so the projectile
    /// should already be placed and aimed.
    /// </summary>
    public void Move() 
    {
        // Random.value rounds to 0 or 1, so the first swing goes either way with roughly even
        // odds.
        m_AngleOrient 				= Mathf.RoundToInt(UnityEngine.Random.value) == 0 ? 1 : -1;
		m_InitialEulerAngles 		= transform.eulerAngles;
        m_CurrentEulerAngles 		= transform.eulerAngles;
        CreateTargetHelper();
    }
	
	private void Update()
	{
		if(m_TargetHelper == null)
			return;
		
        // Leaving the arena ends the flight, with null passed as the character to the callback.
        if (!BelmeZa.MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(transform.position)) 
        {
            if (OnCollisionEnterSnake != null) 
                OnCollisionEnterSnake(this, null);
            m_Animator.SetTrigger(m_AnimatorTrigger);

            DeleteTargetHelper();
            return;
        }

        for (int i = 0; i < COLLISION_DETECTION_COUNT; ++i) 
        {
            // Example: an increment of 90 with a delta time of 0.02 s over three substeps adds 0.6
            // degrees per substep.
            m_CurrentEulerAngles.y += m_AngleOrient * m_AngleOscillationIncrementation / COLLISION_DETECTION_COUNT * Time.deltaTime;

            if ((m_CurrentEulerAngles.y - m_InitialEulerAngles.y) <= m_MinAngleOscillation)
            {
                m_CurrentEulerAngles.y 	= m_InitialEulerAngles.y + m_MinAngleOscillation + ROTATION_RESET_OFFSET;
                m_AngleOrient 			= 1;
            }
			
			// With a max of 30, an offset reaching 30 is set back to 29.9 and the swing reverses.
			if ((m_CurrentEulerAngles.y - m_InitialEulerAngles.y) >= m_MaxAngleOscillation)
            {
                m_CurrentEulerAngles.y 	= m_InitialEulerAngles.y + m_MaxAngleOscillation - ROTATION_RESET_OFFSET;
                m_AngleOrient 			= -1;
            }
			
			transform.eulerAngles = m_CurrentEulerAngles;
			// Moves along the new facing, covering a third of the frame's distance per substep.
			transform.position += transform.forward * (m_Speed / COLLISION_DETECTION_COUNT) * Time.deltaTime;
			
            // OnCharacterAdded can delete the helper partway through the loop; the remaining
            // substeps still turn and move but skip the target refresh.
            if (m_TargetHelper != null) 
				m_TargetHelper.UpdateTargets();
        }
    }

    private void CreateTargetHelper() 
    {
        m_TargetHelper = new TargetHelper() {
            OnCharacterAdded = OnCharacterAdded,
            RefreshTargetRule = RefreshTargetRule,
        };
    }

    /// <summary>
    /// Unhooks both callbacks before clearing targets, so the helper no longer calls back into this
    /// projectile; with no helper, it does nothing.
    /// </summary>
    public void DeleteTargetHelper() 
    {
        if (m_TargetHelper != null) {
            m_TargetHelper.OnCharacterAdded = null;
            m_TargetHelper.RefreshTargetRule = null;
            m_TargetHelper.ClearTargets();
            m_TargetHelper = null;
        }
    }

    /// <summary>
    /// The first enemy reported ends the flight, because deleting the helper makes Update return
    /// early from then on.
    /// </summary>
    private void OnCharacterAdded(CharacterController aCharacter)
    {
        if (OnCollisionEnterSnake != null)
            OnCollisionEnterSnake(this, aCharacter);
        m_Animator.SetTrigger(m_AnimatorTrigger);
        DeleteTargetHelper();
    }

    /// <summary>
    /// The target rule is every enemy within m_Radius of the current position.
    /// </summary>
    private List<CharacterController> RefreshTargetRule() 
    {
        return CombatEnemyUtil.FindEnemiesInRange(transform.position, m_Radius);
    }
    
    public void FadeAndAddToPool(float a_FadeDuration)
    {
        m_Fx.FadeAndAddToPool(a_FadeDuration);
    }
    
    #region IPoolableObject
    
    /// <summary>
    /// Fetches the animator from the configured FX child and clears any trigger left over from a
    /// previous use.
    /// </summary>
    public void OnExitPool()
    {
        m_Animator          = m_FXReference.GetSpecificChild(m_ChildIndex).GetComponent<Animator>();
        m_Animator.ResetTrigger(m_AnimatorTrigger);
        m_TargetHelper      = null;
    }
	
	public void OnEnterPool()
    {
        m_Animator.ResetTrigger(m_AnimatorTrigger);
        DeleteTargetHelper();
    }

    #endregion
}
