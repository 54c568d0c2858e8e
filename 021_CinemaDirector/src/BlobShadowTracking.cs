using UnityEngine;

/// <summary>
/// The blob shadow of a character prefab, on a child object; the scan and pre-combat scenes
/// destroy that object to show the character without it.
/// </summary>
public class BlobShadowTracking : MonoBehaviour
{
}
