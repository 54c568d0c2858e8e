/*
 * Turns an enemy into a temporary ally of its caster by giving it the caster's layer and a glow FX
 * on its hit FX parent. When the base timer runs out, Update knocks the enemy out once. EffectDone
 * pools the glow, prepares an inactive death FX if the enemy has none, and puts the enemy back on
 * the enemy layer.
 */
using BelmeZa;
using UnityEngine;

public class SummonedAllyEffect : StatusEffect
	{
		PlayingFX m_GlowEffect;
		SummonedAllyEffectData m_Data;
		EnemyController m_EnemyController;		
		bool m_IsUpdateLocked;

		public SummonedAllyEffect()
		{
		}

		public override void Init(StatusEffectData aStatusData)
		{
			// Reset in Init; Update and EffectDone set it, so GoKO runs at most once per Init.
			m_IsUpdateLocked = false;
			m_Data = aStatusData as SummonedAllyEffectData;
			m_EnemyController = base.gameObject.GetComponent<EnemyController>();

			if (m_Data.m_Caster != null)
			{
				gameObject.layer = m_Data.m_Caster.gameObject.layer;
			}
			
			m_GlowEffect = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_GlowEffect, transform.position, Vector3.zero, 0f, "Power");
			// Requires an EnemyVisualReference on the same object; localPosition is zeroed after
			// parenting so the glow sits on HitFXParent itself.
			m_GlowEffect.transform.SetParent(transform.GetComponent<EnemyVisualReference>().HitFXParent);
			m_GlowEffect.transform.localPosition = Vector3.zero;
			// Base Init runs last, after the layer and glow are set up.
			base.Init(aStatusData);
		}

		protected override void Update()
		{
			base.Update();

			if (mTimeLeft <= 0f && !m_IsUpdateLocked)
			{        
                m_EnemyController.GoKO();
				m_IsUpdateLocked = true;
			}
		}

		protected override void EffectDone()
		{
			if (m_GlowEffect != null)
			{
				m_GlowEffect.AddToPool();
				m_GlowEffect = null;
			}

			if (m_EnemyController.m_EnemyDeathFX == null)
			{
				PlayingFX temp = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_DeathFX, m_EnemyController.VisualReference.HitFXParent.position, Vector3.zero, 3.0f, "Power");
                // Created inactive and stored on the enemy, so it is prepared here but not shown.
                temp.gameObject.SetActive(false);
				m_EnemyController.m_EnemyDeathFX = temp;
			}

            gameObject.layer = LayerConstants.ENEMY;
			m_IsUpdateLocked = true;

			base.EffectDone();
		}
	}
