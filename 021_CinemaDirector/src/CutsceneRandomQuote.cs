/*
 * Plays a random quote for the knight whose index is given, and does nothing when the audio
 * manager is absent.
 */
using UnityEngine;
using BelmeZa;


public class CutsceneRandomQuote : MonoBehaviour
{
	public void PlayRandomQuote(int aKnightIndex)
    {
	    if (MonoSingleton<GameAudioManager>.IsInstantiated) 
		{
	        if(aKnightIndex < 0 || aKnightIndex > 11)
	        {
	            return;
	        }
	        
	        MonoSingleton<GameAudioManager>.Instance.PlayKnightRandomQuote((EKnightType)aKnightIndex);
		}
	}
}
