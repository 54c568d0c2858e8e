/*
 * Lifts a character straight up, holds it there, then lowers it back to where it started. OnEnter
 * reads the ascension time, the hold time and the height offset, turns off physics and starts the
 * GoTo coroutine. On landing, GoTo raises OnEnemyGrounded and then ends the behavior, which
 * restores physics.
 */
using System;
using UnityEngine;
using System.Collections;
using BelmeZa;
using Random = UnityEngine.Random;

public class LevitateBahavior : CrowdControledBehaviour
{
  
    private const string GO_TO_ID = "GoTo";
    private const int ASCENSION_DURATION_INDEX = 0;
    private const int LEVITATE_DURATION_INDEX = 1;
    private const int POSITION_INDEX = 2;

    private float m_AscensionDuration;
    private float m_LevitateDuration;
    private float m_NewY;

    public event Action<CharacterController, LevitateBahavior> OnEnemyGrounded;

    public override void OnEnter(object[] aParams)
    {
        base.OnEnter(aParams);

        m_AscensionDuration = (float)aParams[ASCENSION_DURATION_INDEX];
        m_LevitateDuration = (float)aParams[LEVITATE_DURATION_INDEX];
        m_NewY = (float)aParams[POSITION_INDEX];

        m_Character.GoIdle();
        m_Character.DisablePhysics(true, true, true);

        // The coroutine is started by name so the string StopCoroutine here and in OnBehaviorDone
        // can stop it; stopping it first restarts it rather than running it twice when the
        // behavior is entered again.
        StopCoroutine(GO_TO_ID);
        StartCoroutine(GO_TO_ID);
    }

    IEnumerator GoTo()
    {

        Vector3 startingPos = m_Character.transform.position;
        Vector3 newPos = m_Character.transform.position;
        newPos.y += m_NewY;

        float time = 0f;
        float ratio = 0f;

        while (time < m_AscensionDuration)
        {
            time += Time.deltaTime;
            // The ratio is clamped to 1 so the last frame lands exactly on the target; e.g. an
            // ascension of 0.5 s at 0.2 s frames gives 0.4, 0.8, then 1.2 clamped to 1.
            ratio = time / m_AscensionDuration;
            ratio = ratio <= 1f ? ratio : 1f;
            m_Character.transform.position = Vector3.Lerp(startingPos, newPos, ratio);

            yield return null;
        }

        yield return new WaitForSeconds(m_LevitateDuration);
        
        time = 0f;
        ratio = 0f;

        // The descent reuses the ascension time, so the rise and the fall take equally long.
        while (time < m_AscensionDuration)
        {
            time += Time.deltaTime;
            ratio = time / m_AscensionDuration;
            ratio = ratio <= 1f ? ratio : 1f;
            m_Character.transform.position = Vector3.Lerp(newPos, startingPos, ratio);

            yield return null;
        }

        if (this.OnEnemyGrounded != null)
        {
            this.OnEnemyGrounded(this.m_Character, this);
        }

        yield return null;

        OnBehaviorDone();
    }
    
    public override void OnUpdate()
    {

    }

    protected override void OnBehaviorDone()
    {
        m_Character.EnablePhysics();
        StopCoroutine(GO_TO_ID);
        base.OnBehaviorDone();
    }
}
