/*
 * Chains lightning from the caster through nearby enemies. UnleashPower prepares two hit
 * templates, plays the activation effect and starts a timed sequence: a shield effect after 0.45
 * seconds, then the chain 0.2 seconds later. The chain strikes a random enemy in range and, when
 * more than one enemy is targetable, keeps jumping to the closest untouched enemy from the last
 * target until none is found or the cap is reached. Each jump draws a TargetingLightning line,
 * which Update refreshes every frame, and parents an electrocution effect to the target as it is
 * hit. After a one-second pause the power ends itself.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using BelmeZa;

/// <summary>
/// Tuning for the chain: enemy cap, search range, attack-power percents for the first and later
/// targets, flat damage, line fade delay, effects and shield colors.
/// </summary>
public class BacklashLightningData : PowerData
{
	/// <summary>
	/// The cap counts the first target too, so 5 means at most five enemies are struck.
	/// </summary>
	public int m_NbMaxEnemies = 5;
    public float m_Range = 15f;
	public float m_FirstTargetAttackPowerPercent;
	public float m_OthersTargetAttackPowerPercent;
    public int m_TargetFlatBaseDamage = 10;
    /// <summary>
    /// Passed to TargetingLightning as the delay between fade steps of each line.
    /// </summary>
    public float m_FadeLineRendererSpeed = 0.1f;
	
	public RData m_FX_BacklashLightning_Activate;
    public RData m_FX_BacklashLightning_ElectricGate;
	public RData m_FX_BacklashLightning_Electrocute;
    public RData m_FX_BacklashLightning_ShieldActivate;
	
	public List<FXColor> m_Color_BacklashLightning_ShieldActivate;
}

public class BacklashLightningPower : Power
{
    BacklashLightningData m_TypedPowerData;
    List<TargetingLightning> m_TargetingsLightning = new List<TargetingLightning>();
    CharacterController m_PreviousEnemyTargeting;
    /// <summary>
    /// Enemies struck in this cast, in order; its count at hit time picks which hit template is
    /// used.
    /// </summary>
    List<CharacterController> m_EnemiesAlreadyTouched;
    
    /// <summary>
    /// Offset above a link's start point where the second gate effect plays.
    /// </summary>
    Vector3 Lightning_Height = Vector3.up * 20f;
    /// <summary>
    /// Added to the caster position for the shield effect, and passed as the third argument when
    /// spawning the electrocution effect.
    /// </summary>
    Vector3 Caster_Height = Vector3.forward + Vector3.up;
    
    const float WAITING_TIME_BEFORE_SHIELDACTIVE_FX = 0.45f;
    const float WAITING_TIME_BEFORE_ELECTROCUTION = 0.20f;
    const float FAIL_SAFE_TIMER = 1.0f;
    const string ELECTROCUTE_SOUND_NAME = "Electrocute";
    const float ELECTRODE_TIME = 2.0f;
    const float SHIELDACTIVATE_TIME = 1.0f;
    HitData m_FirstTargetHitData;
    HitData m_OthersTargetHitData;
    
    public BacklashLightningPower() { }
    
    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as BacklashLightningData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower); 
    }
    
    void Update()
    {
        // Keeps each line's ends on its characters as they move.
        for (int i = 0; i < m_TargetingsLightning.Count; i++)
        {
            m_TargetingsLightning[i].Update();
        }
        
    }
    
    public override void UnleashPower()
    {
        base.UnleashPower();
		
		// The two templates differ only in AttackPowerPercent; both use the flat base damage, the
		// power element, the power color and weak strength.
		m_FirstTargetHitData = new HitData( m_TypedPowerData.m_TargetFlatBaseDamage, mCaster, mPowerData.m_PowerElement )
                                            { PowerColor = mPowerData.PowerColor, 
											  AttackPowerPercent = m_TypedPowerData.m_FirstTargetAttackPowerPercent,
											  HitStrength = EHitStrength.WEAK
                                            };
											
		m_OthersTargetHitData = new HitData( m_TypedPowerData.m_TargetFlatBaseDamage, mCaster, mPowerData.m_PowerElement )
                                            { PowerColor = mPowerData.PowerColor, 
											  AttackPowerPercent = m_TypedPowerData.m_OthersTargetAttackPowerPercent,
											  HitStrength = EHitStrength.WEAK
                                            };
		
        m_EnemiesAlreadyTouched = new List<CharacterController>();
		
		AudioManager.Instance.PlaySound("Power_BacklashLightning");
        
        PlayPowerFX( m_TypedPowerData.m_FX_BacklashLightning_Activate,
		             mCaster.transform.position,
		             Vector3.forward,
		             1.0f, // duration (sec)
		             -1,
		             false);
        StartCoroutine(WaitingLightningCharge());
    }

    IEnumerator WaitingLightningCharge()
    {
        // Timing: the shield effect appears at 0.45 seconds and the chain starts at 0.65 seconds
        // after unleash.
        yield return new WaitForSeconds(WAITING_TIME_BEFORE_SHIELDACTIVE_FX);
        PlayingFX fx = PlayPowerFX( m_TypedPowerData.m_FX_BacklashLightning_ShieldActivate,
		                           	mCaster.transform.position + Caster_Height,
		                            Vector3.forward,
		                            SHIELDACTIVATE_TIME,
		                            -1,
		                            false) as PlayingFX;
		
		// The shield effect must carry an FXStartColor component, which receives the configured
		// colors.
		FXStartColor charaFX = fx.GetComponent<FXStartColor>();
		
		charaFX.SetColor(m_TypedPowerData.m_Color_BacklashLightning_ShieldActivate);
                                
        yield return new WaitForSeconds(WAITING_TIME_BEFORE_ELECTROCUTION);
        StartCoroutine(ChainLigthningAttack());
    }

    IEnumerator ChainLigthningAttack()
    {
        // A random enemy in range starts the chain; if none is found, the power only waits the
        // fail-safe time and ends.
        CharacterController nextEnemy = CombatEnemyUtil.GetRandomCharacterInRange(mCaster.transform.position, m_TypedPowerData.m_Range);
        
        if (nextEnemy != null)
        {
            // True on each fresh cast, since UnleashPower recreates the list; this branch links
            // the caster to the first enemy.
            if (m_EnemiesAlreadyTouched.Count == 0)
            {
                CreateTargetingLightning(mCaster, nextEnemy);
                
                CreateElectrode(nextEnemy);
                yield return new WaitForSeconds(WAITING_TIME_BEFORE_ELECTROCUTION);
            }
            
            // With one targetable enemy or fewer, no jumps are attempted.
            if (CombatEnemyUtil.GetTargetableEnemyList().Count > 1)
            {
                while (nextEnemy != null && m_EnemiesAlreadyTouched.Count() < m_TypedPowerData.m_NbMaxEnemies)
                {
                    // Each jump searches from the last enemy struck and excludes everyone already
                    // touched; a null result ends the loop.
                    nextEnemy = CombatEnemyUtil.GetClosestEnemyInChainStrike(m_PreviousEnemyTargeting.transform.position, m_EnemiesAlreadyTouched);
                    
                    if (nextEnemy != null)
                    {
                        CreateTargetingLightning(m_PreviousEnemyTargeting, nextEnemy);
                        
                        CreateElectrode(nextEnemy);
                        yield return new WaitForSeconds(WAITING_TIME_BEFORE_ELECTROCUTION);
                    }
                }
            }
        }
        // Gives the last electrocution and lines time to play before the power reports done.
        yield return new WaitForSeconds(FAIL_SAFE_TIMER);

        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }
    
    private void CreateTargetingLightning(CharacterController aBasePosition, CharacterController aTarget)
    {
        // The target is added before its hit, so CreateElectrode sees a count of 1 for the first
        // target.
        m_EnemiesAlreadyTouched.Add(aTarget);
        
        // The line effect spawns at the origin; TargetingLightning moves its ends and returns it
        // to the pool after fading.
        PlayingFX fxChainLight = PlayPowerFX( m_TypedPowerData.m_FX_BacklashLightning_ElectricGate,
		                                      Vector3.zero,
		                                      Vector3.zero,
		                                      0f,
		                                      -1,
		                                      false) as PlayingFX;
        
        TargetingLightning targetLight = new TargetingLightning(fxChainLight, aBasePosition, aTarget, m_TypedPowerData.m_FadeLineRendererSpeed);
        m_TargetingsLightning.Add(targetLight);
        
        
        PlayPowerFX( m_TypedPowerData.m_FX_BacklashLightning_ElectricGate,
		             aBasePosition.transform.position + Lightning_Height,
		             Vector3.forward,
		             1.0f, // duration (sec)
		             -1,
		             false);
        
        // The next jump searches from this target.
        m_PreviousEnemyTargeting = aTarget;
    }
    
    private void CreateElectrode(CharacterController aTarget)
    {
        GameObject electrode = PlayPowerFX( m_TypedPowerData.m_FX_BacklashLightning_Electrocute,
		                                              aTarget.transform.position,
		                                              Caster_Height,
		                                              ELECTRODE_TIME, // duration (sec)
		                                              -1,
		                                              false).gameObject;
        
		// Parenting makes the electrocution effect follow the target.
		electrode.transform.SetParent(aTarget.transform);

		MonoSingleton<AudioManager>.Instance.PlaySound(ELECTROCUTE_SOUND_NAME);

		// Example: the first enemy makes the count 1 and uses the first-target template; the
		// second makes it 2 and uses the others template.
		HitData hitData = m_EnemiesAlreadyTouched.Count == 1 ? m_FirstTargetHitData : m_OthersTargetHitData;

		aTarget.ReceiveHit(hitData);   
    }
    
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stops any pending waits or jumps; line fades run on CoroutineManager and keep going.
        StopAllCoroutines();
    }
}
