/*
 * Holds the anchor under which FirestarterBloblin parents its large body fire.
 */
using UnityEngine;

public class FirestarterBloblinVisualReference : EnemyVisualReference
{
	public Transform m_FlameBase;
}
