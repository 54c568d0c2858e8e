using UnityEngine;
using BelmeZa;

public class CrocTearsHitzone : MonoBehaviour
{
}
