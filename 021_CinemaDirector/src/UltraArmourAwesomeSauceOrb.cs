/*
 * Moves one orb around the caster. Init slides it from its local start to its ring point over one
 * second. UseOrb slides it back to the holder's center, plays the activation FX there, returns the
 * orb's own pooled FX and then sets IsDone. ManagePowerDone stops the spawn slide, and on cancel
 * it also stops the use slide and returns both effects to the pool.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;

public class UltraArmourAwesomeSauceOrb : MonoBehaviour
{
	private const float ACTIVATION_LIFETIME = 3.0f;
	private const float ACTIVATION_FADE_START = 1.0f;
	private const float GOTOPOSITION_DURATION = 1.0f;

    private Vector3 mTargetPosition;
    private bool mIsDone = false;

    private RData mActivateRData;
    private PlayingFX mActivateFX;

    public void Init(Vector3 aTargetPosition)
    {
        mTargetPosition = aTargetPosition;
        mIsDone = false;
        StartCoroutine(SpawnAnim());
    }

    public void ManagePowerDone(bool aIsPowerCanceled)
    {
        StopCoroutine("SpawnAnim");
        if (aIsPowerCanceled)
        {
            StopAllCoroutines();
            if (mActivateFX != null)
            {
                mActivateFX.AddToPool();
            }
            PlayingFX fx = GetComponent<PlayingFX>();
            if (fx != null)
            {
                fx.AddToPool();
                fx = null;
            }
        }
        // When not canceled, the activation FX is dropped without being pooled, so it plays out
        // its own lifetime.
        mActivateFX = null;
    }

    public void UseOrb(RData aActivateFX)
    {
        mActivateRData = aActivateFX;
        StartCoroutine(UseAnim());
    }

    public bool IsDone
    {
        get
        {
            return mIsDone;
        }
    }

    private IEnumerator SpawnAnim()
    {
        float time = 0.0f;
        Vector3 startPosition = transform.localPosition;
        do
        {
            time += Time.deltaTime;
            // time divided by GOTOPOSITION_DURATION is the lerp fraction. Lerp clamps it, so an
            // overshoot on the last frame lands exactly on the target.
            transform.localPosition = Vector3.Lerp(startPosition, mTargetPosition, time / GOTOPOSITION_DURATION);

            yield return null;
        } while (time < GOTOPOSITION_DURATION);
    }

    private IEnumerator UseAnim()
    {
        float time = 0.0f;
        Vector3 startPosition = transform.localPosition;
        do
        {
            time += Time.deltaTime;

			// Local zero is the holder's origin, which the holder keeps on the caster.
			Vector3 spawnTarget = Vector3.Lerp( startPosition, Vector3.zero, time / GOTOPOSITION_DURATION );
            transform.localPosition = spawnTarget;


            yield return null;
        } while (time < GOTOPOSITION_DURATION);

		// Lives 3 s and starts fading at 1 s, at the world position the orb reached.
		mActivateFX = MonoSingleton<FXManager>.Instance.PlayFX(mActivateRData, transform.position, Vector3.forward, ACTIVATION_LIFETIME, "Power", ACTIVATION_FADE_START, false, false);

        // The orb is itself a pooled PlayingFX, and returning it removes the orb before IsDone is
        // set.
        PlayingFX fx = GetComponent<PlayingFX>();
        if (fx != null)
        {
            fx.AddToPool();
            fx = null;
        }
        mIsDone = true;
    }
}
