/*
 * Heals a character either once or in ticks. Init extends the duration by the fade time and works
 * out the per-tick amount from a flat value or from a percentage of a possibly raised max HP. It
 * then applies the first heal at once. Update calls UpdateHeal only during the original duration,
 * and UpdateHeal calls Heal each time the tick timer runs out. Heal plays optional FX and sound,
 * shows floating text outside arena battles and adds HP; for knights it also reports analytics and
 * triggers heal callbacks.
 */
using UnityEngine;
using TMPro;
using BelmeZa;

//---------------------------------------------------------------------------------------------
// HealEffect
//---------------------------------------------------------------------------------------------
// Instant heal ( If = 0 ) or Health Building ( > 0 ).

public class HealEffect : StatusEffect
{
    int m_HealTickAmount;	// Amount of health to be applied
    float m_HealTickTimeLeft; 
    float m_HealTick = 0;		// Time to be waited between ticks
    bool m_WantFX;
    float m_MaxHP;
    RData m_HealFXRData;
    string m_HealSFX;
    Transform m_FxParent;
    float m_ElapsedTime, m_EffectDuration;

    public const string HEAL_SOUND = "Heal_SFX";
    public const string MECH_HEAL_SOUND = "BattleSuitHeal_SFX";
		
    //------------------------------------------------------
    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);
        // The unextended duration is kept as the healing window, and the fade time only lengthens
        // the status. For example, duration 5 with fade 1 gives mDuration 6, with ticks only in
        // the first 5 seconds.
        m_EffectDuration = mDuration;
        mDuration = m_EffectDuration + aData.m_FadeTime;
        mTimeLeft = mDuration;

        HealEffectData lHealEffectData = aData as HealEffectData;
        m_WantFX = lHealEffectData.m_WantFX;
        m_HealFXRData = lHealEffectData.m_StatusEffectFX;
        m_FxParent = null;
        if (m_WantFX) {
            // The FX parent falls back to the controller's transform when the data has none.
            m_FxParent = lHealEffectData.m_FxParent ? lHealEffectData.m_FxParent : m_Controller.transform;
        }
        m_HealSFX = lHealEffectData.m_WantSFX ? lHealEffectData.m_SFX : string.Empty;

        m_HealTick = lHealEffectData.m_Tick;
		// Only used for percentage heals. MaxHP 1000 with modifier 0.2 gives 1200, and a
		// percentage of 0.05 then heals 60 per tick. The raised value is not written back to the
		// controller.
		m_MaxHP = (int) (m_Controller.MaxHP * (1f + lHealEffectData.m_MaxHPPercentModifier));

        // A tick longer than the whole duration is cut to the duration; for example, tick 10 with
        // duration 5 becomes 5.
        if (m_HealTick > lHealEffectData.m_Duration)
        {
            m_HealTick = lHealEffectData.m_Duration;
        }
				
        // Percentage on zero means its direct amount, otherwise its percentage of max hp
        if (lHealEffectData.m_Percentage > 0)
        {
			// Overwrites m_Amount on the data object passed in, so the percentage result replaces
			// any flat amount given.
			lHealEffectData.m_Amount = Mathf.RoundToInt(m_MaxHP * lHealEffectData.m_Percentage);
        }
		
		m_HealTickAmount = lHealEffectData.m_Amount;

        // A zero amount becomes 1 so that something is always healed. A negative amount stays as
        // it is, and Heal then does nothing.
        if (m_HealTickAmount == 0)
        {
            m_HealTickAmount = 1;
        }

        // Always do a tick on the first update
        m_HealTickTimeLeft = 0;
        
        // With a tick set, UpdateHeal runs now. Because the timer was just set to 0, the first
        // tick fires as long as this frame's deltaTime is above zero. With no tick, the full
        // amount is healed once.
        if (m_HealTick > 0.0f)
        {
            UpdateHeal();
        }
        else
        {
            Heal(m_HealTickAmount);
        }
        // if duration is 0 we only make one heal tick at start and then destroy the effect
        if (mTimeLeft < 0)
        {
            EffectDone();
        }
    }

    //------------------------------------------------------
    void Heal(int aHealAmount)
    {
        // When heal is applied, always set time until next 
        // re-apply to value set in xml
        m_HealTickTimeLeft = m_HealTick;

        // The FX, text and HP gain all use m_HealTickAmount; aHealAmount only decides whether
        // anything happens at all.
        if ( aHealAmount > 0 ){
            
            if (m_WantFX) 
            {
                PlayingFX FX;
                if (m_HealFXRData != null)
                {
                    FX = FXManager.Instance.PlayFX(m_HealFXRData, m_FxParent.position, Vector3.forward, 1.5f, "Power", 0.5f);
                }
                else
                {
                    FX = FXManager.Instance.PlayFX(EFX.KNIGHT_HEAL, m_FxParent.position, Vector3.forward, 3f, "CombatGeneric");
                }
                // Reparented with its world position kept, so the FX follows the healed character.
                FX.transform.SetParent(m_FxParent, true);
            }

            if(!string.IsNullOrEmpty(m_HealSFX)){
                GameAudioManager.Instance.Play3DSoundWithParent(m_HealSFX, m_Controller.transform, 1f ) ;
            }

            // Plays the mech heal sound for KNIGHT_MECH characters and the standard heal sound for
            // others, in addition to any SFX from the data.
            if( m_Controller.CharacterType == CHARACTER_TYPE.KNIGHT_MECH ) {
                BelmeZa.AudioManager.Instance.PlaySound( MECH_HEAL_SOUND, m_Controller.transform ) ;
            }else{
                BelmeZa.AudioManager.Instance.PlaySound( HEAL_SOUND, m_Controller.transform ) ;
            }

            // The floating text sits 2 units above this object and shows the tick amount.
            if( CombatManager.Instance.MissionData.BattleType != EBattleType.ARENA ) {
                GameObject lObject = FXManager.Instance.PlayFX( EFX.FLOATING_HEALTH_TEXT, 2.5f, "CombatGeneric").gameObject;
                lObject.transform.position = transform.position + new Vector3( 0, 2.0f ) ;
                TextMeshProUGUI lText = lObject.GetComponentInChildren<TextMeshProUGUI>();
                lText.text = "" + m_HealTickAmount;
                Animator lAnim = lObject.GetComponentInChildren<Animator>();
                lAnim.Play("FloatingHealthText");
            }

            m_Controller.HP += m_HealTickAmount;
				
            // Only knights report heals to analytics and trigger heal callbacks.
            if( m_Controller.IsKnight()) {
                AnalyticsManager.BattleAnalytics.OnKnightHealed( m_HealTickAmount );
                m_Controller.TriggerHealCallbacks( m_HealTickAmount );
            }
        }
    }

    //---
    void UpdateHeal()
    {
        m_HealTickTimeLeft -= Time.deltaTime;
        // The m_HealTick check keeps instant heals from firing again here.
        if (m_HealTickTimeLeft < 0 && m_HealTick > 0)
        {
            Heal(m_HealTickAmount);
        }
    }

    //------------------------------------------------------
    protected override void Update()
    {
        base.Update();
        m_ElapsedTime += Time.deltaTime;
        // Ticks stop after m_EffectDuration, even though the status itself lasts through the fade
        // time.
        if (m_ElapsedTime < m_EffectDuration) {
            UpdateHeal();
        }
    }

    protected override void EffectDone() {
        base.EffectDone();
    }
}

//---------------------------------------------------------------------------------------------
// HealEffectData
//---------------------------------------------------------------------------------------------
[System.Serializable]
public class HealEffectData : StatusEffectData
{
    /// <summary>
    /// Flat heal amount, used only when m_Percentage is not above 0.
    /// </summary>
    public int m_Amount = 0;
    [Header("We use Percentage value to compute final heal amount if it is above 0, otherwise we use Amount value")]
    public float m_Percentage = 0f;
    public float m_Tick = 0.0f;
    public float m_MaxHPPercentModifier = 0.0f;
    public bool m_WantFX = true;
    public bool m_WantSFX = false;
    public string m_SFX;

    //---------------------------------------------------------------------------------------------
    public HealEffectData(int aAmount)
    {
        m_Amount = aAmount;
		m_Percentage = 0f;
		m_MaxHPPercentModifier = 0f;
    }

	//---------------------------------------------------------------------------------------------
	public HealEffectData(float aPercentage)
	{
		m_Amount = 0;
        m_Percentage = aPercentage;
		m_MaxHPPercentModifier = 0f;
	}

	//---------------------------------------------------------------------------------------------
	public HealEffectData(float aPercentage, float aTick, float aMaxHPPercent = 0f)
	{
		m_Percentage = aPercentage;
		m_Tick = aTick;
		m_MaxHPPercentModifier = aMaxHPPercent;
	}
}
