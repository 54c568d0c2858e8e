/*
 * Strips costly child particle effects once per instance, according to the current quality level:
 * each child particle system whose GameObject name contains a listed prefix is destroyed. Optimize
 * runs from Awake when m_OptimizeOnAwake is set, or it can be called later; m_IsOptimized makes
 * repeat calls do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BelmeZa;
using UnityEngine;

public class FXOptimizer : MonoBehaviour
{
    public const string HR_PREFIX = "HR_";
    public const string MR_PREFIX = "MR_";
    public const string LR_PREFIX = "LR_";

    /// <summary>
    /// Prefixes removed per quality level: High removes nothing, Mid removes HR_, and Low removes
    /// HR_ and MR_. For example, at Mid "HR_Sparks" goes and "MR_Smoke" stays, while at Low both
    /// go.
    /// </summary>
    public static readonly IList<string>
        HIGH = new ReadOnlyCollection<string>(new List<string>() {}),
        MID = new ReadOnlyCollection<string>(new List<string>() { HR_PREFIX }),
        LOW = new ReadOnlyCollection<string>(new List<string>() { HR_PREFIX, MR_PREFIX });

    public bool m_OptimizeOnAwake;

    private bool m_IsOptimized;


    // Unity Messages
    //--------------------------------------------------------
    public void Awake()
    {
        if(m_OptimizeOnAwake)
        {
            Optimize();
        }
    }

    // Methods
    //--------------------------------------------------------

    /// <summary>
    /// Decides wether to optimize or not (not necessary everytime)
    /// </summary> 
    public void Optimize()
    {
        if(m_IsOptimized == false)
        {
            SearchAndDestroyBasedOnQualitySettings();
            // The flag is set even when High quality returned early, so a later change of quality
            // does not trigger stripping on this instance.
            m_IsOptimized = true;
        }
    }

    // Helpers
    //--------------------------------------------------------

    private void SearchAndDestroyBasedOnQualitySettings()
    {
        var particleSystems = GetComponentsInChildren<ParticleSystem>();
        EQualitySettings qualitySettings = (EQualitySettings)MonoSingleton<QualityManager>.Instance.CurrentQuality;

		// High quality settings don't need deletion
		if (qualitySettings == EQualitySettings.High)
			return;

		// Particle systems whose name contains one of the prefixes are destroyed
		IList<string> optimizableConditions;
		if (qualitySettings == EQualitySettings.Mid)
		{
			optimizableConditions = MID;
		}
		else
		{
			// Any quality other than High or Mid is treated as Low.
			optimizableConditions = LOW;
		}
		int limit = particleSystems.Length;
		int internalLoopLimit = optimizableConditions.Count;
		for (int i = 0; i < limit; ++i)
		{
			var particleGameObject = particleSystems[i].gameObject;
			for (int j = 0; j < internalLoopLimit; ++j)
			{
				// Contains matches the prefix anywhere in the name, not only at the start. The
				// break stops after the first match, so each object gets at most one Destroy call
				// from this loop.
				if (particleGameObject.name.Contains(optimizableConditions[j]))
				{
					Destroy(particleGameObject);
					break;
				}
			}
		}
	}
}
