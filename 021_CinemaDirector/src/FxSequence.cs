using UnityEngine;
using BelmeZa;

public class FxSequence : MonoBehaviour
{
}
