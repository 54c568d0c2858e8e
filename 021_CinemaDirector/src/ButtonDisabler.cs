/*
 * Empty abstract component base that forces a ButtonDisablerController onto any object with a
 * subclass.
 */
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ButtonDisablerController))]
public abstract class ButtonDisabler : MonoBehaviour
{
}
