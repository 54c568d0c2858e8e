/*
 * Subclass of ButtonDisabler that adds no members to its base.
 */
using UnityEngine;
using BelmeZa;

public class TutorialButtonDisabler : ButtonDisabler
{
   
}
