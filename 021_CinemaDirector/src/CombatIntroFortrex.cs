using UnityEngine;
using BelmeZa;

public class CombatIntroFortrex : MonoBehaviour
{
}
