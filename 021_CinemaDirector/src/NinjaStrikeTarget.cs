/*
 * Links a pooled effect to one enemy character. Init stores the effect and the character,
 * subscribes to the character's death and hides the character's visual children other than the
 * effect; OnEnterPool reverses both steps. On death the handler unsubscribes and passes this
 * object to DestroyFx so the owner can release it. OnExitPool fetches the Animator that
 * PlayAnimation uses, so PlayAnimation relies on OnExitPool having run.
 */
using System;
using BelmeZa;
using UnityEngine;

public class NinjaStrikeTarget : UnityBehaviour, IPoolableObject {

	private const string ANIMATION_TRIGGER = "shake";
	public Action<NinjaStrikeTarget> DestroyFx;
	public FXReference m_FxReference = null;
	public int m_ChildId = 0;

	private Animator m_Animator = null;
	private PlayingFX m_PlayingFx;
	public PlayingFX PlayingFx{
		get{return m_PlayingFx;}
	}

	private CharacterController m_AttachedCharacter;
	public CharacterController AttachedCharacter{
		get{return m_AttachedCharacter;}
	}



	public void Init(PlayingFX a_PlayingFx, CharacterController a_AttachedCharacter)
	{
		m_PlayingFx = a_PlayingFx;
		m_AttachedCharacter = a_AttachedCharacter;
		m_AttachedCharacter.DeathReached += DeathReached;
		EnableAttachedEnemy (false, m_PlayingFx.transform);
	}

	private void DeathReached(CharacterController a_Enemy)
	{		
		m_AttachedCharacter.DeathReached -= DeathReached;
		if (DestroyFx != null)
		{
			DestroyFx(this);
		}
	}



	public Vector3 Position
	{
		get
		{
			return transform.position;
		}
	}

	/// <summary>
	/// Does nothing unless m_FxReference is set. Every renderer in the enemy's list is switched on
	/// whatever a_Enable is. Only the children of the visual parent follow a_Enable, and
	/// a_Exception is left as it is.
	/// </summary>
	private void EnableAttachedEnemy(bool a_Enable,Transform a_Exception){

		if (m_FxReference == null) {
			return;		
		}

		Renderer[] listRenderer = (m_AttachedCharacter.VisualReference as EnemyVisualReference).RendererList.ToArray ();
		for (int i = 0; i < listRenderer.Length; i++) {
			listRenderer[i].enabled = true;
		}

		Transform parent = m_AttachedCharacter.GetComponent<CharacterVisualReference> ().m_VisualParent;		
		for (int i = 0, max = parent.childCount; i < max; i++) {
			Transform child = parent.GetChild(i);	
			if(child != a_Exception){		
				child.gameObject.SetActive (a_Enable);
			}
		}
	}


	/// <summary>
	/// A trigger left from an earlier hit is reset before the new one is set, which stays set until
	/// the animator's next update plays the shake.
	/// </summary>
	public void PlayAnimation(){

		if (m_FxReference != null) {
			m_Animator.ResetTrigger(ANIMATION_TRIGGER);

			m_Animator.SetTrigger (ANIMATION_TRIGGER);
		}
	}

	public void OnExitPool ()
	{
		if (m_FxReference != null) {
			// The Animator comes from the referenced child with index m_ChildId and is fetched
			// again each time the object leaves the pool.
			m_Animator = m_FxReference.GetSpecificChild(m_ChildId).GetComponent<Animator>();

			m_Animator.ResetTrigger(ANIMATION_TRIGGER);
		}

	}

	public void OnEnterPool ()
	{
		m_AttachedCharacter.DeathReached -= DeathReached;

		EnableAttachedEnemy (true, m_PlayingFx.transform);


		if (m_FxReference != null) {
			m_Animator.ResetTrigger(ANIMATION_TRIGGER);
		}
	}

}
