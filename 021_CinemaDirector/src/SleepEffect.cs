/*
 * Puts a character to sleep as a stun-priority crowd control named "Asleep". Init flattens the
 * visual's Y scale, plays an FX above it and starts StayAsleep, which waits until half a second is
 * left and then runs the Awaken animation. A second SleepEffect on the same object passes its
 * duration to the running one through ResetDuration and ends itself. EffectDone restores the scale
 * and releases the crowd control only on the running instance.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class SleepEffect : CrowdControlEffect
{
    const float AWAKE_DURATION = 0.5f;
    bool mIsRunning = false;
    const float LOWEST_SCALE = 0.6f;
    const float NORMAL_SCALE = 1f;

    Transform m_Transform;
    Vector3 m_StartingScale;
    PlayingFX mFX;
    StatusEffectData mSleepData;

    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);

        mSleepData = aData;
        m_Transform = m_Controller.VisualTransform;

        // GetComponents includes this component, but its mIsRunning is still false here, so the
        // search only finds an earlier running instance.
        SleepEffect[] sleepEffects = GetComponents<SleepEffect>();
        if (sleepEffects.Length >= 2)
        {
            //Redondant + permet de régler des cas limites, où un call est fait au moment où il pensait partir.

            //Chercher le dernier effet Sleep en liste et vérifier s'il est en cours. 
            for (int i = sleepEffects.Length - 1; i >= 0; i--)
            {
                if (sleepEffects[i].IsRunning())
                {
                    sleepEffects[i].ResetDuration(aData.m_Duration);
                    // Ending before mIsRunning is set makes this duplicate's EffectDone skip the
                    // scale and crowd-control restore, leaving the running instance in charge.
                    EndEffect();
                    return;
                }
            }
        }

        mIsRunning = true;

        if (aData.m_StatusEffectFX != null) {
			Vector3 fxLocation = new Vector3 ();
			fxLocation.x = m_Controller.VisualTransform.position.x;
			fxLocation.z = m_Controller.VisualTransform.position.z;
			fxLocation.y = m_Controller.VisualTransform.position.y + 3f;

            mFX = MonoSingleton<FXManager>.Instance.PlayFX(aData.m_StatusEffectFX, fxLocation, Vector3.zero,
                                                            aData.m_Duration, aData.m_PoolName);

            if (aData.m_FXColorList != null)
                mFX.SetFxColor(aData.m_FXColorList);
        }

        m_StartingScale = m_Transform.localScale;
        m_Transform.localScale = new Vector3(m_Transform.localScale.x, 0.9f, m_Transform.localScale.z);
       
        m_Controller.GetCrowdControlled(
            new CrowdControlledInfo("Asleep", typeof(StunBehavior), ECrowdControlPriority.STUNNED, aData.m_PowerColor,
                new CrowdControlParams
                {
                    m_Duration = aData.m_Duration
                })
        );

        StartCoroutine("StayAsleep");
    }

    public bool IsRunning()
    {
        return mIsRunning;
    }

    IEnumerator StayAsleep()
    {
        // mTimeLeft is counted down by StatusEffect.Update; the wake-up animation fills the last
        // AWAKE_DURATION seconds.
        while(mTimeLeft > AWAKE_DURATION)
        {
            yield return null;
        }

        StartCoroutine("Awaken");
    }

    IEnumerator Awaken()
    {
        //Wake up animation. 0.5s du SpinButt reçu.

        Vector3 newScale = m_Transform.localScale;
        float startingScaleY = m_Transform.localScale.y;
        float endingScaleY = m_StartingScale.y;
        float totalTime = AWAKE_DURATION;
        float timeDone = 0f;
        float ratio = 0f;

        // First phase: lerps Y from its current value back to the starting Y over 0.5 s, clamping
        // the ratio at 1.
        while(timeDone <= totalTime)
        {
            timeDone += Time.deltaTime;
            ratio = timeDone / totalTime;
            ratio = ratio > 1f ? 1f : ratio;

            newScale.y = Mathf.Lerp(startingScaleY, endingScaleY, ratio);
            m_Transform.localScale = newScale;
            yield return 0;
        }

        timeDone = 0f;
        totalTime = 0.3f;
        Vector3 scale = m_StartingScale;
        float mSinIncrement = 0f;

        while(timeDone <= totalTime)
        {
            // Second phase, 0.3 s: Y wobbles around 1 with amplitude 0.4 while the phase grows 50
            // radians per second, about 15 radians or just under two and a half cycles; the last
            // line then sets the starting scale.
            scale.y = Vector3.one.y + Mathf.Sin(mSinIncrement) * 0.4f;

            mSinIncrement += 50f * Time.deltaTime;

            timeDone += Time.deltaTime;
            m_Transform.localScale = scale;
            yield return null;
        }

        m_Transform.localScale = m_StartingScale;
    }

    public void ResetDuration(float aNewDuration)
    {
        // Only a longer duration replaces the timer, and then the crowd control is released and
        // reapplied so its own duration matches.
        if (aNewDuration > mTimeLeft) //Le temps de réveil est de 0.5s.
        {
            mDuration = aNewDuration;
            mTimeLeft = aNewDuration;

            m_Controller.ReleaseCrowdControl("Asleep");
            m_Controller.GetCrowdControlled(
                new CrowdControlledInfo("Asleep", typeof(StunBehavior), ECrowdControlPriority.STUNNED, mSleepData.m_PowerColor,
                    new CrowdControlParams
                    {
                        m_Duration = aNewDuration
                    })
            );
        }

        StopCoroutine("Awaken");
        StopCoroutine("StayAsleep");

        // Flattens Y to 0.2 and restarts the matching coroutine: Awaken when half a second or less
        // is left, with the timer raised to exactly that, otherwise StayAsleep.
        m_Transform.localScale = new Vector3(m_Transform.localScale.x, 0.2f, m_Transform.localScale.z);

        if (mTimeLeft <= AWAKE_DURATION)
        {
            mTimeLeft = AWAKE_DURATION;
            StartCoroutine("Awaken");
        }
        else
        {
            StartCoroutine("StayAsleep");
        }
    }

    protected override void EffectDone()
    {
        if (IsRunning())
        {
            StopAllCoroutines();

            if (mFX)
            {
                mFX.AddToPool();
                mFX = null;
            }

            m_Transform.localScale = m_StartingScale;
            m_Controller.ReleaseCrowdControl("Asleep");
        }
        base.EffectDone();
    }
}
