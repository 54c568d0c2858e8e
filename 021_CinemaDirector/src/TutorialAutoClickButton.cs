/*
 * A MonoBehaviour whose body is empty, so it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TutorialAutoClickButton : MonoBehaviour
{

}
