/*
 * Wind armor that bounces projectiles away from its center. Init hooks the collision sampler and
 * starts the sounds, and CleanUp stops the loop and unhooks. The two calls must alternate to avoid
 * duplicate handlers.
 */
using UnityEngine;
using BelmeZa;
using BelmeZa.CommonInterface;
	

public class
	WindOutcomeArmor : UnityBehaviour
{
	public CollisionSampler			m_Sampler;
	
	private	WindOutcomeData			m_Data;

	private	AudioObject				m_LoopSFX;

	public void
		Init(WindOutcomeData aData)
	{
		m_Data = aData;
		m_Sampler.OnCollisionStart += OnCollidedWith;
		
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_Data.m_WindArmor_Appear_SFX, 1f, 0f);
		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_Data.m_WindArmor_Loop_SFX, transform, 1f, m_Data.m_Duration - 1f);
		if (m_LoopSFX != null)
		{
			m_LoopSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
			{
				// Nulled on completion so CleanUp skips a finished sound.
				m_LoopSFX = null;
			});
		}
	}

	private void
		OnCollidedWith(GameObject aObject)
	{
		Vector3			bounceDir;
		Projectile		proj = aObject.GetComponent<Projectile>();
		
		if (proj != null)
		{
			// The bounce points from the armor's center out through the projectile.
			bounceDir = (proj.transform.position - transform.position).normalized;
			proj.Bounce(bounceDir);
		}
	}

	public void
		CleanUp()
	{
		if (m_LoopSFX != null)
		{
			m_LoopSFX.Stop();
		}

		m_Sampler.OnCollisionStart -= OnCollidedWith;
	}
}
