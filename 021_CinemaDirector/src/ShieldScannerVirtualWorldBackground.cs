/*
 * Plays one background animation from fixed start points and tints its gradients. The animation is
 * paused on Awake, enable and disable, so it only runs after one of the public play methods calls
 * PlayAt. DisolveVirtualWorld plays from 0, then after m_PauseDisolveAnimationDelay pauses it,
 * raises OnDisolveAnimationCompleted and hides the mesh. GetBackToVirtualWorld plays from 0.5 and
 * raises its event after a fixed 10 seconds. The two instant variants play from 0.79 and 0.89 and
 * raise no event.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ShieldScannerVirtualWorldBackground : MonoBehaviour
{
	public AnimateProperty m_BackgroundAnimatedProperty;
	public Color[] m_BackgroundColorByPowerColor;

	public float m_PauseDisolveAnimationDelay = 2f;

	public event System.Action OnDisolveAnimationCompleted;
	public event System.Action OnGetBackToVirtualAnimationCompleted;	

	/// <summary>
	/// Pausing here as well as in Awake stops the animation resuming on its own each time the
	/// object is re-enabled.
	/// </summary>
	void OnEnable()
	{
		m_BackgroundAnimatedProperty.Pause();
	}

	void Awake()
	{
		m_BackgroundAnimatedProperty.Pause();
	}

	public void DisolveVirtualWorld()
	{
		// Drops any pending coroutine from an earlier call. For example, GetBackToVirtualWorld
		// called one second after a dissolve would otherwise be paused and have its mesh hidden a
		// second later.
		StopAllCoroutines();
		m_BackgroundAnimatedProperty.gameObject.GetComponent<MeshRenderer>().enabled = true;
		m_BackgroundAnimatedProperty.PlayAt(0f);
		StartCoroutine(WaitAndPauseAnimation());
	}

	private IEnumerator WaitAndPauseAnimation()
	{
		yield return new WaitForSeconds(m_PauseDisolveAnimationDelay);
		m_BackgroundAnimatedProperty.Pause();
		// The completion event fires while the mesh is still visible; it is hidden only after the
		// handlers return.
		if (OnDisolveAnimationCompleted != null)
		{
			OnDisolveAnimationCompleted();
		}
		m_BackgroundAnimatedProperty.gameObject.GetComponent<MeshRenderer>().enabled = false;
	}

	public void GetBackToVirtualWorld()
	{
		StopAllCoroutines();
		m_BackgroundAnimatedProperty.gameObject.GetComponent<MeshRenderer>().enabled = true;
		m_BackgroundAnimatedProperty.PlayAt(0.5f);
		StartCoroutine(WaitForCallback());
	}

	private IEnumerator WaitForCallback()
	{
		// A fixed wait that does not depend on the animation's length or on
		// m_PauseDisolveAnimationDelay.
		yield return new WaitForSeconds(10f);
		if (OnGetBackToVirtualAnimationCompleted != null)
		{
			OnGetBackToVirtualAnimationCompleted();
		}
	}

	/// <summary>
	/// Starts no coroutine, so neither completion event is raised.
	/// </summary>
	public void GetBackToVirtualWorldInstant()
	{
		StopAllCoroutines();
		m_BackgroundAnimatedProperty.gameObject.GetComponent<MeshRenderer>().enabled = true;
		m_BackgroundAnimatedProperty.PlayAt(0.79f);
	}

	public void GetBackToVirtualWorldSuperInstant()
	{
		StopAllCoroutines();
		m_BackgroundAnimatedProperty.gameObject.GetComponent<MeshRenderer>().enabled = true;
		m_BackgroundAnimatedProperty.PlayAt(0.89f);
	}

	/// <summary>
	/// Knight types not listed below leave the current colour unchanged.
	/// </summary>
	public void SetBackgroundColorFromKnightType(EKnightType aKnightType)
	{
		switch (aKnightType)
		{
			case EKnightType.Clay:
			case EKnightType.ClayMech:
				{
					SetBackgroundColorFromPowerColor(EPowerColor.BLUE);
					break;
				}
			case EKnightType.Macy:
			case EKnightType.MacyMech:
				{
					SetBackgroundColorFromPowerColor(EPowerColor.RED);
					break;
				}
			case EKnightType.Aaron:
			case EKnightType.AaronMech:
				{
					SetBackgroundColorFromPowerColor(EPowerColor.GREEN);
					break;
				}
			case EKnightType.Lance:
			case EKnightType.LanceMech:
				{
					SetBackgroundColorFromPowerColor(EPowerColor.WHITE);
					break;
				}
			case EKnightType.Axl:
			case EKnightType.AxlMech:
				{
					SetBackgroundColorFromPowerColor(EPowerColor.YELLOW);
					break;
				}
		}
	}

	public void SetBackgroundColorFromPowerColor(EPowerColor aPowerColor)
	{
		// Indexed by the enum's integer value, so the array needs an entry at every index a caller
		// passes, or this throws.
		SetBackgroundColor(m_BackgroundColorByPowerColor[(int)aPowerColor]);
	}

	public void SetBackgroundColor(Color aColor)
	{
		// Edits every gradient of the animated property in place, building the new colour keys in
		// a separate array and writing them back with SetKeys. Alpha keys are kept as they are.
		foreach (Gradient gradient in m_BackgroundAnimatedProperty.colorValue)
		{
			GradientColorKey[] newColorKeys = new GradientColorKey[gradient.colorKeys.Length];
			for (int i = 0; i < newColorKeys.Length; ++i)
			{
				GradientColorKey key = gradient.colorKeys[i];
				Color originalColor = key.color;

				// Grey keys keep their colour. (0.5, 0.5, 0.5) and white stay, while (1, 0.2, 0)
				// becomes aColor.
				if (!IsColorGrey(originalColor))
				{
					key.color = aColor;
				}

				newColorKeys[i] = key;
			}

			gradient.SetKeys(newColorKeys, gradient.alphaKeys);
		}
	}

	void OnDisable()
	{
		m_BackgroundAnimatedProperty.Pause();
	}

	/// <summary>
	/// Uses exact float equality, so (0.5, 0.5, 0.501) does not count as grey.
	/// </summary>
	bool IsColorGrey(Color aColor)
	{
		return aColor.r == aColor.g && aColor.r == aColor.b;
	}
}
