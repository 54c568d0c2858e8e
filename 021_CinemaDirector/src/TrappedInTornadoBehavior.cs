/*
 * Spins a character around a tornado while it rises, then drops it. OnEnter takes the tornado
 * transform and an effect, adds a death lock and turns off gravity. OnUpdate sets the Rigidbody
 * velocity each frame until the local height reaches 5. ReleaseFromTornado then restores gravity,
 * and a coroutine waits for the landing before it returns the effect, removes the lock and ends
 * the behavior.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class TrappedInTornadoBehavior : CrowdControledBehaviour
{
    const string STR_TORNADO_DEATHLOCK = "TrappedInTornado";
    float mSpinRadius = 2f;
    float mSpinSpeed = 0.4f;
    CharacterController mCharacter;
    bool mReleased;
    Transform mTornado;
    Rigidbody m_Body;
    PlayingFX m_EffectFX;
    bool m_FallCoroutineStarted;

    void OnDestroy()
    {
        if (m_FallCoroutineStarted)
        {
            FellOnTheFloor();
            m_FallCoroutineStarted = false;
            StopCoroutine(WaitAndRelease());
        }
    }

    public override void OnEnter(object[] aParams)
    {
        base.OnEnter(aParams);

        mTornado = aParams[0] as Transform;
        m_EffectFX = (PlayingFX) aParams[1];
        m_Body = GetComponent<Rigidbody>();
        mCharacter = GetComponent<CharacterController>();
        mCharacter.AddDeathLock(STR_TORNADO_DEATHLOCK);

        m_Body.useGravity = false;
    }

    public override void OnUpdate()
    {
        if (!mReleased)
        {
            Vector3 position = transform.position;
            position.y = mTornado.position.y;
            // The offset is the horizontal vector from the tornado's axis to the character. Its
            // cross product with up is a tangent of the same length, so the target is the offset
            // turned 45 degrees and stretched to the 2-unit spin radius.
            Vector3 offset = position - mTornado.position;
            Vector3 tangent = Vector3.Cross(offset, Vector3.up);
            Vector3 target = Vector3.RotateTowards(offset, offset + tangent, 4f, 4f);
            target = target.normalized * mSpinRadius;
            Vector3 velocity = target - offset;
            velocity.y = 0.3f;
            m_Body.velocity = velocity * mSpinSpeed;
            // The spin speed grows 5% per frame up to 10, so starting from 0.4 it reaches the cap
            // after about 66 frames.
            mSpinSpeed *= 1.05f;
            mSpinSpeed = Mathf.Min(mSpinSpeed, 10f);
            if (transform.localPosition.y >= 5f)
            {
                ReleaseFromTornado();
            }
        }
    }

    public void ReleaseFromTornado()
    {
        if (!mReleased)
        {
            mReleased = true;
            m_Body.velocity *= 0.3f;
            m_Body.useGravity = true;
            StartCoroutine(WaitAndRelease());
        }
    }

    private IEnumerator WaitAndRelease()
    {
        m_FallCoroutineStarted = true;
        while (!mCharacter.IsGrounded())
        {
            yield return null;
        }
        m_FallCoroutineStarted = false;
        FellOnTheFloor();
    }

    private void FellOnTheFloor()
    {
        if (m_EffectFX != null)
        {
            m_EffectFX.AddToPool();
        }
        mCharacter.RemoveDeathLock(STR_TORNADO_DEATHLOCK);
        OnBehaviorDone();
    }
    
    /// <summary>
    /// An interruption releases the character instead of ending the behavior at once, so it still
    /// falls and lands before the behavior finishes.
    /// </summary>
    public override void OnInterrupted()
    {
        ReleaseFromTornado();
    }
}
