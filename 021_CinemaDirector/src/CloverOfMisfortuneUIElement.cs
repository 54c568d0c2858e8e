using UnityEngine;
using BelmeZa;

public class CloverOfMisfortuneUIElement : MonoBehaviour
{
}
