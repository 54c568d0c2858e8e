using UnityEngine;
using BelmeZa;

public class AaronCharacterController : KnightController
{
}
