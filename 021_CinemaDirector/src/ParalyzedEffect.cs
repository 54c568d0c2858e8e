/*
 * Freezes a character's animation for the effect's duration by putting it under the
 * AnimationStopped crowd control, with an optional attached FX. EffectDone releases that control
 * under the same key and pools the FX; Reset also resets the StopAnimationBehaviour when the
 * controller has one.
 */
using BelmeZa;
using UnityEngine;

public class ParalyzedEffect : CrowdControlEffect
{
    StatusEffectData    m_Data;
    PlayingFX           m_FX;
	
    public ParalyzedEffect()
	{}

	public override void Init(StatusEffectData aData)
	{
		base.Init(aData);
        m_Data = aData;

        if (m_Data.m_StatusEffectFX != null)
        {
            // The last argument is duration minus fade time, so a 3 second effect with a 0.5
            // second fade passes 2.5.
            m_FX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_StatusEffectFX, m_Controller.transform.position, 
				Vector3.zero, m_Data.m_Duration, m_Data.m_PoolName, m_Data.m_Duration-m_Data.m_FadeTime);
            m_FX.transform.parent = m_Controller.transform;
        }

        // aData must be a ParalyzedEffectData, since the cast supplies the visual given to the
        // crowd control.
        m_Controller.GetCrowdControlled(new CrowdControlledInfo("AnimationStopped", typeof(StopAnimationBehaviour), ECrowdControlPriority.ANIMATION_STOPPED
            , aData.m_PowerColor, aData.m_Duration, (aData as ParalyzedEffectData).m_CCBehaviorVisual));
    }

	protected override void EffectDone()
    {
        m_Controller.ReleaseCrowdControl("AnimationStopped");
        
        if (m_FX != null)
        {
            m_FX.AddToPool();
            m_FX = null;
        }

		base.EffectDone();
	}

    public override void Reset()
    {
        base.Reset();

        StopAnimationBehaviour anim = m_Controller.GetComponent<StopAnimationBehaviour>();
        if (anim != null)
        {
            anim.Reset();
        }
    }
}
