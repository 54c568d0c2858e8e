/*
 * Enemy AI that, based on distance to its target, chooses between moving, spitting a ballistic
 * projectile and a timed magma eruption. SelectState is the central decision. Beyond 10 units it
 * chases the target. Between 6 and 10 it spits. Closer than that it erupts if the time accumulated
 * in Update exceeds the data cooldown, and otherwise it repositions to a random point around the
 * target. The eruption is timed by the state timer: a 1.5 s wind-up, a 0.25 s loop, then one ball
 * from each chimney to its paired landing transform, smoke, and a return to idle with the cooldown
 * reset.
 */
using UnityEngine;
using BelmeZa;
using System;

public class MagmaClapper : EnemyController
{
	public enum MAGMA_CLAPPER_STATE
    {
        SPIT_MAGMA = 10,
        ERUPT_MAGMA,
        ERUPT_MAGMA_LOOP,
        MOVE
    }

    private MagmaClapperData mData;
	
	// Move
	private Vector3 mMovePosition;
	
	// Magma erupt
    private float mEruptMagmaCooldown;
    /// <summary>
    /// Index of the next chimney to fire in OnEruptionLoopEnd. It is cleared after each eruption.
    /// </summary>
    private int mEruptMagmaBallsAmount;

    /// <summary>
    /// Time spent within 5 units of the target while moving. It is not cleared on leaving that
    /// zone, so it adds up across separate approaches.
    /// </summary>
    private float m_FleeingTimer;
    /// <summary>
    /// Distance band thresholds: above DISTANCE_TO_MOVE the enemy chases, between the two it spits,
    /// and below DISTANCE_TO_SPIT it erupts or repositions.
    /// </summary>
    private float DISTANCE_TO_SPIT = 6;
    private float DISTANCE_TO_MOVE = 10;

    protected override void InitStateMachine()
    {
		// Move
		mStateMachine.AddState (MAGMA_CLAPPER_STATE.MOVE, StateMachineGame.TypeActionState.OnEnter, OnEnterMove);
		mStateMachine.AddState (MAGMA_CLAPPER_STATE.MOVE, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateMove);
		mStateMachine.AddState (MAGMA_CLAPPER_STATE.MOVE, StateMachineGame.TypeActionState.OnExit, OnExitMove);
		
		// Magma Spit
        mStateMachine.AddState(MAGMA_CLAPPER_STATE.SPIT_MAGMA, StateMachineGame.TypeActionState.OnEnter, OnEnterSpitMagma);
		
		// Magma erupt
        mStateMachine.AddState(MAGMA_CLAPPER_STATE.ERUPT_MAGMA, StateMachineGame.TypeActionState.OnEnter, OnEnterEruptMagma);
        mStateMachine.AddState(MAGMA_CLAPPER_STATE.ERUPT_MAGMA, StateMachineGame.TypeActionState.Update, OnUpdateEruptMagma);
        mStateMachine.AddState(MAGMA_CLAPPER_STATE.ERUPT_MAGMA_LOOP, StateMachineGame.TypeActionState.Update, OnUpdateEruptMagmaLoop);
		
		
		// The derived states are registered before the base class adds its own.
		base.InitStateMachine ();
    }
	
	public override void SetupEnemy (EEnemy aEnemyToSpawn, bool aVortexSpawning) {
		base.SetupEnemy (aEnemyToSpawn, aVortexSpawning);
		mData = GetEnemyData () as MagmaClapperData;
		mEruptMagmaCooldown = 0;
		mEruptMagmaBallsAmount = 0;
	}
	
	
	// Update.
	protected override void Update()
	{
		mEruptMagmaCooldown += Time.deltaTime;
		
		base.Update ();
	}

    protected override void OnUpdateIdle() {
		
		base.OnUpdateIdle();
		// With no target the enemy stays in idle.
		if(m_Target == null)
		{
			return;
		}
		SelectState (false);
    }
	
	
	
	/// <summary>
	/// Distance 12 gives MOVE and 8 gives SPIT_MAGMA. At 4 with cooldown 5 against a data cooldown
	/// of 3 it gives ERUPT_MAGMA. At 4 with a low cooldown, already moving and aUpdateTarget true,
	/// it picks a new destination. Otherwise it gives MOVE.
	/// </summary>
	private void SelectState(bool aUpdateTarget)
	{
		float _vecDiff =  Vector3.Distance(transform.position, m_Target.transform.position);
		if (_vecDiff > DISTANCE_TO_MOVE) {
				ChangeState (MAGMA_CLAPPER_STATE.MOVE);
		} else if (_vecDiff > DISTANCE_TO_SPIT) {
			ChangeState (MAGMA_CLAPPER_STATE.SPIT_MAGMA);
		} else if (mEruptMagmaCooldown > mData.MagmaEruptionCooldown) {
			ChangeState (MAGMA_CLAPPER_STATE.ERUPT_MAGMA);
        } else if (aUpdateTarget && mStateMachine.CompareState(MAGMA_CLAPPER_STATE.MOVE))
        {
            OnEnterMove();
		} else { 
			ChangeState (MAGMA_CLAPPER_STATE.MOVE);	
		}
	}

	
	// Move
	// True if move, false if not.
	private bool UpdateMovePosition()
    {
        if (Vector3.Distance(transform.position, m_Target.transform.position) > DISTANCE_TO_MOVE)
        {
            mMovePosition = m_Target.transform.position;
        }
		else
		{
			Vector3 _MoveTowards = m_Target.transform.position - transform.position;
			_MoveTowards = Quaternion.Euler(0, UnityEngine.Random.Range(60f, 300f), 0) * _MoveTowards;
			_MoveTowards.Normalize();
			_MoveTowards *= UnityEngine.Random.Range(15f, 25f);
			mMovePosition = transform.position + _MoveTowards;
			mMovePosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(
				GetComponent<Collider> (), mMovePosition, 0f);

			// Against an arena edge, clamping can put the destination almost where the enemy
			// already stands.
			if (Vector3.Distance(mMovePosition, transform.position) < 1) {
				_MoveTowards *= -1;
				mMovePosition = transform.position + _MoveTowards;
				mMovePosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(
					GetComponent<Collider> (), mMovePosition, 0f);
				if (Vector3.Distance(mMovePosition, transform.position) < 1) { 
					return false;
				}
			} 
		
		}
		return true;
	}
	
	private void OnEnterMove()
	{
		mAnimator.SetBool ("IsRunning", true);		
		// When there is nowhere to move, the enemy erupts even if the cooldown has not elapsed.
		if (!UpdateMovePosition ()) {
			ChangeState (MAGMA_CLAPPER_STATE.ERUPT_MAGMA);
		}
	}
	protected void OnUpdateMove()
	{
		MoveTowards (mMovePosition, false, true);
		
		// Arriving within 1 unit of the destination picks the next step with a new destination.
		if (Vector3.Distance (transform.position, mMovePosition) < 1) {
			SelectState (true);
		}
        // Re-checked every fixed step, so a target that moves away is chased at its current
        // position.
        if (Vector3.Distance(transform.position, m_Target.transform.position) > DISTANCE_TO_MOVE)
        {
            mMovePosition = m_Target.transform.position;
        }
        else
        {
            // Runs every fixed step inside 10 units, so reaching spit range or the cooldown
            // elapsing interrupts the move.
            SelectState(false);
            // Hugging a target closer than 5 units for a cumulative second forces a new
            // destination.
            if (Vector3.Distance(transform.position, m_Target.transform.position) < 5)
            {
                m_FleeingTimer += Time.deltaTime;
                if (m_FleeingTimer >= 1.0f)
                {
                    SelectState(true);
                    m_FleeingTimer = 0.0f;
                }
            }
        }
		
        }

	protected void OnExitMove()
	{
		mAnimator.SetBool ("IsRunning", false);
	}	
		

	// Spit attack
    protected void OnEnterSpitMagma()
    {
		LookAtTarget();
		mAnimator.SetTrigger("SpitAttack");
    }
	
	/// <summary>
	/// Spawns the ball at the mouth and aims 3 units ahead of it along the visual forward axis:
	/// with the mouth at (0,2,0) facing (0,0,1), the target is (0,2,3).
	/// </summary>
	protected void OnSpit()
	{               
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform, 1f, 0f, 0f);
		Vector3 _spitPoint = (VisualReference as MagmaClapperVisualReference).Mouth.position;
		PlayingFX _Ball = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_MagmaBall, _spitPoint, Vector3.zero, 2.0f);
		MagmaSpitProjectile _ProjectileController = _Ball.GetComponent<MagmaSpitProjectile>();
		_ProjectileController.Init(this, Damage, mData);
			
		Vector3 _Target = VisualTransform.forward;
		_Target.Normalize();
        _Target *= 3.0f;
		_Target += _spitPoint;
		_ProjectileController.Shoot(_Target,
			_spitPoint, 1.25f);
			
	}
	
	/// <summary>
	/// Chains another spit while the distance stays strictly between 6 and 10, and otherwise
	/// re-runs the decision.
	/// </summary>
	private void OnSpitAttackEnd()
	{
		float _vecDiff = Vector3.Distance (transform.position, m_Target.transform.position);
		if (_vecDiff > DISTANCE_TO_SPIT && _vecDiff < DISTANCE_TO_MOVE) {
			LookAtTarget ();
			mAnimator.SetTrigger ("SpitAttack");
		} else {
			SelectState (false);
		}
	}

	
	// Erupt attack
    protected void OnEnterEruptMagma()
    {                        
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack_SFX", transform, 1f, 0f, 0f);
		mAnimator.SetTrigger("MagmaEruptIn");
    }
	
	protected void OnUpdateEruptMagma()
	{
		// Custom function instead of animation event :
		// At start up: mouth opening and smoke start
		// Then, loop anim until magma erupt.
		if (mStateMachine.StateTimer >= 1.5f)
        {
            mAnimator.SetTrigger("MagmaEruptLoop");
            ChangeState(MAGMA_CLAPPER_STATE.ERUPT_MAGMA_LOOP);
        }
		LookAtTarget();
	}
	
	protected void OnUpdateEruptMagmaLoop()
	{
		// After 0.25 s in the loop state the balls are released.
		if (mStateMachine.StateTimer >= 0.25f) {
			OnEruptionInEnd();
		}
	}
	
	/// <summary>
	/// Each iteration plays smoke at one chimney and fires one ball through OnEruptionLoopEnd,
	/// whose index advances with the loop, so ball i goes from Chimney[i] to ChimneyLanding[i].
	/// </summary>
	private void OnEruptionInEnd()
	{
		Transform[] _ChimneyArray = (VisualReference as MagmaClapperVisualReference).Chimney;
		for (var i = 0; i < _ChimneyArray.Length; i++) {
			Vector3 _EruptionPoint = _ChimneyArray[i].position;
			MonoSingleton<FXManager>.Instance.PlayFX(mData.m_MagmaEruptSmoke, _EruptionPoint, Vector3.zero, 2.0f);
			OnEruptionLoopEnd ();
		}
		
		// Request Out animation
		mAnimator.SetTrigger("MagmaEruptLoopOut");
		GoIdle();

		mEruptMagmaBallsAmount = 0;
		mEruptMagmaCooldown = 0;
	}

	private void OnEruptionLoopEnd()
	{
		// ChimneyLanding is indexed by the same counter but only checked for being non-empty, so
		// it needs at least as many entries as Chimney.
		if (VisualReference && (VisualReference as MagmaClapperVisualReference).Chimney.Length > 0
			&& (VisualReference as MagmaClapperVisualReference).ChimneyLanding.Length > 0
			&& mEruptMagmaBallsAmount >= 0 && mEruptMagmaBallsAmount < (VisualReference as MagmaClapperVisualReference).Chimney.Length) {
			Vector3 _EruptionPoint = (VisualReference as MagmaClapperVisualReference).Chimney [mEruptMagmaBallsAmount].position;
			Vector3 _EruptionTarget = (VisualReference as MagmaClapperVisualReference).ChimneyLanding [mEruptMagmaBallsAmount].position;
			
            GameObject _Ball = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_MagmaEruptBall, _EruptionPoint, this.transform.forward, 2.0f).gameObject;
		    MagmaEruptProjectile _ProjectileController = _Ball.GetComponent<MagmaEruptProjectile>();
		    _ProjectileController.Init(this, Damage, mData);
		    _ProjectileController.Shoot(_EruptionTarget, _EruptionPoint, 2.0f);
            
			++mEruptMagmaBallsAmount;

		}
	}

    /// <summary>
    /// After a hurt reaction the enemy re-runs the decision from scratch.
    /// </summary>
    private void OnHurtEnd()
	{
		SelectState (false);
	}

    /// <summary>
    /// Left empty, so no attack is cancelled for a cutscene.
    /// </summary>
    protected override void CancelAttackForCutscene()
    { }
}
