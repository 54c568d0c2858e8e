/*
 * Plays a fixed sequence of triggers on this object's Animator by chaining three coroutines that
 * are started by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ToyAnimTests : MonoBehaviour 
{
	private Animator mAnimator;

	void Start () 
	{
		mAnimator = GetComponent<Animator>();
		// The sequence runs in scaled seconds from start: StartMeleeAttack 1, MeleeHit 3,
		// MeleeJumpBack 5, StartBlock 8, BlockHit 9.5, StopBlock 11.5, StartPower 12.5,
		// PowerActivateGP 14.
		StartCoroutine("ShowMeleeAttack");
	}

	private IEnumerator ShowMeleeAttack()
	{
		yield return new WaitForSeconds(1);

		mAnimator.SetTrigger("StartMeleeAttack");
		yield return new WaitForSeconds(2);

		mAnimator.SetTrigger("MeleeHit");
		yield return new WaitForSeconds(2);

		mAnimator.SetTrigger("MeleeJumpBack");
		yield return new WaitForSeconds(2);
		
		StartCoroutine("ShowBlock");
	}


	private IEnumerator ShowBlock()
	{
		yield return new WaitForSeconds(1);

		mAnimator.SetTrigger("StartBlock");
		yield return new WaitForSeconds(1.5f);

		mAnimator.SetTrigger("BlockHit");
		yield return new WaitForSeconds(2);

		mAnimator.SetTrigger("StopBlock");
		
		StartCoroutine("PowerActivateGroundPound");
	}



	private IEnumerator PowerActivateGroundPound()
	{
		yield return new WaitForSeconds(1);

		mAnimator.SetTrigger("StartPower");
		yield return new WaitForSeconds(1.5f);

		mAnimator.SetTrigger("PowerActivateGP");
	}

	
	void Update () 
	{
	
	}
}
