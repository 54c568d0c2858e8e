/*
 * Scales the emission rate of each listed particle system in proportion to this object's local
 * scale measured along checkAxis, relative to the scale and rates captured in Start.
 */
using UnityEngine;

public class EmissionRatePerScale : MonoBehaviour
{

	#region System Methods
	public ParticleSystem[] particles;
	public Vector3 checkAxis;

	// Use this for initialization
	private float[] startEmission;
	private float startScale;
	void Start ()
	{
		startEmission = new float[particles.Length];
		for(int i = 0; i < particles.Length; ++i)
		{
			startEmission[i] = particles[i].emission.rateOverTime.constantMax;
		}
		// This is the dot product of localScale with checkAxis: with checkAxis (1,0,0), scale x
		// going from 2 to 3 turns a rate of 10 into 15.
		startScale = transform.localScale.x * checkAxis.x + transform.localScale.y * checkAxis.y + transform.localScale.z * checkAxis.z;
	}
	
	// Update is called once per frame
	void Update ()
	{
		float currentScale = transform.localScale.x * checkAxis.x + transform.localScale.y * checkAxis.y + transform.localScale.z * checkAxis.z;
		for(int i = 0; i < particles.Length; ++i)
		{
			ParticleSystem.EmissionModule e = particles[i].emission;
			e.rateOverTime = new ParticleSystem.MinMaxCurve(startEmission[i] * (currentScale/startScale));
		}
	}
	#endregion
}
