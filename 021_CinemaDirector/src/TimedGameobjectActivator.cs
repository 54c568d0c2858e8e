/*
 * Waits delay seconds, then activates every GameObject in objects; the wait restarts whenever this
 * component is enabled.
 */
using UnityEngine;
using System.Collections;


public class TimedGameobjectActivator : MonoBehaviour {
	public float delay;
	public GameObject[] objects;
	
	void Start () {
		StartCoroutine ("ActivateObjs");
	}
	
	void OnEnable() {
		StartCoroutine("ActivateObjs");
	}
	
	private IEnumerator ActivateObjs() {
		// Uses scaled time, so a zero Time.timeScale pauses the wait.
		yield return new WaitForSeconds(delay);
		for (int i = 0; i < objects.Length; i ++) {
			objects[i].SetActive(true);
		}
		
		yield return null;
	}
}
