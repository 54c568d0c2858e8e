using UnityEngine;
using System.Collections;

/// <summary>
/// Acid rain damage zone whose collider trails behind the boss. It stays in the spot the boss
/// occupied about one second earlier, which reads as rain falling.
/// </summary>
public class MonstroxElectricRainfallAcidEffectZone : MonoBehaviour
{
	public Transform m_Collider;
	public EffectZone m_EffectZone;

	// Variables
	protected DamageOverTimeData m_AcidRainDamageOverTime;
	// Illusion of movement with FRAMES_PER_HISTORY * DELAY_BETWEEN_FRAME
	private const float ELECTRIC_RAINFALL_MAX_HISTORY = 1.2f;
	private const float DELAY_BETWEEN_FRAME = 0.2f;
	
	/// <summary>
	/// Six samples taken 0.2 s apart give a trail of about 1.2 s. This matches
	/// ELECTRIC_RAINFALL_MAX_HISTORY, so the collider only turns on once the history buffer is
	/// full.
	/// </summary>
	private int FRAMES_PER_HISTORY = 6;
	private float m_SetupTime;
	
	private Vector3[] m_HistoryPosition;
	private int m_CurrentIndex;
	
	/// <summary>
	/// Builds a fixed-damage status with no FX or sound and adds it to the effect zone. It then
	/// starts sampling positions. Calling Init again adds a second status and starts a second
	/// sampling coroutine.
	/// </summary>
	public void Init(int aDamage, float aHitFrenquency)
	{
		gameObject.SetActive(true);
		m_AcidRainDamageOverTime = new DamageOverTimeData();
		m_AcidRainDamageOverTime.HitFrequency = aHitFrenquency;
		m_AcidRainDamageOverTime.m_DamageIsPercent = false;
		m_AcidRainDamageOverTime.m_KnightEffectFX = null;
		m_AcidRainDamageOverTime.m_IsForbiddenGPI = false;
		
		HitData data = new HitData(aDamage, null, null);
		data.HitSoundName = string.Empty;
		data.HitFX = null;
		
		m_AcidRainDamageOverTime.m_HitData = data;
		m_AcidRainDamageOverTime.m_StatusClass = typeof(DamageOverTimeEffect);
		m_AcidRainDamageOverTime.m_PowerColor = EPowerColor.NONE;
		
		m_EffectZone.AddStatus(m_AcidRainDamageOverTime);
		m_SetupTime = ELECTRIC_RAINFALL_MAX_HISTORY;
		m_HistoryPosition = new Vector3[FRAMES_PER_HISTORY];
		StartCoroutine(UpdateHitboxHistory());
	}

	private IEnumerator UpdateHitboxHistory()
	{
		for(;;)
		{
			// Setup
			m_SetupTime -= DELAY_BETWEEN_FRAME; 
			// Worked example: 1.2 minus 0.2 six times reaches about zero, so the collider first
			// turns on near the seventh tick. Floating-point drift can shift this by one tick.
			if(m_SetupTime < 0)	// We waited in aerial form for the itegration of history position
			{
				// Find the oldest position so we can create the illusion of gravity
				Vector3 oldPos = GetOldestPosition();
				// Reset position
				m_Collider.transform.localPosition = Vector3.zero;
				// Ex: If Monstrox already fell, we know that the local position will relocate the position by a negative offset
				Vector3 conversion = m_Collider.InverseTransformPoint(oldPos);
				// We reset our local position offset to be the final value
				m_Collider.transform.localPosition = conversion;
			}
			// Setup parameters
			m_Collider.gameObject.SetActive(m_SetupTime < 0);
			// Position Integration
			int index = m_CurrentIndex % m_HistoryPosition.Length;
			// The sample is taken after the collider has been repositioned, so the oldest slot is
			// read before it is overwritten.
			m_HistoryPosition[index] = transform.position;
			
			m_CurrentIndex++;
			
			yield return new WaitForSeconds(DELAY_BETWEEN_FRAME);
		}
	}
	
	// Find oldest position from the history saved
	private Vector3 GetOldestPosition()
	{
		// Once m_CurrentIndex is at least 6, this index is the slot that is about to be
		// overwritten, which is the oldest sample. A negative index falls back to Vector3.zero.
		int index = (m_CurrentIndex - FRAMES_PER_HISTORY) % m_HistoryPosition.Length;
		if(m_HistoryPosition.Length > index && index >= 0)
		{
			return m_HistoryPosition[index];
		}
		return Vector3.zero;
	}
}
