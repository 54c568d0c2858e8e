using UnityEngine;
using BelmeZa;

public class SimpleFollow : MonoBehaviour
{
}
