/*
 * Animation events for a gem panel: using the gem refreshes durability and plays the consume
 * sound, and the end of the animation invokes m_AnimationFinishCallback when one is assigned.
 */
using System;
using UnityEngine;

public class GemInfoPanelCallback : MonoBehaviour 
{
	public GemInfoPanel m_GemInfoPanel;
	public Action m_AnimationFinishCallback = null;
    const string GEM_CONSUMED_SOUND = "ConsumeGem_SFX";

    public void OnGemUsed()
	{
		m_GemInfoPanel.UpdateDurabilityVisual(true);
        GameAudioManager.Instance.Play2DSound(GEM_CONSUMED_SOUND);
	}

	public void OnGemUsedFinishAnimation()
	{
		if ( m_AnimationFinishCallback != null )
		{
			m_AnimationFinishCallback();
		}
	}
}
