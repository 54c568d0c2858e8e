/*
 * Pulls a character up on a beam and slams it back down for a damage hit. OnEnter reads the
 * upgraded damage, the remaining duration, the power data and the caster, then starts
 * UpdateBehavior. UpdateBehavior waits out the knockback, runs MoveCharacterUp and
 * MoveCharacterDown in turn, then applies the hit, restores physics and ends. OnBehaviorDone stops
 * all three coroutines by name and returns both beam effects to their pool, so ending early is
 * handled too.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class TractorBeamBehavior : CrowdControledBehaviour
{
    private const string UPDATE_BEHAVIOR_ID = "UpdateBehavior";
    private const string MOVE_CHARACTER_UP_ID = "MoveCharacterUp";
    private const string MOVE_CHARACTER_DOWN_ID = "MoveCharacterDown";
    private const float KNOCK_BACK_DURATION = 0.5f;
    private const float GO_DOWN_DURATION = 0.2f;

    CharacterController mCharacter;

    int mDamageUpgraded;
    TractorBeamData mTypedPowerData;

    CharacterController mCaster;

    PlayingFX m_FXTractorBeamUp;
    PlayingFX m_FXTractorBeamDown;

    float m_StartingY;
    float m_BeamUpTime;

    public override void OnEnter(object[] aParams)
    {
        base.OnEnter(aParams);
        mDamageUpgraded = (int)aParams[0];
        float durationLeft = (float)aParams[1];
        // Subtracting 0.7 leaves room for the 0.5 s knockback wait and the 0.2 s descent, so with
        // 2 s left the rise takes 1.3 s and the whole sequence takes 2 s.
        m_BeamUpTime = durationLeft - 0.7f;
        mTypedPowerData = aParams[2] as TractorBeamData;
        mCaster = aParams[3] as CharacterController;
        mCharacter = GetComponent<CharacterController>();

        // The coroutine is started by name so the string StopCoroutine calls in OnBehaviorDone can
        // stop it; stopping it first restarts it when the behavior is entered again.
        StopCoroutine(UPDATE_BEHAVIOR_ID);
        StartCoroutine(UPDATE_BEHAVIOR_ID);
    }

    private IEnumerator MoveCharacterUp()
    {
        mCharacter.DisablePhysics(true, true, true);
        MonoSingleton<AudioManager>.Instance.PlaySound("Power_TractorBeam");
        m_FXTractorBeamUp = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.FXTractorBeamUp, mCharacter.transform.position, Vector3.forward, m_BeamUpTime, "Power");
        float time = 0f;
        float ratio = 0f;
        Vector3 newPos = transform.position;
        m_StartingY = transform.position.y;
        // The top of the beam is an absolute Y taken from the power data, not an offset from the
        // start height.
        float endingY = mTypedPowerData.m_BeamUpMaxY;
        AnimationCurve animationCurve = mTypedPowerData.m_BeamUpCurve;

        // The loop uses <= and clamps the ratio, so the last frame evaluates the curve at 1 and
        // reaches the top exactly.
        while (time <= m_BeamUpTime)
        {
            time += Time.deltaTime;
            ratio = time / m_BeamUpTime;
            ratio = ratio <= 1f ? ratio : 1f;
            newPos.y = Mathf.Lerp(m_StartingY, endingY, animationCurve.Evaluate(ratio));
            mCharacter.transform.position = newPos;

            yield return null;
        }
    }

    private IEnumerator MoveCharacterDown()
    {
        float time = 0f;
        float ratio = 0f;
        Vector3 newPos = transform.position;
        float startingY = newPos.y;
        // The character comes back to the height recorded before the rise, not to the ground.
        float endingY = m_StartingY;
        AnimationCurve animationCurve = mTypedPowerData.m_BeamDownCurve;

        while (time <= GO_DOWN_DURATION)
        {
            time += Time.deltaTime;
            ratio = time / GO_DOWN_DURATION;
            ratio = ratio <= 1f ? ratio : 1f;
            newPos.y = Mathf.Lerp(startingY, endingY, animationCurve.Evaluate(ratio));
            mCharacter.transform.position = newPos;

            yield return null;
        }
    }

    private IEnumerator UpdateBehavior()
    {
        
        yield return new WaitForSeconds(KNOCK_BACK_DURATION);

        StopCoroutine(MOVE_CHARACTER_UP_ID);
        yield return StartCoroutine(MOVE_CHARACTER_UP_ID);

        PlayBeamDownFx();

        StopCoroutine(MOVE_CHARACTER_DOWN_ID);
        yield return StartCoroutine(MOVE_CHARACTER_DOWN_ID);

        MonoSingleton<AudioManager>.Instance.PlaySound("TractorBeam_Hit_SFX");
        AddHit();
        mCharacter.EnablePhysics();

        OnBehaviorDone();
    }

    private void PlayBeamDownFx()
    {
        Vector3 position = mCharacter.transform.position;
        // The beam-down effect is placed at y 0 under the character, not at the character's
        // height.
        position.y = 0f;
        m_FXTractorBeamDown = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.FXTractorBeamDown, position, Vector3.forward, mTypedPowerData.BeamDownTime, "Power");
    }

    private void AddHit()
    {
        HitData hitData = new HitData(mDamageUpgraded, mCaster, mTypedPowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = mTypedPowerData.m_AttackPowerPercent,
            PowerColor = mTypedPowerData.GenericData.PowerColor,
            HitStrength = EHitStrength.MEDIUM
        };
        mCharacter.ReceiveHit(hitData);
    }

    public override void OnUpdate()
    {

    }

    protected override void OnBehaviorDone()
    {
        StopCoroutine(UPDATE_BEHAVIOR_ID);
        StopCoroutine(MOVE_CHARACTER_UP_ID);
        StopCoroutine(MOVE_CHARACTER_DOWN_ID);

        if (m_FXTractorBeamUp != null)
        {
            m_FXTractorBeamUp.AddToPool();
            // Setting the reference to null after returning the effect to the pool keeps a second
            // call from returning the same effect twice.
            m_FXTractorBeamUp = null;
        }
        if (m_FXTractorBeamDown != null)
        {
            m_FXTractorBeamDown.AddToPool();
            m_FXTractorBeamDown = null;
        }

        mCharacter.EnablePhysics();
        base.OnBehaviorDone();
    }
}
