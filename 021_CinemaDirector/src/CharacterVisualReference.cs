using UnityEngine;
using BelmeZa;

public class CharacterVisualReference : MonoBehaviour
{
}
