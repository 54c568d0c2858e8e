/*
 * Defines a MonoBehaviour whose Start method does nothing when the object starts.
 */
using UnityEngine;

public class Chapter05IntroFlag : MonoBehaviour {
	
	void Start () 
	{
	}
}
