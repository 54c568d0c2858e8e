/*
 * Flattens a character's visual to a Y scale of 0.2 and stuns it through a crowd control named
 * "Squished". StaySquished waits until half a second is left, then Unsquish springs the scale
 * back. A second SquishedEffect on the same object passes its duration to the running one through
 * ResetDuration and ends itself, so only one squash is active.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class SquishedEffect : CrowdControlEffect
{
    const float UNSQUISH_DURATION = 0.5f;
    bool mIsRunning = false;

    Transform m_Transform;
    Vector3 m_StartingScale;

    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);

        m_Transform = m_Controller.VisualTransform;

        // The array includes this component, whose mIsRunning is still false, so only an earlier
        // running instance can take over.
        SquishedEffect[] squishedEffects = GetComponents<SquishedEffect>();
        if(squishedEffects.Length >= 2)
        {
            //Redondant + permet de régler des cas limites, où un call est fait au moment où il pensait partir.

            //Chercher le dernier effet Squish en liste et vérifier s'il est en cours. 
            for (int i = squishedEffects.Length-1; i >= 0; i--)
            {
                if (squishedEffects[i].IsRunning())
                {
                    squishedEffects[i].ResetDuration(aData.m_Duration);
                    // This duplicate ends before mIsRunning is set, so its EffectDone leaves the
                    // scale and the crowd control to the running instance.
                    EndEffect();
                    return;
                }
            }
        }

        mIsRunning = true;

        m_StartingScale = m_Transform.localScale;
        m_Transform.localScale = new Vector3(m_Transform.localScale.x, 0.2f, m_Transform.localScale.z);

        m_Controller.GetCrowdControlled(
            new CrowdControlledInfo("Squished", typeof(StunBehavior), ECrowdControlPriority.STUNNED, aData.m_PowerColor,
                new CrowdControlParams
                {
                    m_Duration = aData.m_Duration
                })
        );

        StartCoroutine("StaySquished");
    }

    public bool IsRunning()
    {
        return mIsRunning;
    }

    IEnumerator StaySquished()
    {
        while(mTimeLeft > UNSQUISH_DURATION)
        {
            yield return null;
        }

        StartCoroutine("Unsquish");
    }

    IEnumerator Unsquish()
    {
        //Unsquish animation. Final 0.5s of the controller.
        Vector3 newScale = m_Transform.localScale;
        float startingScaleY = m_Transform.localScale.y;
        float endingScaleY = m_StartingScale.y;
        // The lerp back takes 0.1 s and the wobble after it 0.3 s, so the animation ends about 0.1
        // s before the 0.5 s window closes.
        float totalTime = 0.1f;
        float timeDone = 0f;
        float ratio = 0f;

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
            // Y wobbles around 1 with amplitude 0.4 while the phase grows 50 radians per second;
            // the line after the loop then sets the starting scale.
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
        // Only the effect's own timer is lengthened; the crowd control keeps the duration given in
        // Init.
        if (aNewDuration > mTimeLeft) //On veut éviter les durées trop courtes.
        {
            mDuration = aNewDuration;
            mTimeLeft = aNewDuration;
        }

        StopCoroutine("Unsquish");
        StopCoroutine("StaySquished");

        m_Transform.localScale = new Vector3(m_Transform.localScale.x, 0.2f, m_Transform.localScale.z);

        // With half a second or less left, the timer is set to exactly that and Unsquish starts;
        // otherwise StaySquished waits again.
        if (mTimeLeft <= UNSQUISH_DURATION)
        {
            mTimeLeft = UNSQUISH_DURATION;
            StartCoroutine("Unsquish");
        }
        else
        {
            StartCoroutine("StaySquished");
        }
    }

	protected override void EffectDone()
    {
        // Non-running duplicates skip this so they do not overwrite the running instance's scale.
        if(IsRunning())
        {
            StopCoroutine("Unsquish");
            StopCoroutine("StaySquished");

            m_Transform.localScale = m_StartingScale;
            m_Controller.ReleaseCrowdControl("Squished");
        }
        base.EffectDone();
    }
}
