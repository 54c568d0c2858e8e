/*
 * A pooled world-space label that drifts from its spawn point and fades out. Combat text and
 * damage numbers arc upward under a shrinking vertical speed, while arena damage drifts in a
 * straight line. Once fully transparent, the object returns to the pool through its PlayingFX
 * component.
 */
using UnityEngine;

public class FloatingText : MonoBehaviour
{
	public TMPro.TextMeshProUGUI m_Label;

	private Vector3 mDir;
	private float m_FadeDelay = 0.5f;
	private bool m_IsArenaDamage = false;
	
	public void InitForCombatText(string aCombatText, Vector3 aPosition, Color aColor) {
		m_FadeDelay = 0.5f;
		m_Label.SetText(aCombatText);
		m_Label.color = Color.white;
		transform.position = aPosition;
		// Random launch of 1.5 to 2 upward, with up to 0.5 either way on the other two axes.
		mDir = Vector3.up * Random.Range(1.5f, 2f) + Vector3.right * Random.Range(-0.5f, 0.5f)+ Vector3.forward * Random.Range(-0.5f, 0.5f);
	}
	
	public void InitForDamageValue(int aDamageValue, Vector3 aPosition, Color aColor)
	{
		m_IsArenaDamage = false;
		m_FadeDelay = 0.5f;
		m_Label.SetText("{0}", aDamageValue);
		m_Label.enableVertexGradient = (aColor == Color.white);
		m_Label.color = aColor;
		transform.position = aPosition;
		mDir = Vector3.up * Random.Range(1.5f, 2f) + Vector3.right * Random.Range(-0.5f, 0.5f)+ Vector3.forward * Random.Range(-0.5f, 0.5f);
	}	
	
	public void InitForArenaDamageValue(int aDamageValue, Vector3 aPosition, Color aColor)
	{
		// The sign picks the side: negative values drift right and positive ones left, while the
		// label shows the absolute value.
		if(aDamageValue < 0)
			mDir = Vector3.up * 0.5f + Vector3.right * 0.3f + Vector3.forward * 0;
		else
			mDir = Vector3.up * 0.5f + Vector3.right * -0.3f + Vector3.forward * 0;
		
		m_IsArenaDamage = true;
		m_FadeDelay = 1.5f;
		m_Label.SetText("{0}", Mathf.Abs(aDamageValue));
		m_Label.enableVertexGradient = (aColor == Color.white);
		m_Label.color = aColor;
		transform.position = aPosition;
	}

	// Update is called once per frame
	void Update () {
		transform.position = transform.position + mDir * Time.deltaTime * 5;
		
		if(!m_IsArenaDamage)
			mDir.y -= 0.065f;

		// The label stays opaque for the delay, then loses 2 alpha per second, vanishing in about
		// half a second.
		m_FadeDelay -= Time.deltaTime;

		if(m_FadeDelay <= 0)
		{
			Color newLabelColor = m_Label.color;
			newLabelColor.a -= 2.0f * Time.deltaTime;
			m_Label.color = newLabelColor;

			if(m_Label.color.a <= 0)
			{
				PlayingFX fx = GetComponent<PlayingFX>();
				if(fx != null)
					fx.AddToPool();
			}
		}
	}
}
