// Stand-in for the MeleeWeaponTrail effect: the weapon trail keeps its colours, tip, material and emit switch (nothing is
// drawn).
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
	public Color[] _colors = new Color[0];
	public Transform _tip;
	[SerializeField] private Material _material;
	[SerializeField] private bool _emit = true;

	public bool Emit { get { return _emit; } set { _emit = value; } }
	public Material TrailMaterial { get { return _material; } set { _material = value; } }
}
