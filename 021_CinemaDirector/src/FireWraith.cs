/*
 * A heavy enemy with three attack states: fist crush, boomerang and lava blade. Entering a state
 * fires its animation trigger, and most play a sound. Fist crush and lava blade turn the visual
 * parent toward the target at their own speeds, while boomerang calls LookAtTarget. Damage is
 * dealt by FistCrushImpact, LavaBladeThrow and BoomerangHit. BoomerangHit runs from the boomerang
 * collision samplers' OnCollisionStart event. That handler is subscribed in SetupEnemy and removed
 * on death or when an attack is cancelled for a cutscene.
 */
using BelmeZa;
using UnityEngine;

public class FireWraith : EnemyController
{
    public enum FIREWRAITH_STATE
    {
        FISTCRUSH = 10,
        BOOMERANG = 11,
        LAVABLADE = 12,
    }

    private FireWraithData m_Data;
    private FireWraithVisualReference m_VisualData;

    private int m_LavaBladeExplosionDamage;
    private int m_LavaBladeDamage;
    private int m_FistCrushDamage;
    private int m_BoomerangDamage;

    /// <summary>
    /// This limits the boomerang to one hit per swing across both blades. EnterBoomerang and
    /// ResetBoomerangHit clear it.
    /// </summary>
    private bool m_BoomerangHasHit;

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(FIREWRAITH_STATE.FISTCRUSH, StateMachineGame.TypeActionState.OnEnter, EnterFistCrush);
        mStateMachine.AddState(FIREWRAITH_STATE.FISTCRUSH, StateMachineGame.TypeActionState.Update, UpdateFistCrush);
        mStateMachine.AddState(FIREWRAITH_STATE.BOOMERANG, StateMachineGame.TypeActionState.OnEnter, EnterBoomerang);
        mStateMachine.AddState(FIREWRAITH_STATE.BOOMERANG, StateMachineGame.TypeActionState.Update, UpdateBoomerang);
        mStateMachine.AddState(FIREWRAITH_STATE.BOOMERANG, StateMachineGame.TypeActionState.OnExit, ExitBoomerang);
        mStateMachine.AddState(FIREWRAITH_STATE.LAVABLADE, StateMachineGame.TypeActionState.OnEnter, EnterLavaBlade);
        mStateMachine.AddState(FIREWRAITH_STATE.LAVABLADE, StateMachineGame.TypeActionState.Update, UpdateLavaBlade);
        mStateMachine.AddState(FIREWRAITH_STATE.LAVABLADE, StateMachineGame.TypeActionState.OnExit, ExitLavaBlade);
        base.InitStateMachine();
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();
        m_LavaBladeDamage = GetEnemyStat("LavaBlade");
        m_LavaBladeExplosionDamage = GetEnemyStat("LavaBladeExplosion");
        m_FistCrushDamage = GetEnemyStat("FistCrush");
        m_BoomerangDamage = GetEnemyStat("Boomerang");
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        m_Data = (FireWraithData)GetEnemyData();
        m_VisualData = (FireWraithVisualReference)VisualReference;
        m_DissolveSpeed = m_Data.m_DissolveSpeed;
        // The samplers are subscribed once here but stay disabled, so they only report during the
        // boomerang state.
        for (int j = 0; j < m_VisualData.m_BoomerangBlade.Length; j++)
        {
            m_VisualData.m_BoomerangBlade[j].OnCollisionStart += BoomerangHit;
            m_VisualData.m_BoomerangBlade[j].enabled = false;
        }
    }


    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        // RotateTowards caps the turn per frame. At 180 degrees per second and a 1/60 s frame, the
        // visual parent turns at most 3 degrees. The root transform is left alone.
        m_VisualData.m_VisualParent.rotation = Quaternion.RotateTowards(m_VisualData.m_VisualParent.rotation, Quaternion.LookRotation(m_Target.transform.position - transform.position), m_Data.m_IdleAndMoveRotSpeed * Time.deltaTime);
    }


    private void EnterFistCrush()
    {
        mAnimator.SetTrigger("FistCrush");
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_MeleeAttack_SFX", transform);
    }

    private void UpdateFistCrush()
    {
        m_VisualData.m_VisualParent.rotation = Quaternion.RotateTowards(m_VisualData.m_VisualParent.rotation, Quaternion.LookRotation(m_Target.transform.position - transform.position), m_Data.m_FistCrushRotSpeed * Time.deltaTime);
    }

    private void FistCrushImpact()
    {
        // The pound is centred on the fist anchor with radius 1.5. The hit sound plays only when
        // PoundAttack returns true, but the impact effect plays either way.
        if (PoundAttack(m_VisualData.m_FistCrushPos.position, 1.5f, m_FistCrushDamage, m_Data.m_FistCrushPoundDuration))
        {
            MonoSingleton<AudioManager>.Instance.PlaySound("Bloblin_HitAttack_SFX", transform);
        }

        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FistCrushImpact, m_VisualData.m_FistCrushPos.position, Vector3.zero, 3f, "CombatSpecific");
    }


    private void EnterBoomerang()
    {
        mAnimator.SetTrigger("Boomerang");
        // Enabling the samplers lets blade contacts reach BoomerangHit during this attack.
        for (int j = 0; j < m_VisualData.m_BoomerangBlade.Length; j++)
        {
            m_VisualData.m_BoomerangBlade[j].enabled = true;
        }
        m_BoomerangHasHit = false;

        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_RangedAttack_SFX", transform);
        //Visual boomerang trail
        Transform leftBlade = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_BoomerangWeaponTrail, Vector3.zero, Vector3.zero, 3f, "CombatSpecific").transform;
        Transform rightBlade = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_BoomerangWeaponTrail, Vector3.zero, Vector3.zero, 3f, "CombatSpecific").transform;

        leftBlade.SetParent(m_VisualData.m_BoomerangLeftBlade);
        leftBlade.transform.localPosition = Vector3.zero;
        leftBlade.transform.localRotation = Quaternion.identity;

        rightBlade.SetParent(m_VisualData.m_BoomerangRightBlade);
        rightBlade.transform.localPosition = Vector3.zero;
        rightBlade.transform.localRotation = Quaternion.identity;
    }

    private void UpdateBoomerang()
    {
        LookAtTarget();
    }

    private void ExitBoomerang()
    {
        for (int i = 0; i < m_VisualData.m_BoomerangBlade.Length; i++)
        {
            m_VisualData.m_BoomerangBlade[i].enabled = false;
        }
    }

    private void ResetBoomerangHit()
    {
        m_BoomerangHasHit = false;
    }

    private void BoomerangHit(GameObject aKnight)
    {
        CharacterController knight = aKnight.GetComponent<CharacterController>();

        // The flag is set before the target is checked, so the first contact of either blade uses
        // up the swing's hit, even when the object isn't a targetable CharacterController.
        if (m_BoomerangHasHit)
            return;

        m_BoomerangHasHit = true;

        HitData data = new HitData(m_BoomerangDamage, this);
        // The hit effect reuses the boomerang trail effect reference.
        data.HitFX = m_Data.m_BoomerangWeaponTrail;
        data.FxPoolName = "CombatSpecific";
        data.HitStrength = EHitStrength.MEDIUM;

        if (knight != null && knight.IsTargetable())
        {
            knight.ReceiveHit(data);
        }

    }

    private void EnterLavaBlade()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_GrenadeAttack_SFX", transform);
        mAnimator.SetTrigger("LavaBlade");

    }

    private void UpdateLavaBlade()
    {
        m_VisualData.m_VisualParent.rotation = Quaternion.RotateTowards(m_VisualData.m_VisualParent.rotation, Quaternion.LookRotation(m_Target.transform.position - transform.position), m_Data.m_LavaBladeRotSpeed * Time.deltaTime);
    }

    private void ExitLavaBlade()
    {
        // This shows the held blade again after LavaBladeThrow hid it, even if the state ended
        // before the throw.
        m_VisualData.m_LeftLavaBladeRenderer.enabled = true;
    }

    private void LavaBladeThrow()
    {
        m_VisualData.m_LeftLavaBladeRenderer.enabled = false;
        // The thrown blade receives the current target for aiming. It also receives both damage
        // values and the explosion delay and radius from data.
        m_VisualData.m_LavaBlade.Throw(m_LavaBladeDamage, m_LavaBladeExplosionDamage, this, m_Data.m_LavaBladeExplosionDelay, m_Data.m_LavaBladeExplosionRadius, m_Target);
    }

    public override void GoKO()
    {
        // The belly fire is switched off before the base knockout runs.
        m_VisualData.m_FireBellyFX.SetActive(false);
        base.GoKO();
    }

    protected override void OnEnemyDeath()
    {
        base.OnEnemyDeath();
        for (int i = 0; i < m_VisualData.m_BoomerangBlade.Length; i++)
        {
            // The unsubscribe matches the subscription made in SetupEnemy, so dead wraiths stop
            // receiving blade contacts.
            m_VisualData.m_BoomerangBlade[i].OnCollisionStart -= BoomerangHit;
        }
    }

    protected override void CancelAttackForCutscene()
    {
        for (int i = 0; i < m_VisualData.m_BoomerangBlade.Length; i++)
        {
            // This removes the same handler as on death, so blade contacts no longer deal damage
            // after the cutscene cancel.
            m_VisualData.m_BoomerangBlade[i].OnCollisionStart -= BoomerangHit;
        }
    }
}
