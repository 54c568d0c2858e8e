using UnityEngine;
using BelmeZa;

public abstract class AbstractIntroSequence : MonoBehaviour
{
}
