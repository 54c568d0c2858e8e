/*
 * Grants the caster a timed aura that marks enemies with a loot modifier that raises memory bit
 * drops. Cast hands UnleashPower to the caster as its callback. UnleashPower starts the visuals, a
 * looping sound and three coroutines: a volume fade-in, a fade-out timed against the power
 * duration, and a loop that tags untagged living enemies every two seconds. The looping sound is
 * shared through m_LoopingSFX, which its completion callback sets to null so the fades stop
 * touching it. ManagePowerDone stops every coroutine, ends the modifier on living enemies and
 * stops the sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class GloryOfKnightonPower : Power
{

		/// <summary>
		/// These strings name coroutine methods, so they must match LoopingSfxSpawnIn and
		/// LoopingSfxSpawnOut exactly for the string forms of StartCoroutine and StopCoroutine to
		/// find them.
		/// </summary>
		const string LOOPING_SFX_SPAWN_IN = "LoopingSfxSpawnIn";
		const string LOOPING_SFX_SPAWN_OUT = "LoopingSfxSpawnOut";

        private GloryOfKnightonData mTypedPowerData;

        private List <CharacterController> m_Enemies;
		
		/// <summary>
		/// Null once the sound finishes or the power ends; the fade loops test it on every frame.
		/// </summary>
		private AudioObject				   m_LoopingSFX;

        public GloryOfKnightonPower ()
        {
        }

        public override void Cast()
        {
			this.mTypedPowerData = this.mPowerData.SpecificData as GloryOfKnightonData;
            
			this.mCaster.CastPower(this.mPowerData.PowerID, UnleashPower);

        }

        public override void UnleashPower()
        {
            base.UnleashPower();

			MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("KnightCrownAppears", mCaster.transform);
            
			PlayPowerFX(this.mTypedPowerData.m_GloryofKnighton_Rise, this.mCaster.transform.position, Vector3.zero, GetDuration()+ this.mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration(),false);
            GameObject tRisingFX = PlayPowerFX(this.mTypedPowerData.m_GerericRiseUpCasting, this.mCaster.transform.position, Vector3.zero, GetDuration()+ this.mTypedPowerData.m_WaitingTimeFadeParticules, GetDuration(),false).gameObject;
            tRisingFX.GetComponent<FXStartColor>().SetColor(this.mTypedPowerData.m_GenericRiseUpCastingColor);
			
			m_LoopingSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("EnemyCrownAppears", mCaster.transform);
			
			if( m_LoopingSFX != null)
			{
				m_LoopingSFX.SetPlayingCompleteCallback( delegate(IAudioObject aAudioObject)
				{
					m_LoopingSFX = null;
				});
				
				// Starts silent so that LoopingSfxSpawnIn can raise it from zero.
				m_LoopingSFX.volume = 0;
			}
			
			StopCoroutine( LOOPING_SFX_SPAWN_IN );
			StartCoroutine( LOOPING_SFX_SPAWN_IN );
		    
			StopCoroutine( LOOPING_SFX_SPAWN_OUT );
			StartCoroutine( LOOPING_SFX_SPAWN_OUT );
			
			// Started by reference rather than by name, so only StopAllCoroutines in
			// ManagePowerDone ends this endless loop.
			StartCoroutine(AppearLittleCrowns());
			
        }

        IEnumerator AppearLittleCrowns()
        {
            while (true)
            {
                yield return new WaitForSeconds(2f);

                // The list is rebuilt on each pass, so enemies that spawn during the power get the
                // modifier within about two seconds; enemies already carrying it are skipped.
                m_Enemies = CombatEnemyUtil.GetEnemyAliveListExcept(new List<CharacterController>());

                for (int i = 0; i < m_Enemies.Count; ++i)
                {
                    if (m_Enemies[i].GetComponent<LootMemoryBitModifier>() == null)
                    {
                        AddEffect((EnemyController)m_Enemies[i]);
                    }
                }
            }
        }
		
		IEnumerator LoopingSfxSpawnIn()
		{
			float time = 0;
			float maxVolume = MonoSingleton<GameAudioManager>.Instance.GetCategoryVolume(SoundCategory.POWER_SFX);
			
			while( time < mTypedPowerData.m_LoopingSfxSpawnInDelay
			       && m_LoopingSFX != null )
			{
				time += Time.deltaTime;
				
				// Linear ramp capped at the power sound category volume: with a 2 second delay and
				// a category volume of 0.8, the volume is 0.5 after 1 second and holds at 0.8 from
				// 1.6 seconds on.
				float currentVolume = time / mTypedPowerData.m_LoopingSfxSpawnInDelay;
				
				m_LoopingSFX.volume = currentVolume <= maxVolume ? currentVolume : maxVolume;
				
				yield return 0;
			}
		}
		

		IEnumerator LoopingSfxSpawnOut()
		{
			float time = 0;
			
			// Idles until only the fade-out delay is left of the power duration: a 10 second power
			// with a 2 second delay starts fading at 8 seconds.
			while(time < GetDuration() - mTypedPowerData.m_LoopingSfxSpawnOutDelay)
			{
				time += Time.deltaTime;
				yield return 0;
			}
			
			time = 0;
			
			// Fades down from whatever volume the ramp-in reached, clamped at zero, and stops
			// early if the sound has already finished.
			float startingVolume = m_LoopingSFX == null ? 0 : m_LoopingSFX.volume;
			
			while( time < mTypedPowerData.m_LoopingSfxSpawnOutDelay
			       && m_LoopingSFX != null )
			{
				time += Time.deltaTime;
				
				float currentVolume = startingVolume - (startingVolume*(time / mTypedPowerData.m_LoopingSfxSpawnInDelay));
				
				m_LoopingSFX.volume = currentVolume >= 0 ? currentVolume : 0;
				
				yield return 0;
			}
		}
		
		private void AddEffect( EnemyController aEnemy )
		{
			LootMemoryBitModifier lLootMemoryBitModifier = aEnemy.AddStatusEffect<LootMemoryBitModifier>(mPowerData.PowerColor);
			
			if (aEnemy != null)
			{
				LootMemoryBitModifierData tLootMemoryBitModifierData = new LootMemoryBitModifierData();
				tLootMemoryBitModifierData.m_MemoryBitDropRateModifier = this.GetEffect(this.mTypedPowerData.m_MemoryDropRateModifier);
				// RemainingTime ties the modifier to the power's remaining life, so enemies tagged
				// late keep it for less time.
				tLootMemoryBitModifierData.m_Duration= RemainingTime;
				tLootMemoryBitModifierData.m_MemoryBitChanceModifier = this.mTypedPowerData.m_MemoryChanceModifier;
				tLootMemoryBitModifierData.m_StatusClass = typeof(LootMemoryBitModifier);
				tLootMemoryBitModifierData.m_StatusEffectFX = this.mTypedPowerData.m_GloryofKnighton_Buff;
				tLootMemoryBitModifierData.m_PowerColor = this.mPowerData.PowerColor;
				tLootMemoryBitModifierData.m_PowerElement = mPowerData.m_PowerElement;

				if (lLootMemoryBitModifier != null)
				{
					// Init the effect
					lLootMemoryBitModifier.Init(tLootMemoryBitModifierData);
				}
			}
		}

        protected override void ManagePowerDone(bool a_IsPowerCanceled)
        {
            this.StopAllCoroutines();
            // Queries living enemies afresh and ends the modifier on each one that carries it;
            // dead enemies are not visited.
            this.m_Enemies = CombatEnemyUtil.GetEnemyAliveListExcept(new List<CharacterController>());
            for (int i = 0; i < m_Enemies.Count; ++i)
            {
                if (m_Enemies[i].GetComponent<LootMemoryBitModifier>() != null)
                {
                    m_Enemies[i].GetComponent<LootMemoryBitModifier>().EndEffect();
                }
            }
			
			if(m_LoopingSFX != null)
			{
				m_LoopingSFX.Stop();
				m_LoopingSFX = null;
			}
        }
}
