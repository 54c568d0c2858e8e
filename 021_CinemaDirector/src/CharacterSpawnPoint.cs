/*
 * Empty MonoBehaviour with no fields or behaviour, so it only marks a GameObject.
 */
using UnityEngine;

public class CharacterSpawnPoint : MonoBehaviour
{

}
