using UnityEngine;
using BelmeZa;

public class BossLifeBar : MonoBehaviour
{
}
