using UnityEngine;
using BelmeZa;

public class CloneFX : MonoBehaviour
{
}
