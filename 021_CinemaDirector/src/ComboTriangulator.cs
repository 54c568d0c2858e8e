/*
 * Drives a HUD gauge for a combo power built from three slotted powers. Power-gain events from
 * PowerActivationManager raise a target charge, and a short coroutine animates the gauge toward
 * it. When the gauge is full the button becomes clickable; casting starts the combo power, whose
 * decrease events drain the gauge until it completes or is deactivated. A StateMachineGame with
 * NORMAL, CHARGING, CHARGED and ACTIVATED states owns the animator triggers and button state, and
 * handlers subscribe and unsubscribe from manager events as the cycle advances. A separate repair
 * countdown shares the same animator.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using UnityEngine.UI;

public class ComboTriangulator : MonoBehaviour {

	/// <summary>
	/// The cycle runs NORMAL, CHARGING, CHARGED, ACTIVATED and back to NORMAL; a failed activation
	/// drops from ACTIVATED back to CHARGED.
	/// </summary>
	public enum TRIANGULATOR_STATE {
		NORMAL,
		CHARGING,
		CHARGED,
		ACTIVATED,
	}
	
	public GenericPowerIcon m_Power1;
	public GenericPowerIcon m_Power1BG;
	public GenericPowerIcon m_Power2;
	public GenericPowerIcon m_Power2BG;
	public GenericPowerIcon m_Power3;
	public GenericPowerIcon m_Power3BG;

	public SliderIgloo m_Power1Slider;
	public SliderIgloo m_Power2Slider;
	public SliderIgloo m_Power3Slider;

	public Animator m_Animator;
	public ButtonIgloo m_IglooButton;
	public PlaySoundOnClick m_ButtonClickSound;
	
	[Header("Repair")]
	public TMPro.TextMeshProUGUI 	m_RepairTime;
	public SliderIgloo				m_RepairSlider;
	
	protected StateMachineGame m_StateMachine; 
	private bool m_IsDisabled = false;
	
	/// <summary>
	/// Charge the gauge is heading for, in the same units as m_RechargeRate; zero means empty, and
	/// the next nonzero increase then starts CHARGING.
	/// </summary>
	private float m_TargetCharge;
	private float m_RechargeRate;
	/// <summary>
	/// Charge currently drawn; the sliders show it as a fraction of m_RechargeRate.
	/// </summary>
	private float m_CurrentCharge;
	/// <summary>
	/// Starting at -1, outside the 0 to 1 fill range, means the first slider update always writes.
	/// </summary>
	private float m_CurrentSliderValue = -1f;
	private const float COMBO_POWER_DURATION = 10f;
	private const string CHARGING_ANIM = "Charging";
	private const string CHARGED_ANIM = "Charged";
	private const string ACTIVATED_ANIM = "Activated";
	private const string NORMAL_ANIM = 	"Normal";
	
	private const string REPAIR_IN = 		"Repair_In";
	private const string REPAIR_READY = 	"Repair_Ready";
	private const string REPAIR_OUT = 		"Repair_Out";
	private const string READY_OUT = 		"Ready_Out";
	
	private const string RESET = "Reset";
	
	void Start() {
		// The state machine must exist before SetupPowers runs, because ChangeState returns early
		// while it is null.
		InitStateMachine();
		
		MonoSingleton<PowerActivationManager>.Instance.PowerIncrease += OnPowerIncrease;
		MonoSingleton<ComboPowerManager>.Instance.OnCategoryPowerUpdated += SetupPowers;
		MonoSingleton<PowerActivationManager>.Instance.PowerCastStarted += OnPowerCastStarted;
		SetupPowers();
	}
	
	private void SetupPowers() {
		m_RechargeRate = MonoSingleton<ComboPowerManager>.Instance.RechargeRateSum;
		
		// Each of the three slots gives its foreground and background icons the same power as a
		// combo power. The foreground fill runs from the right for a forbidden power and from the
		// left otherwise.
		m_Power1.SetPower( MonoSingleton<ComboPowerManager>.Instance.m_ScanPower1, true );
		if( MonoSingleton<ComboPowerManager>.Instance.m_ScanPower1 != EPower.NONE && EPowerMap.GetPowerData(MonoSingleton<ComboPowerManager>.Instance.m_ScanPower1).m_IsForbiddenPower && m_Power1.m_Icon != null) {
			m_Power1.m_Icon.fillOrigin = (int)Image.OriginHorizontal.Right;
		}
		else if(m_Power1.m_Icon != null) {
			m_Power1.m_Icon.fillOrigin = (int)Image.OriginHorizontal.Left;
		}
		
		m_Power1BG.SetPower( MonoSingleton<ComboPowerManager>.Instance.m_ScanPower1, true );
		
		m_Power2.SetPower( MonoSingleton<ComboPowerManager>.Instance.m_ScanPower2, true );
		if( MonoSingleton<ComboPowerManager>.Instance.m_ScanPower2 != EPower.NONE && EPowerMap.GetPowerData(MonoSingleton<ComboPowerManager>.Instance.m_ScanPower2).m_IsForbiddenPower && m_Power2.m_Icon != null) {
			m_Power2.m_Icon.fillOrigin = (int)Image.OriginHorizontal.Right;
		}
		else if(m_Power2.m_Icon != null) {
			m_Power2.m_Icon.fillOrigin = (int)Image.OriginHorizontal.Left;
		}
		m_Power2BG.SetPower( MonoSingleton<ComboPowerManager>.Instance.m_ScanPower2, true );
		
		m_Power3.SetPower( MonoSingleton<ComboPowerManager>.Instance.m_ScanPower3, true );
		if( MonoSingleton<ComboPowerManager>.Instance.m_ScanPower3 != EPower.NONE && EPowerMap.GetPowerData(MonoSingleton<ComboPowerManager>.Instance.m_ScanPower3).m_IsForbiddenPower && m_Power3.m_Icon != null) {
			m_Power3.m_Icon.fillOrigin = (int)Image.OriginHorizontal.Right;
		}
		else if(m_Power3.m_Icon != null) {
			m_Power3.m_Icon.fillOrigin = (int)Image.OriginHorizontal.Left;
		}
		m_Power3BG.SetPower( MonoSingleton<ComboPowerManager>.Instance.m_ScanPower3, true );
		
		// Zeroes the target through OnEnterNormal, but only when the machine is not already
		// NORMAL, since ChangeState skips re-entering the current state.
		ChangeState(TRIANGULATOR_STATE.NORMAL);
	}
	
	protected void OnDestroy() {
		MonoSingleton<ComboPowerManager>.Instance.OnCategoryPowerUpdated -= SetupPowers;
		// PowerActivationManager handlers are only removed while that singleton still exists.
		if(MonoSingleton<PowerActivationManager>.IsInstantiated) {
			MonoSingleton<PowerActivationManager>.Instance.PowerDecrease -= OnPowerDecrease;
			MonoSingleton<PowerActivationManager>.Instance.PowerDeactivated -= OnPowerDeactivated;
			MonoSingleton<PowerActivationManager>.Instance.PowerActivationCompleted -= OnPowerActivationCompleted;
			MonoSingleton<PowerActivationManager>.Instance.PowerIncrease -= OnPowerIncrease;
			MonoSingleton<PowerActivationManager>.Instance.PowerCastStarted -= OnPowerCastStarted;
			MonoSingleton<PowerActivationManager>.Instance.PowerCompleted -= OnPowerCompleted;
		}
	}

	private void InitStateMachine() {
		m_StateMachine = new StateMachineGame();
		m_StateMachine.AddState(TRIANGULATOR_STATE.NORMAL, StateMachineGame.TypeActionState.OnEnter, OnEnterNormal);
		m_StateMachine.AddState(TRIANGULATOR_STATE.CHARGING, StateMachineGame.TypeActionState.OnEnter, OnEnterCharging);
		m_StateMachine.AddState(TRIANGULATOR_STATE.CHARGED, StateMachineGame.TypeActionState.OnEnter, OnEnterCharged);
		m_StateMachine.AddState(TRIANGULATOR_STATE.ACTIVATED, StateMachineGame.TypeActionState.OnEnter, OnEnterActivated);
		// Only ACTIVATED has an exit action; it turns the button off again and drops the drain
		// subscription.
		m_StateMachine.AddState(TRIANGULATOR_STATE.ACTIVATED, StateMachineGame.TypeActionState.OnExit, OnExitActivated);
	}
	
	void OnEnterCharging() {
		m_Animator.SetTrigger(CHARGING_ANIM);
	}
	
	void OnEnterCharged() {
		m_IglooButton.interactable = true;
		m_ButtonClickSound.ButtonIsActive = true;
		m_Animator.SetTrigger(CHARGED_ANIM);
	}
	
	void OnEnterActivated() {
		// Starts the combo power with the summed duration and listens for its drain and
		// deactivation; OnExitActivated and OnPowerDeactivated remove these handlers.
		MonoSingleton<PowerActivationManager>.Instance.ActivatePower(EPower.NONE, MonoSingleton<ComboPowerManager>.Instance.DurationSum, false);
		MonoSingleton<PowerActivationManager>.Instance.PowerDecrease += OnPowerDecrease;
		MonoSingleton<PowerActivationManager>.Instance.PowerDeactivated += OnPowerDeactivated;
		m_Animator.SetTrigger(ACTIVATED_ANIM);
	}
	
	void OnExitActivated() {
		m_IglooButton.interactable = false;
		m_ButtonClickSound.ButtonIsActive = false;
		MonoSingleton<PowerActivationManager>.Instance.PowerDecrease -= OnPowerDecrease;
	}
	
	void OnEnterNormal() {
		m_TargetCharge = 0;
		if(m_Animator){
			m_Animator.SetTrigger(NORMAL_ANIM);
		}
	}
	
	private void ChangeState(System.Enum aState) {
		// Skipping the current state keeps enter actions from running twice. For example,
		// ActivatePower does not repeat when a successful activation reports after
		// OnPowerCastStarted has already moved to ACTIVATED.
		if(m_StateMachine == null || m_StateMachine.CompareState(aState) == true || m_IsDisabled == true) { 
			return; 
		}
		m_StateMachine.SetState(aState);
	}
	
	void OnPowerIncrease(float aAmount) {
		// Gains are ignored while the combo power runs, since the gauge is then showing the drain.
		if(m_StateMachine.CurrentState == (int)TRIANGULATOR_STATE.ACTIVATED) {
			return;
		}
		
		if(aAmount != 0 && m_TargetCharge == 0) {
			ChangeState(TRIANGULATOR_STATE.CHARGING);
		}
		
		// On this level any increase fills the gauge in one step: with a rate of 100, one nonzero
		// event sets the target to 100.
		if(MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.TryPowerMech){
			aAmount = m_RechargeRate;
		}
		
		// Example: rate 100, target 80, increase 30 gives 110, clamped to 100. The fill is
		// restarted by name so only one tween runs at a time.
		if(m_StateMachine.CurrentState == (int)TRIANGULATOR_STATE.CHARGING && m_TargetCharge < m_RechargeRate) {
			m_TargetCharge += aAmount;
			m_TargetCharge = Mathf.Min(m_RechargeRate, m_TargetCharge);
			StopCoroutine("UpdateFill");
			StartCoroutine("UpdateFill");
		}
	}
	
	void OnPowerCastStarted() {
		MonoSingleton<PowerActivationManager>.Instance.PowerActivationCompleted += OnPowerActivationCompleted;
		MonoSingleton<PowerActivationManager>.Instance.PowerCompleted += OnPowerCompleted;
		ChangeState(TRIANGULATOR_STATE.ACTIVATED);
	}
	
	void OnPowerActivationCompleted(EPower aPower, bool aSuccess) {
		MonoSingleton<PowerActivationManager>.Instance.PowerActivationCompleted -= OnPowerActivationCompleted;
		// The handler removes itself, so one cast gets one response. On failure, leaving ACTIVATED
		// turns the button off, and entering CHARGED turns it back on for another try.
		if(aSuccess) {
			ChangeState(TRIANGULATOR_STATE.ACTIVATED);
		}
		else {
			ChangeState(TRIANGULATOR_STATE.CHARGED);
		}
	}
	
	void OnPowerDecrease(EPower aPower, float aProgress) {
		// As progress advances over COMBO_POWER_DURATION, the eased term rises from 0 toward the
		// rate, so the drawn charge falls from full toward empty.
		m_CurrentCharge = m_RechargeRate - Easing.QuadEaseOut(aProgress, 0, m_RechargeRate, COMBO_POWER_DURATION);
		UpdatePowersChargeValue(m_CurrentCharge / m_RechargeRate);
	}
	
	void OnPowerCompleted() {
		MonoSingleton<PowerActivationManager>.Instance.PowerCompleted -= OnPowerCompleted;
		ChangeState(TRIANGULATOR_STATE.NORMAL);
	}
	
	void OnPowerDeactivated(EPower aPower) {
		MonoSingleton<PowerActivationManager>.Instance.PowerDeactivated -= OnPowerDeactivated;
		// Leaves ACTIVATED through OnPowerCompleted, then draws the gauge empty at once instead of
		// waiting for the drain.
		OnPowerCompleted();
		m_CurrentCharge = 0;
		UpdatePowersChargeValue(0);
	}
	
	IEnumerator UpdateFill() {
		// Each tween starts from the charge currently drawn, so a restarted fill continues from
		// wherever the previous one had reached.
		float missingCharge = m_TargetCharge - m_CurrentCharge;
		float progress = 0;
		float duration = 0.3f;
		float startCharge = m_CurrentCharge;
		while(progress < duration) {
			progress += Time.deltaTime;
			m_CurrentCharge = Easing.QuadEaseOut(progress, startCharge, missingCharge, duration);
			UpdatePowersChargeValue(m_CurrentCharge / m_RechargeRate);
			
			yield return null;
		}
		
		// Only a full fill moves on to CHARGED; a partial one stays in CHARGING.
		if(m_CurrentCharge >= m_RechargeRate) {
			m_StateMachine.SetState(TRIANGULATOR_STATE.CHARGED);
		}
	}
	
	private void UpdatePowersChargeValue(float aValue) {
		// Writes the three sliders only when the fill actually changes.
		if(aValue == m_CurrentSliderValue) {
			return;
		}
		m_Power1Slider.value = aValue;
		m_Power2Slider.value = aValue;
		m_Power3Slider.value = aValue;
		m_CurrentSliderValue = aValue;
	}
	
	public void ResetCharge() {
		ChangeState(TRIANGULATOR_STATE.NORMAL);
		// Passing the full duration as progress evaluates the drain curve at its end, drawing the
		// gauge empty.
		OnPowerDecrease(EPower.NONE, COMBO_POWER_DURATION);
		m_IglooButton.interactable = false;
		m_Animator.SetTrigger(RESET);
	}
	
	public bool IsFullyCharged() {
		return m_CurrentCharge == m_RechargeRate;
	}
	
	public void OnRepair(float aRepairTime) {
		ResetCharge();
		
		m_Animator.SetTrigger(REPAIR_IN);
		StartCoroutine(StartMechRepairHUD(aRepairTime));
	}
	
	private IEnumerator StartMechRepairHUD(float aRepairTime) {
		float time = aRepairTime;
		
		while (time > 0) {
			// Elapsed fraction: with 30 seconds total and 12 left, it is 0.6. A zero or negative
			// time skips the loop and goes straight to the ready trigger.
			float percent = 1 - (time / aRepairTime);
			m_RepairSlider.value = percent;
			m_RepairTime.text = FormatTime(time);
			time -= Time.deltaTime;
			
			yield return null;
		}
		
		m_RepairTime.text = string.Empty;
		m_RepairSlider.value = 1;
		
		m_Animator.ResetTrigger(REPAIR_IN);
		m_Animator.SetTrigger(REPAIR_READY);
	}
	
	private string FormatTime(float aRepairTime) {
		// Truncates to whole seconds and pads each part to two digits: 75.9 becomes 75, shown as
		// "01:15".
		int ts = (int)aRepairTime;
		int mins = ts/60;
		int secs = ts%60;
		
		return (mins >= 10 ? mins.ToString() : "0" + mins)  + ":"
				+ (secs >= 10 ? secs.ToString() : "0" + secs);
	}
	
	public void RepairFinished() {
		m_Animator.ResetTrigger(REPAIR_READY);
		m_Animator.SetTrigger(READY_OUT);
		m_Animator.SetTrigger(REPAIR_OUT);
		// A second later all four repair triggers are cleared, so any the animator has not
		// consumed cannot fire on a later repair.
		StartCoroutine(ResetRepairTrigger());
	}
	
	IEnumerator ResetRepairTrigger()
	{
		yield return new WaitForSeconds( 1.0f );
		m_Animator.ResetTrigger(REPAIR_IN);
		m_Animator.ResetTrigger(REPAIR_READY);
		m_Animator.ResetTrigger(REPAIR_OUT);
		m_Animator.ResetTrigger(READY_OUT);
	}
	
	public void ResetTrianglatorIcon()
	{
		// Clears the 180-degree icon rotation that SetPower applies to forbidden combo powers.
		m_Power1.m_Icon.rectTransform.localRotation = Quaternion.Euler(0f,0f,0f);
		m_Power1BG.m_Icon.rectTransform.localRotation = Quaternion.Euler(0f,0f,0f);
		m_Power2.m_Icon.rectTransform.localRotation = Quaternion.Euler(0f,0f,0f);
		m_Power2BG.m_Icon.rectTransform.localRotation = Quaternion.Euler(0f,0f,0f);
		m_Power3.m_Icon.rectTransform.localRotation = Quaternion.Euler(0f,0f,0f);
		m_Power3BG.m_Icon.rectTransform.localRotation = Quaternion.Euler(0f,0f,0f);
	}
}
