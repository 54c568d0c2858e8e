/*
 * Contract for components that play a screen's intro and outro as coroutines.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

namespace BelmeZa
{

	public interface IUIScreenAnimation
	{
		IEnumerator PlayIntro();
		IEnumerator PlayOutro();
	}
}
