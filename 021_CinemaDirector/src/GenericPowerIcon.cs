/*
 * Shows one power as an icon sprite and a frame. The sprite is taken by reference from
 * SpriteResourcesManager and released when the power changes or the object is destroyed. Forbidden
 * powers move to offset positions, fill m_FrameExp from the right and, depending on SetPower's
 * flags, get a flipped frame or icon; other powers return to the positions recorded in Awake.
 */
using UnityEngine;
using BelmeZa;
using UnityEngine.UI;

public class GenericPowerIcon : UnityBehaviour
{
	public Image 			m_Icon;
	public ImageIgloo 		m_Frame;
	public ImageIgloo 		m_FrameExp;

	protected EPower 			m_Power = EPower.NONE;
	protected bool 				m_IsSpriteLoaded;
	protected GenericPowerData 	m_PowerData;
	protected Vector3 			m_IconPos;
	protected Vector3 			m_IconForbiddenPos;
	protected Vector3 			m_FramePos;
	protected Vector3 			m_FrameForbiddenPos;
	
	public Vector2				m_ForbiddenFrameOffset = new Vector2(0, 4);
	public Vector2				m_ForbiddenIconOffset = new Vector2(0, -11);
	
	public float m_UnlockedAlpha = 1.00f;
	public float m_LockedAlpha = 0.25f;

	protected virtual void Awake()
	{
		m_IsSpriteLoaded = false;
		UpdateOffsets();
	}
	
	/// <summary>
	/// Reads the current local positions as the normal layout and adds the offsets for the
	/// forbidden one. With an icon at (0, 20) and the default offset, the forbidden position is (0,
	/// 9).
	/// </summary>
	public virtual void UpdateOffsets() 
	{
		if(m_Icon != null) 
		{
			m_IconPos = m_Icon.rectTransform.localPosition;
			m_IconForbiddenPos = m_IconPos;
			m_IconForbiddenPos.x += m_ForbiddenIconOffset.x;
			m_IconForbiddenPos.y += m_ForbiddenIconOffset.y;
		}
		
		if(m_Frame != null) {
			m_FramePos = m_Frame.rectTransform.localPosition;
			m_FrameForbiddenPos = m_FramePos;
			m_FrameForbiddenPos.x += m_ForbiddenFrameOffset.x;
			m_FrameForbiddenPos.y += m_ForbiddenFrameOffset.y;
		}
	}
	
	protected virtual void OnDestroy()
	{
		if(m_Icon != null && m_PowerData != null)
		{
			// Releases the sprite reference taken in SetIcon for the current power.
			MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.DeleteReference(MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.PowerIconPath(m_PowerData.PowerNameID));
		}
	}
	
	public EPower Power{ 
		get { return m_Power; }
		set { m_Power = value; }
	}
	
	public GenericPowerData PowerData {
		get {	
			if(m_PowerData == null) {
				m_PowerData = EPowerMap.GetPowerData(Power);
			}
			return m_PowerData;
		}
	}
	
	public bool IsSpriteLoaded {
		get { return m_IsSpriteLoaded; }
	}
	
	public virtual void SetPower(EPower aPower, bool aIsComboPower = false, bool aComboUI = false){
		// oldPower holds the incoming power and newPower the previous one, which matches SetIcon's
		// new-then-old parameter order.
		EPower oldPower = aPower;
		EPower newPower = Power;
		Power = aPower;
		
		if(Power == EPower.NONE) {
			m_PowerData = null;
		}
		else {
			m_PowerData = EPowerMap.GetPowerData(Power);
		}
		
		SetIcon(oldPower, newPower);
		
		SetImageActive(Power != EPower.NONE);
		m_IsSpriteLoaded = true;
		
		// For forbidden powers, non-combo icons flip the frame 180 degrees and combo icons flip
		// the icon instead.
		if( m_PowerData != null && PowerData.m_IsForbiddenPower)
		{
			if(m_Frame != null) {
				if(aIsComboPower == false)
					m_Frame.rectTransform.localRotation = Quaternion.Euler(0,0,180f);

				m_Frame.rectTransform.localPosition = m_FrameForbiddenPos;
			}
	
			if(m_Icon != null){
				if(aIsComboPower)
				{
					if(aComboUI)
					{
						// Rotate is relative, so in combo UI each forbidden assignment turns the
						// icon another 180 degrees; otherwise the rotation is set absolutely.
						m_Icon.rectTransform.Rotate(Vector3.forward * 180f);
					}
					else
					{
						m_Icon.rectTransform.localRotation = Quaternion.Euler(0,0,180f);
					}
				}
				
				m_Icon.rectTransform.localPosition = m_IconForbiddenPos;
			}
			if(m_FrameExp != null) {
				m_FrameExp.fillOrigin = (int)Image.OriginHorizontal.Right;
			}
		}
		else {
			if(m_Frame != null) {
				m_Frame.rectTransform.localRotation = Quaternion.Euler(0,0,0);
				m_Frame.rectTransform.localPosition = m_FramePos;
			}
	
			if(m_Icon != null){
				// Combo UI icons keep whatever rotation Rotate left them.
				if(aIsComboPower && aComboUI == false)
				m_Icon.rectTransform.localRotation = Quaternion.Euler(0,0,0);
				
				m_Icon.rectTransform.localPosition = m_IconPos;
			}
			
			if(m_FrameExp != null) {
				m_FrameExp.fillOrigin = (int)Image.OriginHorizontal.Left;
			}
		}
	}
	
	protected virtual void SetIcon(EPower aNewPower, EPower aOldPower) {
		if(m_Icon != null) {
			// Each AddSpriteReference is paired with a DeleteReference here or in OnDestroy;
			// setting the same power again releases the reference and takes it again.
			if(aOldPower != EPower.NONE)
			{
				MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.DeleteReference(MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.PowerIconPath(PowerUtil.GetPowerData(aOldPower).PowerNameID));
				
				m_Icon.sprite = null;
			}
		
			if( m_PowerData != null && PowerData.PowerID != EPower.NONE ){
				m_Icon.sprite = MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.AddSpriteReference(MonoSingleton<SpriteResourcesManager>.InstanceOrCreate.PowerIconPath(PowerData.PowerNameID));
			}
		}
	}
	
	protected void SetImageActive(bool aValue) {
		if(m_Icon != null) {
			m_Icon.gameObject.SetActive(aValue);
		}
	}
	
	public virtual void SetFrameSprite(string aSpriteName) {
		if( m_Frame != null && !string.IsNullOrEmpty(aSpriteName)){
			m_Frame.ChangeSprite(aSpriteName);
		}
	}
	
	public void SetUnlocked() {
		SetImageAlpha(m_UnlockedAlpha);
	}
	
	public void SetLocked() {
		SetImageAlpha(m_LockedAlpha);
	}
	
	protected void SetImageAlpha(float aAlpha) {
		if(m_Icon != null) {
			// Changes only alpha; locked icons default to 0.25.
			m_Icon.color = new Color(m_Icon.color.r, m_Icon.color.g, m_Icon.color.b, aAlpha);
		}
	}
	
	protected void SetFrameAlpha(float aAlpha) {
		if(m_Frame != null) {
			m_Frame.color = new Color(m_Frame.color.r, m_Frame.color.g, m_Frame.color.b, aAlpha);
		}
	}
}
