/*
 * Subclass of PreloaderData that adds nothing to it.
 */
using UnityEngine;
public class GameplayPreloader : PreloaderData
{
}
