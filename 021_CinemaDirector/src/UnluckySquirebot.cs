/*
 * An enemy that never attacks: after spawning it plays a surprise reaction, runs in a random
 * zig-zag for a fixed time, then runs off-screen and returns itself to the pool. ZIG_ZAG is
 * entered from OnSurpriseDoneAnimEvent or GoIdle; OnUpdateZigZag switches to GET_OUT after
 * ZIG_ZAG_DURATION seconds of state time. OnEnterGetOut turns off collisions with the wall and
 * combat-camera side colliders, and OnEnterPool turns them back on, so the two must stay paired.
 * ReceiveHit does not call the base version; it only plays the hit sound and drops memory bits.
 */
using BelmeZa;
using UnityEngine;


public class UnluckySquirebot : EnemyController
    {
        /// <summary>
        /// Seconds spent in ZIG_ZAG, compared against the state machine's StateTimer, before
        /// leaving for GET_OUT.
        /// </summary>
        private const float ZIG_ZAG_DURATION = 10f;
        /// <summary>
        /// Longest time, in seconds, one zig-zag leg lasts before a new destination is picked, even
        /// if it was not reached.
        /// </summary>
        private const float ZIG_ZAG_FREQUENCY = 0.8f;

        public enum UNLUCKY_SQUIREBOT_STATE
        {
            ZIG_ZAG = 10,
            GET_OUT,
        }

        private Vector3 m_CurrentZigZagDir;
        private float m_ZigzagTimer;
        private const string FOOTSTEP_SOUND = "UnluckySquirebot_Footstep";


        public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
        {
            base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
            mUseHurtState = false;

            UnluckySquirebotData lData = GetData() as UnluckySquirebotData;
            // The death effect is spawned now, parented at the bot's origin and hidden, then
            // stored in m_EnemyDeathFX for later use.
            PlayingFX lFX = MonoSingleton<FXManager>.Instance.PlayFX(lData.m_DeathFX, transform.position, Vector3.zero, 3f, "CombatSpecific");
            lFX.transform.parent = transform;
            lFX.transform.localPosition = Vector3.zero;
            lFX.gameObject.SetActive(false);
            m_EnemyDeathFX = lFX;

            // Produces a 5-unit horizontal offset: for example (0.3, 0.4) normalizes to (0.6,
            // 0.8), scales to (3, 4), and the direction becomes (3, 0, 4) once the position
            // cancels out.
            Vector2 lRandomDir = Random.insideUnitCircle;
            lRandomDir.Normalize();
            lRandomDir *= 5f;
            Vector3 lRandomPos = transform.position + new Vector3(lRandomDir.x, 0, lRandomDir.y);
            m_CurrentZigZagDir = lRandomPos - transform.position;
        }

        protected override void InitStateMachine()
        {
            mStateMachine.AddState(UNLUCKY_SQUIREBOT_STATE.ZIG_ZAG, StateMachineGame.TypeActionState.OnEnter, OnEnterZigZag);
            mStateMachine.AddState(UNLUCKY_SQUIREBOT_STATE.ZIG_ZAG, StateMachineGame.TypeActionState.Update, OnUpdateZigZag);
            mStateMachine.AddState(UNLUCKY_SQUIREBOT_STATE.ZIG_ZAG, StateMachineGame.TypeActionState.OnExit, OnExitZigZag);

            mStateMachine.AddState(UNLUCKY_SQUIREBOT_STATE.GET_OUT, StateMachineGame.TypeActionState.OnEnter, OnEnterGetOut);
            mStateMachine.AddState(UNLUCKY_SQUIREBOT_STATE.GET_OUT, StateMachineGame.TypeActionState.Update, OnUpdateGetOut);
            mStateMachine.AddState(UNLUCKY_SQUIREBOT_STATE.GET_OUT, StateMachineGame.TypeActionState.OnExit, OnExitGetOut);

            // The states are registered first, then the base adds its own.
            base.InitStateMachine();
        }

        #region Audio

        private void OnFirstFootStep()
        {
            // Both footstep handlers play the same 3D sound parented to this transform, so it
            // follows the bot.
            GameAudioManager.Instance.Play3DSoundWithParent(FOOTSTEP_SOUND, this.transform);
        }

        private void OnSecondFootStep()
        {
            GameAudioManager.Instance.Play3DSoundWithParent(FOOTSTEP_SOUND, this.transform);
        }
        #endregion

        #region Animation Event
        private void OnSurpriseDoneAnimEvent()
        {
            ChangeState(UNLUCKY_SQUIREBOT_STATE.ZIG_ZAG);
        }

        #endregion

        #region StateMachine
        protected override void OnEnterSpawning()
        {
            base.OnEnterSpawning();
            SetDissolveValue(m_MaxDissolveValue);
        }

        protected override void OnExitSpawning()
        {
            base.OnExitSpawning();
            // The surprise reaction follows spawning; ZIG_ZAG starts when OnSurpriseDoneAnimEvent
            // runs.
            mAnimator.SetTrigger("Surprised");
        }

        /// <summary>
        /// Idling is redirected into zig-zagging, so this enemy never rests through this path.
        /// </summary>
        public override void GoIdle()
        {
            ChangeState(UNLUCKY_SQUIREBOT_STATE.ZIG_ZAG);
        }

        private void OnEnterZigZag()
        {
            // The timer counts time on the current leg and restarts on each entry.
            m_ZigzagTimer = 0;
            FreezeRotationY(false);
            mAnimator.SetBool("IsRunning", true);
        }

        private void UpdateZigZagDest()
        {
            // Rotates forward 90 degrees about the vertical axis and scales it to 5 units: forward
            // (0, 0, 1) gives (5, 0, 0).
            Vector3 lPerpVector = new Vector3(transform.forward.z * 5f, 0f, -transform.forward.x * 5f);
            // Random.Range with integers excludes the upper bound, so it returns 0 or 1 and picks
            // either side with equal chance.
            m_CurrentZigZagDir = Random.Range(0, 2) == 0 ? lPerpVector : -lPerpVector;
        
            m_MoveDestination = transform.position + m_CurrentZigZagDir;
        }

        private void OnUpdateZigZag()
        {
            m_ZigzagTimer += Time.deltaTime;

            // A new leg starts when MoveTowards returns true or the leg has lasted longer than
            // ZIG_ZAG_FREQUENCY, whichever comes first.
            if (MoveTowards(m_MoveDestination, false, true) || m_ZigzagTimer > ZIG_ZAG_FREQUENCY)
            {
                m_ZigzagTimer = 0;
                UpdateZigZagDest();
            }

            if (mStateMachine.StateTimer > ZIG_ZAG_DURATION)
                ChangeState(UNLUCKY_SQUIREBOT_STATE.GET_OUT);
        }

        private void OnExitZigZag()
        {
            FreezeRotationY(false);
            // Running stays on because the only change out of ZIG_ZAG shown here goes to GET_OUT,
            // which runs as well.
            mAnimator.SetBool("IsRunning", true);
        }

        private void OnEnterGetOut()
        {
            FreezeRotationY(false);
            mAnimator.SetBool("IsRunning", true);

            Collider lSelfCol = GetComponent<Collider>();
            // Collisions with every wall child collider are ignored so the bot can leave the
            // arena; OnEnterPool restores them.
            Collider[] lWallCols = MonoSingleton<CombatManager>.Instance.m_WallCollider.GetComponentsInChildren<Collider>();
            
            for (int lCurWall = 0; lCurWall < lWallCols.Length; ++lCurWall)
            {
                Physics.IgnoreCollision(lSelfCol , lWallCols[lCurWall], true);
            }

            Physics.IgnoreCollision(MonoSingleton<CombatManager>.Instance.GetCombatCamera.m_LeftCombatCollider.GetComponentInChildren<Collider>(), GetComponent<Collider>(), true);
            Physics.IgnoreCollision(MonoSingleton<CombatManager>.Instance.GetCombatCamera.m_RightCombatCollider.GetComponentInChildren<Collider>(), GetComponent<Collider>(), true);

            // The destination is an off-screen point on the side opposite the bot relative to the
            // current combat zone's center.
            m_MoveDestination = CombatEnemyUtil.GetOppositeOutScreenPos(transform.position, MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position);
        }

        private void OnUpdateGetOut()
        {
            if (MoveTowards(m_MoveDestination, false, true))
            {
                // After arriving, rotation is locked again and running stops before the bot
                // returns to the pool.
                FreezeRotationY(true);
                mAnimator.SetBool("IsRunning", false);
                ReturnToPool(true);
            }
        }

        private void OnExitGetOut()
        {
            FreezeRotationY(true);
            mAnimator.SetBool("IsRunning", false);
        }
        #endregion

        #region Receive Hit
        public override void ReceiveHit(HitData aHitData)
        {
            // The hit sound plays and loot drops each time, with no damage handling here.
            PlayHitSound(aHitData);

            int lMemoryBitCount = MonoSingleton<LootManager>.Instance.MemoryBitLootData.GetUnluckySquirebotHitMemoryCount();
            MonoSingleton<LootManager>.Instance.SpawnMemoryBit(lMemoryBitCount, transform.position, null, false, false, false, "CombatGeneric");
        }
        #endregion

        #region Cutscene Stuff
        /// <summary>
        /// The body is empty, so the base cancel logic does not run for this enemy.
        /// </summary>
        protected override void CancelAttackForCutscene() { }
        #endregion

        public override void GoKO()
        {
            base.GoKO();
            // Knocking this enemy out completes its single onboarding step.
            MonoSingleton<OnboardingManager>.Instance.CompleteSingleOnboardingStep(ESingleOnboardingStep.GPIUnluckySquirebot);
        }

        protected override void SpawnMemoryBitOnDeath()
        {
            int lMemoryBitCount = MonoSingleton<LootManager>.Instance.MemoryBitLootData.GetUnluckySquirebotDeathMemoryCount();
            MonoSingleton<LootManager>.Instance.SpawnMemoryBit(lMemoryBitCount, transform.position, null, false, false, false, "CombatGeneric");
        }

        public override void OnEnterPool()
        {
            base.OnEnterPool();
            // Reverses every ignore pair set in OnEnterGetOut, so a reused instance collides with
            // the walls and screen edges again.
            Collider lSelfCol = GetComponent<Collider>();
            Collider[] lWallCols = MonoSingleton<CombatManager>.Instance.m_WallCollider.GetComponentsInChildren<Collider>();

            for (int lCurWall = 0; lCurWall < lWallCols.Length; ++lCurWall)
            {
                Physics.IgnoreCollision(lSelfCol, lWallCols[lCurWall], false);
            }

            Physics.IgnoreCollision(MonoSingleton<CombatManager>.Instance.GetCombatCamera.m_LeftCombatCollider.GetComponentInChildren<Collider>(), GetComponent<Collider>(), false);
            Physics.IgnoreCollision(MonoSingleton<CombatManager>.Instance.GetCombatCamera.m_RightCombatCollider.GetComponentInChildren<Collider>(), GetComponent<Collider>(), false);
        }

        public override bool IsRockTexture
        {
            get { return false; }
        }
    }
