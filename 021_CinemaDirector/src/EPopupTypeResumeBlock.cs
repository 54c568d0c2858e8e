/*
 * Names two popup kinds: resume (0) and block (1).
 */
using UnityEngine;

public enum EPopupType
{
	PopupTypeResume = 0,
	PopupTypeBlock = 1
}
