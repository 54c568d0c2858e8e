/*
 * A MonoBehaviour whose body is empty, so it adds no behaviour.
 */
using UnityEngine;
using BelmeZa;

public class TutorialProgressionButtonInterractebleController : MonoBehaviour
{
}
