/*
 * Tips a tree over when an object on the FORTREX or ROCK layer enters its trigger, and straightens
 * it once that object is more than 4 units away. Bend first turns the tree about Y toward the
 * stomper, then lerps it to 85 degrees of Z roll over 0.2 s. UnBend lerps back to the facing
 * rotation over 0.2 s. Unlike the house, a bent tree can be bent again by a new entry.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;

public class MapTree : MonoBehaviour
{
    private Quaternion mStartRotation;
    private Quaternion mBendedRotation;
    private bool mIsBended;
    private Transform mStomperRef;

	private void Start ()
    {
        mStartRotation = transform.rotation;
        mBendedRotation = mStartRotation;
    }

    private void Update()
    {
        if (mIsBended && Vector3.Distance(transform.position, mStomperRef.position) > 4.0f)
        {
            mIsBended = false;
            StopAllCoroutines();
            StartCoroutine("UnBend");
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerConstants.FORTREX || other.gameObject.layer == LayerConstants.ROCK)
        {
            StopAllCoroutines();
            StartCoroutine("Bend", other.transform);
            // Set after StartCoroutine, which has already run Bend up to its first yield, so
            // mStomperRef is assigned before Update uses it.
            mIsBended = true;
        }
    }

    private IEnumerator Bend(Transform aStomper)
    {
        AudioManager.Instance.PlaySound(GameAudioManager.eGameSFX.Bending_Tree, transform);
        mStomperRef = aStomper;

        Vector3 lookPos = mStomperRef.position;
        lookPos.y = transform.position.y;
        // Flattening the target's height keeps the turn to a yaw only, with no tilt.
        transform.LookAt(lookPos, Vector3.up);
        // This overwrites the rotation saved in Start, so UnBend returns the tree to this facing,
        // not to its original yaw.
        mStartRotation = transform.rotation;

        Vector3 euler = mStartRotation.eulerAngles;
        euler.z = 85;
        mBendedRotation.eulerAngles = euler;

        float totalTime = 0.2f;
        float timeDone = 0.0f;
        while (timeDone <= totalTime)
        {
            transform.rotation = Quaternion.Lerp(mStartRotation, mBendedRotation, timeDone / totalTime);
            timeDone += Time.deltaTime;
            yield return null;
        }

        transform.rotation = mBendedRotation;
    }

    private IEnumerator UnBend()
    {
        AudioManager.Instance.PlaySound(GameAudioManager.eGameSFX.Releasing_Tree, transform);
        // Starts from the current rotation, so a tree released mid-bend eases back from that
        // partial angle.
        mBendedRotation = transform.rotation;

        float totalTime = 0.2f;
        float timeDone = 0.0f;
        while (timeDone <= totalTime)
        {
            transform.rotation = Quaternion.Lerp(mBendedRotation, mStartRotation, timeDone / totalTime);
            timeDone += Time.deltaTime;
            yield return null;
        }

        transform.rotation = mStartRotation;
    }
}
