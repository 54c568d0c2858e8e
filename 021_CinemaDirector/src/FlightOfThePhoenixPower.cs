/*
 * Makes the caster leave a lava pool, jump to a point on a circle inside the arena and strike
 * enemies near the landing point. UnleashPower records the starting yaw, creates the pool and its
 * looping sound, builds one HitData shared by the pool and the landing, attaches a trail and
 * starts MoveCaster. MoveCaster searches for the landing point, turns off knight control during
 * the jump and moves the caster along the position curve. It then removes the trail, restores
 * control and hits enemies in range. ManagePowerDone stops the loop sound and the pool and
 * restores control.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// FlightOfThePhoenix power
/// 
/// -----How to use-----
/// Add the power to the KnightController PowerList
/// </summary>
public class FlightOfThePhoenixPower : Power
{
    private const string MOVE_CASTER = "MoveCaster";
    private const float COMPLETE_REVOLUTION = 360.0f;

    private FlightOfThePhoenixData mTypedPowerData;
    private HitData m_HitData;
    private AudioObject m_HitzoneSfx;
    private FlightOfThePhoenixLavaPool m_Hitzone;
    private PlayingFX m_Trail;
    /// <summary>
    /// Local yaw at unleash time, added to the current yaw when the landing search starts.
    /// </summary>
    private float m_StartingAngle;

    public FlightOfThePhoenixPower()
    {
    }

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as FlightOfThePhoenixData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }
    
    public override void UnleashPower()
    {
        base.UnleashPower();

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_ActivateSfxLinakge, 1.0f);

        m_StartingAngle = mCaster.transform.localEulerAngles.y;

        CreateHitzone();
        m_HitData = new HitData(mTypedPowerData.m_HitzoneFlatDamage, mCaster, mPowerData.m_PowerElement);
        m_HitData.AttackPowerPercent = mTypedPowerData.m_HitzoneRatioDamage;
        m_HitData.PowerColor = mPowerData.PowerColor;
        m_HitData.HitSoundName = mTypedPowerData.m_HitSfxLinkage;
        CreateTrail();

        StopCoroutine(MOVE_CASTER);
        StartCoroutine(MOVE_CASTER);
    }

    private void CreateHitzone()
    {
        // The pool is spawned at the take-off point and stays there while the caster jumps away.
        m_Hitzone = PlayPowerFX(EFX.FLIGHT_OF_THE_PHOENIX, mCaster.transform.position, Vector3.forward).GetComponent<FlightOfThePhoenixLavaPool>();
        PlayPowerFX(mTypedPowerData.m_Burst, mCaster.transform.position, Vector3.forward, 4);

        // Subscribed before Init because Init's coroutine samples right away.
        m_Hitzone.OnCollisionDetected += OnCollisionDetected;
        m_Hitzone.Init(mTypedPowerData.m_HitzoneCooldown, mTypedPowerData.m_HitzoneUpdateInterval);
        m_HitzoneSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSound(mTypedPowerData.m_LoopingSfxLinkage, m_Hitzone.transform.position, 0.0f, 500.0f);

        if(m_HitzoneSfx != null)
        {
            // The reference is cleared once the sound completes, so ManagePowerDone stops only a
            // sound still playing.
            m_HitzoneSfx.SetPlayingCompleteCallback
            ((IAudioObject aAudioObject) =>
                {
                    m_HitzoneSfx = null;
                }
            );
        }
    }
            
    private void OnCollisionDetected(List<GameObject> a_EnemyList)
    {
        // Every reported enemy receives the same HitData.
        for (int i = 0, iMax = a_EnemyList.Count; i < iMax; ++i)
        {
            CharacterController enemy = a_EnemyList[i].GetComponent<CharacterController>();
            if(enemy)
            {
                enemy.ReceiveHit(m_HitData);
            }
        }
    }

    private void CreateTrail()
    {
        m_Trail = PlayPowerFX(EFX.FLIGHT_OF_THE_PHOENIX_TRAIL, mCaster.transform.position, Vector3.forward);
        FXStartColor fxColor = m_Trail.GetComponent<FXStartColor>();
        if(fxColor != null)
        {
            fxColor.SetColor(mTypedPowerData.m_JumpTrailColor);
            fxColor.ActiveTrail(GENERIC_TRAIL_ID.FLIGHT_OF_THE_PHOENIX);
        }

        m_Trail.gameObject.SetActive(false);
        // Parenting to the chest bone makes the trail follow the body during the jump.
        m_Trail.transform.parent = mCaster.KnightVisualRef.ChestBone;
        m_Trail.gameObject.SetActive(true);
    }

    private IEnumerator MoveCaster()
    {
        // Example: a yaw of 30 gives a start angle of 60, so the first candidate lies 6.5 units
        // away at (cos 60, sin 60), about (+3.25, +5.63) in x and z.
        float angle = mCaster.transform.eulerAngles.y + m_StartingAngle;
        Vector3 startingPosition = mCaster.transform.position;
        Vector3 endingPosition = mCaster.transform.position;
        do
        {
            endingPosition.x = mCaster.transform.position.x + mTypedPowerData.m_JumpRadius * Mathf.Cos(angle * Mathf.Deg2Rad);
            endingPosition.z = mCaster.transform.position.z + mTypedPowerData.m_JumpRadius * Mathf.Sin(angle * Mathf.Deg2Rad);

            angle += mTypedPowerData.m_AngleIncrementer;
            // Wraps past a full turn, so 355 plus a step of 10 becomes 5.
            if (angle >= COMPLETE_REVOLUTION)
            {
                angle %= COMPLETE_REVOLUTION;
            }
        }
        while (!MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(endingPosition));
        
        float time = 0.0f;
        float timeRatio = 0.0f;
        Vector3 newPosition = Vector3.zero;

        // Knight control and the selection effect are turned off for the jump.
        PrepareCasterJumping(true);
        mCaster.GetAnimator().Play(mTypedPowerData.m_JumpingAnimLinkage);
        
        while (timeRatio < 1.0f)
        {
            time += Time.deltaTime;
            timeRatio = time / mTypedPowerData.m_JumpDuration;
            timeRatio = timeRatio < 1.0f ? timeRatio : 1.0f;
            
            // Both ends share the caster's height, so the move stays level, and the position curve
            // shapes the speed.
            newPosition = Vector3.Lerp(startingPosition, endingPosition, mTypedPowerData.m_PositionCurve.Evaluate(timeRatio));

            mCaster.transform.position = newPosition;            
            yield return 0;
        }
        
        // Puts the caster exactly on the final lerped point.
        mCaster.transform.position = newPosition;

        if(m_Trail != null)
        {
            m_Trail.AddToPool();
            m_Trail = null;
        }

        PrepareCasterJumping(false);
        HitAfterJump();
    }

    private void PrepareCasterJumping(bool a_IsStarting)
    {
        mCaster.GetKnightController().enabled = !a_IsStarting;
        mCaster.KnightVisualRef.m_SelectedFX.SetActive(!a_IsStarting);
    }

    private void HitAfterJump()
    {
        List<CharacterController> enemyHitList = new List<CharacterController>();
        CharacterController enemy = null;     

        PlayPowerFX(mTypedPowerData.m_CrackFx, mCaster.transform.position, Vector3.forward, mTypedPowerData.m_CrackFxDuration);
        PlayPowerFX(mTypedPowerData.m_SmokeFx, mCaster.transform.position, Vector3.forward, mTypedPowerData.m_SmokeFxDuration);

        do
        {
            // Each call excludes enemies already picked, so the loop gathers distinct enemies in
            // range until none remain.
            enemy = CombatEnemyUtil.GetRandomEnemyInRange(mCaster.transform.position, mTypedPowerData.m_HitzoneAfterJump, enemyHitList);
            if(enemy != null)
            {
                enemyHitList.Add(enemy);
            }
        }while(enemy != null);

        for (int i = 0, iMax = enemyHitList.Count; i < iMax; ++i)
        {
            // The null check skips any entry that is null by the time the hits are dealt.
            if(enemyHitList[i] != null)
            {
                enemyHitList[i].ReceiveHit(m_HitData);
            }
        }
    }
    
    protected override void ManagePowerDone(bool a_IsUsingBaseDone)
    {
        // Stops the loop sound if it has not finished on its own.
        if(m_HitzoneSfx != null)
        {
            m_HitzoneSfx.Stop();
        }

        if (a_IsUsingBaseDone)
        {
            if (m_Hitzone != null)
            {
                m_Hitzone.StopAll();
            }
        }
        else
        {
            if (m_Hitzone != null)
            {
                m_Hitzone.StopAll();
            }
        }

        // Restores control and the selection effect in case the power ends mid-jump.
        PrepareCasterJumping(false);
    }
}
