/*
 * Squashes a house when an object on the FORTREX layer enters its trigger, and restores it once
 * that object is more than 4 units away. Squish scales the house over 0.2 s. UnSquish waits a
 * random 0.2–1 s, grows it back over 0.1 s, then wobbles its height for 0.3 s. Both coroutines
 * start by name after StopAllCoroutines, so only one runs at a time.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class MapHouse : MonoBehaviour
{
    private Vector3 mStartScale;
    private Vector3 mSquisedScale;
    /// <summary>
    /// Set as Squish's first step. StartCoroutine runs that step at once, so this flag and
    /// mStomperRef are both in place before Update reads them.
    /// </summary>
    private bool mIsSquished;
    private Transform mStomperRef;

    private void Start()
    {
        mStartScale = transform.localScale;
        mSquisedScale = mStartScale;
    }

    private void Update()
    {
        if(mIsSquished && Vector3.Distance(transform.position, mStomperRef.position) > 4.0f)
        {
            mIsSquished = false;
            StopAllCoroutines();
            StartCoroutine("UnSquish");
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if(!mIsSquished && other.gameObject.layer == LayerConstants.FORTREX)
        {
            StopAllCoroutines();
            StartCoroutine("Squish", other.transform);
        }
    }

    private IEnumerator Squish(Transform aStomper)
    {
        mIsSquished = true;
        mStomperRef = aStomper;
        mSquisedScale = mStartScale*2.0f;
        // Example: a start scale of (1,1,1) squashes to (2, 0.1, 2), which is wider and flat.
        mSquisedScale.y = 0.1f;
        float totalTime = 0.2f;
        float timeDone = 0.0f;
        if (aStomper.gameObject.layer == LayerConstants.FORTREX)
        {
            GameAudioManager.Instance.Play3DSound(GameAudioManager.eGameSFX.Bending_House, aStomper.position);
        }
        while(timeDone <= totalTime)
        {
            transform.localScale = Vector3.Lerp(mStartScale, mSquisedScale, timeDone / totalTime);
            timeDone += Time.deltaTime;
            yield return null;
        }

        // The loop can stop short of t = 1, so the end scale is snapped here.
        transform.localScale = mSquisedScale;
    }

    private IEnumerator UnSquish()
    {
        yield return new WaitForSeconds(Random.Range(0.2f, 1.0f));
        //SFX_ShirnkingHouse
        AudioManager.Instance.PlaySound(GameAudioManager.eGameSFX.Shrinking_House, transform);
        // Starts from the current scale rather than the full squash, so a house restored
        // mid-squish grows back from where it stopped.
        mSquisedScale = transform.localScale;
        float totalTime = 0.1f;
        float timeDone = 0.0f;
        while (timeDone <= totalTime)
        {
            transform.localScale = Vector3.Lerp(mSquisedScale, mStartScale, timeDone / totalTime);
            timeDone += Time.deltaTime;
            yield return null;
        }

        timeDone = 0;
        totalTime = 0.3f;
        Vector3 scale = mStartScale;
        float mSinIncrement = 0f;
        while (timeDone <= totalTime)
        {
            // The sine phase advances 50 radians per second. Over 0.3 s that is about 15 radians,
            // or roughly 2.4 bounces of ±0.4 on the height.
            scale.y = mStartScale.y + Mathf.Sin(mSinIncrement) * 0.4f;
            mSinIncrement += 50.0f * Time.deltaTime;
            transform.localScale = scale;
            timeDone += Time.deltaTime;
            yield return null;
        }

        transform.localScale = mStartScale;
    }
}
