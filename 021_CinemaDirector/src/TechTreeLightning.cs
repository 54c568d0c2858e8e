using BelmeZa;
using UnityEngine;

/// <summary>
/// A pooled lightning bolt whose endpoints are placed by the caller before Activate.
/// </summary>
public class TechTreeLightning : UnityBehaviour, IPoolableObject
{
	public Transform m_Start;
	public Transform m_End;
	public GameObject[] m_LineRenderers;

	/// <summary>
	/// Start the lightning from a to b
	/// </summary>
	public void Activate()
	{
		ToggleLineRenderers(true);
	}

	/// <summary>
	/// Set the Active status of all line renderer
	/// </summary>
	/// <param name="isActivated"></param>
	private void ToggleLineRenderers(bool isActivated)
	{
        // For indefinite list of lighting bolts
	    for (int i = 0; i < m_LineRenderers.Length - 1; i++)
	    {
	        if (m_LineRenderers[i] != null)
	        {
	            m_LineRenderers[i].SetActive(isActivated);
	        }
	    }
	}

    /// <summary>
    /// Reset all transforms
    /// </summary>
    private void ResetTransforms()
	{
		// Puts the endpoints back on the bolt when it goes back to the pool.
		m_Start.localPosition = Vector3.zero;
		m_End.localPosition = Vector3.zero;
	}

    #region EventHandling
    /// <summary>
    /// When enter pool, reset transforms and deactivate line renderers
    /// </summary>
    public void OnEnterPool()
	{
		ResetTransforms();
		ToggleLineRenderers(false);
	}

	/// <summary>
	/// Deactivate line renderers
	/// </summary>
	public void OnExitPool()
	{
		ToggleLineRenderers(false);
	}
    #endregion
}
