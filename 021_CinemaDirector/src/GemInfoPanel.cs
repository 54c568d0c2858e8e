/*
 * Scroll list item that shows one gem: power boost text and color icon, durability number and a
 * color-coded energy icon, a pooled 3D gem model, an optional notification icon and sparkles.
 * UpdateSlotStats is the entry point. For the gem already shown it only refreshes sparkles and
 * state. For a different gem it hides the old model; a null gem then returns the pooled children,
 * and any other gem fills the stats and unpools a new model. A small state machine maps ownership
 * and craftability to Crafted, Craftable or NonCraftable, and each enter handler recolors the gem
 * and fires an animator trigger. The state is stored in m_NextState and applied immediately when
 * active, or in OnEnable when the object was inactive.
 */
using BelmeZa;
using BelmeZa.Extension.Unity;
using I2.Loc;
using TMPro;
using UnityEngine;

public class GemInfoPanel : SnapingScrollListItem
{
	public enum EGemInfoState
	{
		Idle,
		Crafted,
		NonCraftable,
		Craftable
	}

	public EGemInfoState m_CurrentState = EGemInfoState.Craftable;

	public TextMeshProUGUI m_PowerStatsTxt;

	public ImageIgloo m_PowerStatsImg;

	public TextMeshProUGUI m_DurabilityTxt;

	public ImageIgloo m_DurabilityColor;

	public NotifIcon m_NotifIcon;

	public Animator m_Animator;

	public CanvasGroup m_StatsCanvas;

	public GameObject m_AlreadyCrafted;

	public ParticleSystem m_SparkleFX;

	public Transform m_GemParent;

	[HideInInspector]
	public bool m_HideGemOnDisable;

	private Gem m_CurrentGem;

	public float m_DissolveInDuration = 0.25f;

	public float m_DissolveOutDuration = 0.25f;

	/// <summary>
	/// Ordered from low to high charge, because UpdateDurabilityVisual indexes it by the durability
	/// fraction.
	/// </summary>
	private static readonly string[] m_DurabilityColors = new string[3] { "AlmostEmpty", "HalfEmpty", "Full" };

	private const string GEM_TEXTURE_LINKAGE = "UI_Textures/{0}/UI_IMG_GemsCrafting{1}_0{2}_HD";

	private const string ALREADY_CRAFTED_ANIM = "AlreadyCrafted";

	private const string NOT_CRAFTABLE_ANIM = "NotCraftable";

	private const string IDLE_ANIM = "Reset";

	private bool m_HasNotifIcon;

	private GemObject m_GemObj;

	private StateMachineGame m_StateMachine = new StateMachineGame();

	/// <summary>
	/// Holds the state chosen while the object was inactive, so OnEnable can enter it later.
	/// </summary>
	private EGemInfoState m_NextState;

	public void Awake()
	{
		InitStateMachine();
	}

	private void InitStateMachine()
	{
		m_StateMachine.AddState(EGemInfoState.Crafted, StateMachineGame.TypeActionState.OnEnter, OnEnterCrafted);
		m_StateMachine.AddState(EGemInfoState.NonCraftable, StateMachineGame.TypeActionState.OnEnter, OnEnterNonCraftable);
		m_StateMachine.AddState(EGemInfoState.Craftable, StateMachineGame.TypeActionState.OnEnter, OnEnterCraftable);
		// Idle has no enter action; ResetVisual uses it to stop the other states' effects from
		// re-running.
		m_StateMachine.AddState(EGemInfoState.Idle);
	}

	private void OnEnable()
	{
		m_StateMachine.SetState((int)m_NextState, true);
	}

	private void OnDisable()
	{
		RemoveSparkles();
		// The 3D model is hidden on disable only when m_HideGemOnDisable is set. Sparkles are
		// always turned off.
		if (m_HideGemOnDisable)
		{
			HideCurrentGem(false);
		}
	}

	private void Update()
	{
		m_StateMachine.SMUpdate();
	}

	private void RemoveSparkles()
	{
		if (!(m_SparkleFX == null))
		{
			m_SparkleFX.gameObject.SetActive(false);
		}
	}

	private void ActivateSparkles()
	{
		m_SparkleFX.gameObject.SetActive(true);
		Color studColor = MonoSingleton<ChallengeManager>.Instance.GetStudColor(m_CurrentGem.m_Color, true);
		ParticleSystem.MainModule main = m_SparkleFX.main;
		main.startColor = studColor;
	}

	/// <summary>
	/// The stud color comes from ChallengeManager for the gem's color and the craftable flag, and
	/// is applied to the model and the sparkles. The sparkle color is then copied back from the
	/// model, so the sparkles end up matching the model even when no gem is set.
	/// </summary>
	private void UpdateColor(bool aCraftable)
	{
		if (m_CurrentGem != null)
		{
			Color studColor = MonoSingleton<ChallengeManager>.Instance.GetStudColor(m_CurrentGem.m_Color, aCraftable);
			m_GemObj.SetColor(studColor);
			ParticleSystem.MainModule main = m_SparkleFX.main;
			main.startColor = studColor;
		}
		if (m_GemObj != null)
		{
			ParticleSystem.MainModule main = m_SparkleFX.main;
			main.startColor = m_GemObj.GetColor();
		}
	}

	private void OnEnterCrafted()
	{
		UpdateColor(true);
		if (m_Animator.isInitialized)
		{
			m_Animator.SetTrigger(ALREADY_CRAFTED_ANIM);
		}
	}

	private void OnEnterNonCraftable()
	{
		UpdateColor(false);
		if (m_Animator.isInitialized)
		{
			m_Animator.SetTrigger(NOT_CRAFTABLE_ANIM);
		}
	}

	private void OnEnterCraftable()
	{
		UpdateColor(true);
		if (m_Animator.isInitialized)
		{
			m_Animator.SetTrigger(IDLE_ANIM);
		}
	}

	public void ActivateNotifIcon(bool aActivate)
	{
		m_HasNotifIcon = aActivate;
		if (m_NotifIcon != null)
		{
			m_NotifIcon.gameObject.SetActive(aActivate);
		}
	}

	public void UpdateState()
	{
		// An owned gem is Crafted. An unowned gem is Craftable if IsCraftable says so, and
		// NonCraftable otherwise.
		EGemInfoState state = EGemInfoState.Crafted;
		if (!m_CurrentGem.m_Owned)
		{
			if (m_CurrentGem.IsCraftable())
			{
				state = EGemInfoState.Craftable;
			}
			else
			{
				state = EGemInfoState.NonCraftable;
			}
		}
		m_NextState = state;
		// When inactive, the state is only remembered and OnEnable applies it.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		m_StateMachine.SetState((int)m_NextState, true);
	}

	public void ResetVisual()
	{
		m_NextState = EGemInfoState.Idle;
		m_StateMachine.SetState((int)m_NextState, true);
	}

	public void UpdateSlotStats(Gem gem, bool aDissolve = false, float aDelay = 0f, bool aWithSparkles = false, bool aUpdateState = true)
	{
		RemoveSparkles();
		// The same gem, including null on both sides, keeps its current model and only refreshes
		// sparkles and state.
		if (gem == m_CurrentGem)
		{
			if (aWithSparkles && MonoSingleton<CraftingManager>.Instance.GetEquippedPowerGemBoost(gem) > 0)
			{
				ActivateSparkles();
			}
			if (m_CurrentGem != null && aUpdateState)
			{
				UpdateState();
			}
			return;
		}
		HideCurrentGem(aDissolve);
		// A null gem clears the slot and returns its pooled model instead of loading a new one.
		if (gem == null)
		{
			ReturnChildrenToPool();
			return;
		}
		m_CurrentGem = gem;
		// The boost row is hidden when the boost is 0 or less.
		m_PowerStatsTxt.transform.parent.gameObject.SetActive(gem.m_PowerBoostAmount > 0);
		m_PowerStatsTxt.text = "+" + gem.m_PowerBoostAmount;
		m_PowerStatsImg.ChangeSprite(GetPowerImageName(gem.m_Color));
		UpdateDurabilityVisual();
		if (m_HasNotifIcon)
		{
			m_NotifIcon.SetStep(NotifIconManager.GetGemNotifIconStep(gem));
			m_NotifIcon.UpdateStatus(false);
		}
		m_GemObj = gem.UnpoolGem3D();
		m_GemObj.m_HideOnDisable = m_HideGemOnDisable;
		m_GemObj.SetupGemWithParent(m_GemParent);
		m_GemParent.SetLayerOnChildren(LayerConstants.UI, true);
		// Fades in over m_DissolveInDuration after aDelay when dissolving, and appears instantly
		// otherwise.
		m_GemObj.Show(aDissolve ? m_DissolveInDuration : 0f, aDelay);
		if (aWithSparkles && MonoSingleton<CraftingManager>.Instance.GetEquippedPowerGemBoost(gem) > 0)
		{
			ActivateSparkles();
		}
		if (aUpdateState)
		{
			UpdateState();
		}
		else
		{
			// Skipping the state update still colors the gem as craftable.
			UpdateColor(true);
		}
	}

	private string GetPowerImageName(EPowerColor aPowerColor)
	{
		// Colors not listed return an empty sprite name.
		string result = string.Empty;
		switch (aPowerColor)
		{
		case EPowerColor.GREEN:
			result = "UI_ICO_GreenStarStat_Ui";
			break;
		case EPowerColor.YELLOW:
			result = "UI_ICO_YellowStarStat_Ui";
			break;
		case EPowerColor.RED:
			result = "UI_ICO_RedStarStat_Ui";
			break;
		case EPowerColor.WHITE:
			result = "UI_ICO_WhiteStarStat_Ui";
			break;
		case EPowerColor.BLUE:
			result = "UI_ICO_BlueStarStat_Ui";
			break;
		}
		return result;
	}

	public void UpdateDurabilityVisual(bool aInAnimationBeforeCombat = false)
	{
		int gemMaxDurability = m_CurrentGem.GetMaxDurability();
		// An unowned gem shows its max durability. The pre-combat animation shows one less.
		int durability = (m_CurrentGem.m_Owned ? m_CurrentGem.m_Durability : gemMaxDurability);
		if (aInAnimationBeforeCombat)
		{
			durability--;
		}
		m_DurabilityTxt.text = durability.ToString();
		if (m_DurabilityColor != null)
		{
			int colorCount = m_DurabilityColors.Length;
			// index = floor(max(0, d-1) / max * 3). With max 10, d=10 gives 2.7, which is "Full";
			// d=5 gives 1.2, which is "HalfEmpty"; d=4 gives 0.9, which is "AlmostEmpty". For d
			// from 0 up to max, the index stays between 0 and 2.
			int colorIndex = Mathf.FloorToInt(Mathf.Max(0, durability - 1) / (float)gemMaxDurability * colorCount);
			m_DurabilityColor.ChangeSprite($"UI_ICO_EnergyGem" + m_DurabilityColors[colorIndex] + "_Ui");
		}
	}

	public override void OnSelected()
	{
		base.OnSelected();
		CheckUpdateStatus();
	}

	public override void OnDeselected()
	{
		base.OnDeselected();
		CheckUpdateStatus();
	}

	public override void OnStartMove()
	{
		base.OnStartMove();
		CheckUpdateStatus();
	}

	/// <summary>
	/// Selection and scroll moves refresh the notification icon, but only when one was activated.
	/// </summary>
	public void CheckUpdateStatus()
	{
		if (m_HasNotifIcon)
		{
			m_NotifIcon.UpdateStatus(true);
		}
	}

	private void HideCurrentGem(bool aDissolve)
	{
		// Clears m_CurrentGem but keeps m_GemObj, so ReturnChildrenToPool can still reset and pool
		// the model.
		if (m_CurrentGem != null)
		{
			m_GemObj.Hide(aDissolve ? m_DissolveOutDuration : 0f);
			m_CurrentGem = null;
		}
	}

	public void SetGemRotation(bool aReset)
	{
		TweenRotation spin = m_GemParent.GetComponent<TweenRotation>();
		// The model spins only when not resetting and the gem is owned.
		spin.enabled = !aReset && m_CurrentGem.m_Owned;
	}

	public override void ReturnToPool()
	{
		base.ReturnToPool();
		// Goes back to the FX pool under the "UISpecific" category.
		MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "UISpecific", null);
	}

	public override void ReturnChildrenToPool()
	{
		base.ReturnChildrenToPool();
		// The model is hidden, reset and returned to its pool only when one was unpooled.
		if (!(m_GemObj == null))
		{
			HideCurrentGem(false);
			m_GemObj.Reset();
			m_GemObj.ReturnToPool();
		}
	}
}
