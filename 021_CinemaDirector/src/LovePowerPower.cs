/*
 * Paralyzes one enemy and makes every other targetable enemy taunt toward it, re-picking a new
 * target whenever the paralyzed one dies. Cast must run first, because it loads the typed data
 * that UnleashPower and everything after it read. UnleashPower resets the lists, fixes the center
 * point, builds the paralysis data and turns on Update. From then on, Update calls SetTauntPole
 * each frame in which there is no paralyzed enemy and no search is running. SetTauntPole either
 * paralyzes the non-immune enemy closest to the center and taunts the rest, or starts
 * SearchForLove when no enemy is targetable. ManagePowerDone stops the updates, the sounds, the
 * paralysis and all taunts.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/*<summary> 
 * Make all the enemies on the combat zone target the same location 
 * </summary>
 * */
public class LovePowerPower : Power
{
    /// <summary>
    /// Identifies this power's crowd control, so ReleaseCrowdControl removes only the taunt added
    /// here.
    /// </summary>
    private const string TAUNT_ID = "LoveTaunt";

    private LovePowerData m_TypedPowerData;
    private ParalyzedEffectData m_ParalyzedEffectData;
    private EnemyController m_ParalyzedEnemy;
    /// <summary>
    /// Pairs each taunted enemy with its overhead FX, so the taunt can be released and the FX faded
    /// together.
    /// </summary>
    private List<FxByEnemy> m_FxByEnemyList;
    /// <summary>
    /// Gets one entry per SetTarget call, so the last entry always belongs to the current paralyzed
    /// enemy; entries may be null when no sound played.
    /// </summary>
    private List<AudioObject> m_LoopSfxList;
    /// <summary>
    /// Cached once and reused as the poll interval of SearchForLove.
    /// </summary>
    private WaitForSeconds m_WaitForLoveDelay = new WaitForSeconds(0.33f);
    private Vector3 m_Center;
    private Coroutine m_SearchForLove;
    /// <summary>
    /// Gates Update: false until UnleashPower, and false again once ManagePowerDone runs.
    /// </summary>
    private bool m_IsUpdating;

    private struct FxByEnemy
    {
        public EnemyController m_Enemy;
        public PlayingFX m_Fx;
    }

    private void Awake()
    {
        m_IsUpdating = false;
    }

    /// <summary>
    /// This is called by powerInterpreter when a caster cast this power
    /// </summary>
    public override void Cast()
    {
        // A null here would make every later access to the typed data fail, so the specific data
        // must be a LovePowerData.
        m_TypedPowerData = mPowerData.SpecificData as LovePowerData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    /// <summary>
    /// This method will be called after the casting animation
    /// This will play the casting visual, add effect to enemies
    /// </summary>
    public override void UnleashPower()
    {
        base.UnleashPower();

        // Cleared so that the first Update after unleash treats the power as having no target.
        m_ParalyzedEnemy = null;
        m_LoopSfxList = new List<AudioObject>();
        m_FxByEnemyList = new List<FxByEnemy>();
        CombatZone zone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
        // Uses the combat zone's center when a zone is active; otherwise it uses the world
        // position that the utility derives from the combat camera at ratio (0.5, 0.5).
        m_Center = (zone != null) ? zone.m_Center.position : CombatEnemyUtil.GetWorldPositionByRatio(MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f, 0.5f));
        
        CreateParalyzeEffectData();
        AddCastingFx();
        // Update is enabled last and the search handle is null, so the next frame runs
        // SetTauntPole with everything already set up.
        m_IsUpdating = true;
        m_SearchForLove = null;
    }

    private void Update()
    {
        if (m_IsUpdating)
        {
            // A running search or a living paralyzed enemy both block re-targeting. If every enemy
            // is immune to status effects, neither is set, so SetTauntPole retries every frame.
            if (m_SearchForLove == null && m_ParalyzedEnemy == null)
            {
                SetTauntPole();
            }
        }
    }

    private void AddCastingFx()
    {
        // The FX plays for the remaining time plus the particle fade time, and it follows the
        // caster's visual transform.
        PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_CastingFx, mCaster.VisualTransform.position, Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime);
        fx.SetFollowParent(mCaster.VisualTransform, Vector3.zero);
    }

    private void ClearFxByEnemy()
    {
        if (m_FxByEnemyList.Count > 0)
        {
            m_FxByEnemyList.uForEach(fxByEnemy =>
            {
                // Unsubscribes before releasing, so later deaths of formerly taunted enemies no
                // longer reach this power.
                fxByEnemy.m_Enemy.DeathReached -= OnTauntedEnemyDeathReached;
                fxByEnemy.m_Enemy.ReleaseCrowdControl(TAUNT_ID);
                fxByEnemy.m_Fx.FadeAndAddToPool(m_TypedPowerData.m_WaitingTimeFadeParticules);
            });

            m_FxByEnemyList.Clear();
        }
    }

    private IEnumerator SearchForLove()
    {
        // The heart FX starts on the caster and follows it while no enemy is targetable.
        PlayingFX heartFX = PlayPowerFX(m_TypedPowerData.m_ParalyzeFx, mCaster.Position, Vector3.zero, GetDuration(), -1);
        heartFX.SetFollowParent(mCaster.transform, Vector3.zero);
        List<CharacterController> enemiesToLove = null;

        while (true)
        {
            if(enemiesToLove != null)
            {
                enemiesToLove.Clear();
            }
            
            // Polls again every 0.33 s until at least one targetable enemy exists.
            enemiesToLove = CombatEnemyUtil.GetTargetableEnemyList();
            if (enemiesToLove.Count > 0)
            {
                // Detached from the caster so that it can travel on its own toward the enemy.
                heartFX.SetFollowParent(null, Vector3.zero);

                heartFX.transform.position = mCaster.Position;
                CharacterController enemy = enemiesToLove[0];
                float dist = Vector3.SqrMagnitude(heartFX.transform.position - enemy.Position);
				float moveSpeed = m_TypedPowerData.m_HeartMoveToSpeed;

                // MoveTowards lands exactly on the target point once within one step, so the
                // squared distance reaches 0. For example, at speed 10 and 60 fps the heart covers
                // about 0.17 units per frame toward the enemy's current position.
                while (dist > 0)
                {
					heartFX.transform.position = Vector3.MoveTowards(heartFX.transform.position, enemy.Position, moveSpeed * Time.deltaTime);
                    dist = Vector3.SqrMagnitude(heartFX.transform.position - enemy.Position);
                    yield return null;
                }

                heartFX.AddToPool();

                // Clearing the handle lets Update call SetTauntPole again on the next frame, which
                // now finds the enemy.
                m_SearchForLove = null;
                yield break;
            }

            yield return m_WaitForLoveDelay;
        }
    }

    private void SetTauntPole()
    {
        // Releases every existing taunt first, because a new target means all enemies are
        // re-taunted toward it.
        ClearFxByEnemy();
        
        List<CharacterController> enemiesToTargets = CombatEnemyUtil.GetTargetableEnemyList();
        if(enemiesToTargets.Count <= 0)
        {
            if(m_SearchForLove == null)
            {
                // Started by name; the handle is kept so that Update and ManagePowerDone can tell
                // a search is running.
                m_SearchForLove = StartCoroutine("SearchForLove");
            }

            return;
        }

        float newDistance = float.MaxValue;
        float distance = float.MaxValue;
        EnemyController target = null;
        // Picks the smallest Vector3.Distance to the center among enemies not immune to status
        // effects. For example, with enemies at 2 and 5 units, where the 2-unit one is immune, the
        // 5-unit one is chosen.
        enemiesToTargets.uForEach(a_Character =>
        {
            var enemy = a_Character as EnemyController;

            if (enemy.IsImmuneToStatusEffect)
            {
                return;
            }

            newDistance = Vector3.Distance(m_Center, enemy.Position);
            if (newDistance < distance)
            {
                distance = newDistance;
                target = enemy;
            }
        });

        if (target != null)
        {
            SetTarget(target);
            // SetTarget must run first, because it assigns m_ParalyzedEnemy, whose transform
            // becomes the taunt point.
            TauntEnemies(m_ParalyzedEnemy.transform);
        }
    }

    private void SetHeartAboveKnight()
    {
    }

    private void SetTarget(EnemyController a_Target)
    {
        // Plays the appear sound, then starts a loop sound that lives until this enemy dies or the
        // power ends.
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_AppearSfx);

        AudioObject loopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_LoopSfx);
        if (loopSfx != null)
        {
            loopSfx.SetPlayingCompleteCallback( /*Mark as played*/
                (IAudioObject aAudioObject) =>
                {
                    loopSfx = null;
                });

        }
        m_LoopSfxList.Add(loopSfx);

		/* Get the controller or remove the controller and create another one*/
		ParalyzedEffect controller = a_Target.gameObject.GetComponent<ParalyzedEffect>();
		// Only a paralysis cast by this same caster is ended here; a ParalyzedEffect from another
		// caster is left in place.
		if (controller != null && controller.Caster == mCaster)
		{
			// remove old paralysis
			controller.EndEffect();
		}
		/* Since we have removed the paralysis controller we can just create a new one */
		controller = a_Target.AddStatusEffect<ParalyzedEffect>(mPowerData.PowerColor);
		if (controller != null)
		{
			/*Create a control for the enemy*/
			controller.Init(m_ParalyzedEffectData);
		}

		m_ParalyzedEnemy = a_Target;
        // OnDeathReached clears this reference, which makes Update re-target.
        m_ParalyzedEnemy.DeathReached += OnDeathReached;
    }

    private void TauntEnemies(Transform a_Transform)
    {
        // The taunt lasts for the time the power has left at this moment, not its full duration.
        TauntParams tauntParams = new TauntParams
        {
            m_Duration = RemainingTime,
            m_TauntTransform = a_Transform,
        };

        List<CharacterController> in_RangeCC = CombatEnemyUtil.GetTargetableEnemyList();
        if (in_RangeCC != null)
        {
            for (int cter = 0; cter < in_RangeCC.Count; cter++)
            {
                var enemy = in_RangeCC[cter] as EnemyController;
                // Skips the paralyzed enemy itself, non-enemy characters and enemies immune to
                // crowd control.
                if (enemy != null && enemy != m_ParalyzedEnemy && !enemy.IsImmuneToCrowdControl)
                {
                    TauntEnemy(enemy, tauntParams);
                }
            }
        }
    }

    private void TauntEnemy(EnemyController a_Enemy, TauntParams a_TauntParams)
    {
        // SMALL and BIG get their own buffer distances; every other target type falls back to the
        // medium distance.
        switch (a_Enemy.GetData().TargetType)
        {
            case ETargetType.SMALL:
                a_TauntParams.m_DistanceBufferRange = m_TypedPowerData.m_SmallEnemyDistance;
                break;
            case ETargetType.BIG:
                a_TauntParams.m_DistanceBufferRange = m_TypedPowerData.m_BigEnemyDistance;
                break;
            default:
                a_TauntParams.m_DistanceBufferRange = m_TypedPowerData.m_MediumEnemyDistance;
                break;
        }

        // Applies TauntBehaviour at STUNNED priority under TAUNT_ID, with the taunt parameters as
        // its only argument.
        a_Enemy.GetCrowdControlled(new CrowdControlledInfo(TAUNT_ID, typeof(TauntBehaviour), ECrowdControlPriority.STUNNED, mPowerData.PowerColor,
            new object[] { a_TauntParams }));
        a_Enemy.DeathReached += OnTauntedEnemyDeathReached;

        PlayingFX tauntedFx = PlayPowerFX(m_TypedPowerData.m_TauntFx, a_Enemy.VisualReference.OverheadTransform.position, Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime);
        // Parented to the overhead transform, so the FX moves with the enemy.
        tauntedFx.transform.SetParent(a_Enemy.VisualReference.OverheadTransform);

        m_FxByEnemyList.Add(new FxByEnemy()
        {
            m_Enemy = a_Enemy,
            m_Fx = tauntedFx
        });
    }

    private void OnDeathReached(CharacterController a_Character)
    {
        // Acts only once HP has reached zero or below.
        if (a_Character.HP <= 0)
        {
            m_ParalyzedEnemy.DeathReached -= OnDeathReached;

            // Stops the most recently added loop sound, which SetTarget started for this enemy.
            AudioObject loopSfx = m_LoopSfxList[m_LoopSfxList.Count - 1];
            if (loopSfx != null)
            {
                loopSfx.Stop(m_TypedPowerData.m_LoopSfxFadeOut);
            }
            // Clearing this makes the next Update choose a new target.
            m_ParalyzedEnemy = null;
        }
    }

    private void OnTauntedEnemyDeathReached(CharacterController a_Character)
    {
        if (a_Character.HP <= 0)
        {
            a_Character.DeathReached -= OnTauntedEnemyDeathReached;

            // Releases the taunt and fades the FX for the dead enemy; its entry is then removed
            // from the list.
            m_FxByEnemyList.uForEach(fxByEnemy => 
            {
                EnemyController enemy = a_Character as EnemyController;
                if (fxByEnemy.m_Enemy == enemy)
                {
                    enemy.ReleaseCrowdControl(TAUNT_ID);

                    fxByEnemy.m_Fx.FadeAndAddToPool(m_TypedPowerData.m_WaitingTimeFadeParticules);
                }
            });

            // Removal is done after the loop rather than inside it, so the list is not changed
            // while it is being iterated.
            EnemyController deadEnemy = a_Character as EnemyController;
            m_FxByEnemyList.RemoveAll(fxByEnemy => fxByEnemy.m_Enemy == deadEnemy);
        }
    }

    private void CreateParalyzeEffectData()
    {
        // The duration is the power's full GetDuration(), so each later target gets the same
        // paralysis length whenever it is chosen.
        m_ParalyzedEffectData = new ParalyzedEffectData
        {
            m_Duration = GetDuration(),
            m_StatusEffectFX = m_TypedPowerData.m_ParalyzeFx,
            m_PoolName = "Power",
            m_FadeTime = m_TypedPowerData.m_WaitingTimeFadeParticules,
            m_StatusClass = typeof(ParalyzedEffect),
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
            m_Caster = mCaster
        };
    }


    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        m_IsUpdating = false;
        if (m_SearchForLove != null)
        {
            StopCoroutine(m_SearchForLove);
        }

		// The lists are created only in UnleashPower, so they can be null if the power ends before
		// that; they are set to null again afterwards.
		if (m_LoopSfxList != null)
        {
            while (m_LoopSfxList.Count > 0)
            {
                if (m_LoopSfxList[0] != null)
                {
                    // A canceled power cuts the loops at once; a normal end fades them out over
                    // m_LoopSfxFadeOut.
                    m_LoopSfxList[0].Stop(a_IsPowerCanceled ? 0f : m_TypedPowerData.m_LoopSfxFadeOut);
                }
                
                m_LoopSfxList.RemoveAt(0);
            }

            m_LoopSfxList = null;
        }

		if (m_ParalyzedEnemy != null)
        {
            m_ParalyzedEnemy.DeathReached -= OnDeathReached;

            // Ends whatever ParalyzedEffect the current target carries, with no check on the
            // caster.
            ParalyzedEffect controller = m_ParalyzedEnemy.gameObject.GetComponent<ParalyzedEffect>();
            if (controller != null)
            {
                controller.EndEffect();
            }
            m_ParalyzedEnemy = null;
        }
            
        if (m_FxByEnemyList != null)
        {
            ClearFxByEnemy();

            m_FxByEnemyList = null;
        }
    }
}
