using BelmeZa;
using UnityEngine;


/// <summary>
/// This Component allows a CharacterController to be visually transformed before being destroyed.
/// Instantiate a Transformation and call its Init function to begin the transformation.
/// </summary>
public class MagicConjurationTransformation : UnityBehaviour, IPoolableObject
{
	private const string ANIMATION_TRIGGER = "shake";    

	public FXReference m_FxReference;
	public int m_ChildId;


	private PlayingFX m_PlayingFx;
	private CharacterController m_AttachedCharacter;

	public PlayingFX PlayingFx
	{
		get
		{
			return m_PlayingFx;
		}
	}

	public CharacterController AttachedCharacter
	{
		get
		{
			return m_AttachedCharacter;
		}
	}

	// :: LIFECYCLE
	// ========================================================		

	/// <summary>
	/// Initialiazes the Transformation.
	/// </summary>
	public void Init(PlayingFX a_PlayingFx, CharacterController a_AttachedCharacter)
	{
		m_PlayingFx = a_PlayingFx;
		m_AttachedCharacter = a_AttachedCharacter;
		// The handler only unsubscribes itself, so the subscription does not outlive the enemy's
		// death.
		m_AttachedCharacter.DeathReached += DeathReached;

		EnableAttachedEnemy(false, m_PlayingFx.transform);
	}

	private void DeathReached(CharacterController a_Enemy)
	{
		m_AttachedCharacter.DeathReached -= DeathReached;
	}

	public Vector3 Position
	{
		get
		{
			return transform.position;
		}
	}

	private void EnableAttachedEnemy(bool a_Enable, Transform a_Exception)
	{
		// Renderers and the visual-parent children below both follow a_Enable.
		Renderer[] l_RendererArray = (m_AttachedCharacter.VisualReference as EnemyVisualReference).RendererList.ToArray();

		for(int i = 0; i < l_RendererArray.Length; ++i)
		{
			l_RendererArray[i].enabled = a_Enable;
		}
		
		Transform l_VFX = m_AttachedCharacter.GetComponent<CharacterVisualReference>().m_VisualParent;
		int l_ChildCount = l_VFX.childCount;
		
		for (int i = 0; i < l_ChildCount; i++)
		{
			Transform l_Child = l_VFX.GetChild(i);
			// The exception keeps the transformation's own FX visible when it is parented under
			// the enemy's visual parent, so hiding the enemy does not hide the effect.
			if (l_Child != a_Exception)
			{
				l_Child.gameObject.SetActive(a_Enable);
			}
		}		
	}

	public void PlayAnimation()
	{

	}

	// :: EVENTS
	// ========================================================

	public void OnExitPool()
	{
		
	}

	/// <summary>
	/// Returning to the pool restores the enemy's visuals and drops the death subscription; a
	/// pooled instance that never got Init has no character and does nothing.
	/// </summary>
	public void OnEnterPool()
	{
		if (m_AttachedCharacter)
		{
			m_AttachedCharacter.DeathReached -= DeathReached;
			EnableAttachedEnemy(true, null);
		}
	}
}
