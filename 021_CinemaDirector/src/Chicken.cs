using UnityEngine;
using BelmeZa;

public class Chicken : MonoBehaviour
{
}
