using UnityEngine;
using BelmeZa;
using InControl;

/// <summary>
/// Empty component kept only so scenes can attach it.
/// </summary>
public class TutorialProgressionButtonInterractebleController : MonoBehaviour
{
}
