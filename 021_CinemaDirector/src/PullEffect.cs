/*
 * Drags a character toward a fixed point through its rigidbody each frame, with an optional sound
 * at start and an FX attached while it lasts, which fades out over one second when the effect
 * ends.
 */
using BelmeZa;
using UnityEngine;

public class PullEffect : CrowdControlEffect
{
    Vector3         m_PullOrigin;
    float           m_Acceleration;
    Rigidbody       m_CachedRigidbody;
    PlayingFX       m_FX;
	
    public PullEffect()
	{}

	public override void Init(StatusEffectData aData)
	{
		base.Init(aData);

        PullEffectData typedData = aData as PullEffectData;
        m_PullOrigin = typedData.m_PullOrigin;
        m_Acceleration = typedData.m_PullAcc;
        m_CachedRigidbody = GetComponent<Rigidbody>();

        if (!string.IsNullOrEmpty(typedData.m_SoundToPlayOnInit))
        {
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(typedData.m_SoundToPlayOnInit, transform.position);
        }

        if (!RData.IsNullOrEmpty(typedData.m_FXToPlayOnHit))
        {
            m_FX = MonoSingleton<FXManager>.Instance.PlayFX(typedData.m_FXToPlayOnHit, transform.position,
                Vector3.zero, 0f, typedData.m_FXToPlayOnHit_Pool);
            m_FX.transform.parent = transform;
        }
    }
    protected override void Update()
    {
        base.Update();
        Vector3 diff = m_PullOrigin - transform.position;
        // 0.1 is a squared distance, so pulling stops once within about 0.32 units of the origin.
        if(diff.sqrMagnitude > 0.1f)
        {
            // Scaled by deltaTime, so an acceleration of 10 at 50 frames per second adds 0.2
            // velocity per frame toward the origin.
            m_CachedRigidbody.AddForce(diff.normalized * m_Acceleration * Time.deltaTime
                , ForceMode.VelocityChange);
        }
    }

    protected override void EffectDone()
    {
        if (MonoSingleton<FXManager>.IsInstantiated && m_FX != null)
        {
            m_FX.FadeAndAddToPool(1f);
            m_FX = null;
        }
        base.EffectDone();
    }
}
