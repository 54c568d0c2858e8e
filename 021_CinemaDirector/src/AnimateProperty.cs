/*
 * Drives shader properties on one material slot of this object's renderer from curves and
 * gradients over a window of animationLength seconds. All playback rests on the single startTime
 * stamp: OnEnable and Start set it, PlayAt backdates it, and pausing pushes it forward. Update
 * evaluates every named float and color property each frame, wrapping when looping or stopping
 * once the window ends.
 */
using UnityEngine;
public class AnimateProperty : MonoBehaviour
{
	public int materialId;
	public float animationLength;
	public string[] floatPropertyName;
	public AnimationCurve[] floatValue;
	public string[] colorPropertyName;
	public Gradient[] colorValue;
	public bool isLooping;
	public bool m_IsScan;

	float startTime;
	bool m_IsPaused;
	Renderer m_Renderer;

	void Awake()
	{
		m_Renderer = GetComponent<Renderer>();
	}

	void OnEnable()
	{
		startTime = Time.time;

		m_Renderer = GetComponent<Renderer>();

		// Elapsed time is zero here, so each float gets its curve's value at 0, or 1 when m_IsScan
		// is set, and colors wait for Update. Renderer.materials gives per-renderer material
		// instances, so the shared asset is not edited.
		if(floatPropertyName.Length == floatValue.Length && m_Renderer != null && Time.time <= startTime+animationLength)
		{
			for(int i = 0; i < floatPropertyName.Length; ++i)
				m_Renderer.materials[materialId].SetFloat(floatPropertyName[i], m_IsScan ? 1.0f : floatValue[i].Evaluate((Time.time-startTime)/animationLength));
		}
	}

	// Use this for initialization
	void Start()
	{
		startTime = Time.time;

		m_Renderer = GetComponent<Renderer>();

		if(floatPropertyName.Length == floatValue.Length && m_Renderer != null && Time.time <= startTime+animationLength)
		{
			for(int i = 0; i < floatPropertyName.Length; ++i)
				m_Renderer.materials[materialId].SetFloat(floatPropertyName[i], m_IsScan ? 1.0f : floatValue[i].Evaluate((Time.time-startTime)/animationLength));
		}
	}

	public void Pause()
	{
		m_IsPaused = true;
	}

	public void Resume()
	{
		m_IsPaused = false;
	}

	public void PlayAt(float aPercentToStartAnim)	//aPercentToStartAnim   -> 0.0->1.0f
	{
		m_IsPaused = false;
		// Backdates the start so elapsed time equals the requested fraction: with animationLength
		// 4 and 0.25, startTime becomes now minus 1, so the curves are next read at 0.25.
		startTime = Time.time - (aPercentToStartAnim * animationLength);
	}

	// Update is called once per frame
	void Update()
	{
		if(m_IsPaused)
		{
			// Pushing startTime forward by each frame's delta keeps elapsed time frozen while
			// paused, so Resume continues from the same point.
			startTime += Time.deltaTime;
		}

		if(isLooping && m_Renderer != null)
		{
			if(floatPropertyName.Length == floatValue.Length)
			{
				for(int i = 0; i < floatPropertyName.Length; ++i)
					m_Renderer.materials[materialId].SetFloat(floatPropertyName[i], floatValue[i].Evaluate(((Time.time-startTime)%animationLength)/animationLength));
			}
			if(colorPropertyName.Length == colorValue.Length)
			{
				for(int i = 0; i < colorPropertyName.Length; ++i)
					m_Renderer.materials[materialId].SetColor(colorPropertyName[i], colorValue[i].Evaluate(((Time.time-startTime)%animationLength)/animationLength));
			}
		}
		else
		{
			// Once elapsed time passes animationLength nothing more is written, so the material
			// keeps the last values set.
			if(floatPropertyName.Length == floatValue.Length && Time.time <= startTime+animationLength)
			{
				for(int i = 0; i < floatPropertyName.Length; ++i)
					m_Renderer.materials[materialId].SetFloat(floatPropertyName[i], floatValue[i].Evaluate((Time.time-startTime)/animationLength));
			}
			if(colorPropertyName.Length == colorValue.Length && Time.time <= startTime+animationLength)
			{
				for(int i = 0; i < colorPropertyName.Length; ++i)
					m_Renderer.materials[materialId].SetColor(colorPropertyName[i], colorValue[i].Evaluate((Time.time-startTime)/animationLength));
			}
		}
	}

	void OnDisable()
	{
		startTime = 0;
	}

	public Renderer GetRenderer
	{
		get { return m_Renderer; }
	}
}
