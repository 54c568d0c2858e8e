using UnityEngine;

public class EnemyFire : MonoBehaviour
{
	/// <summary>
	/// Resets the up direction every frame so the fire points straight up however the character
	/// turns.
	/// </summary>
	void Update () 
	{
        //align fire with character rotation
        transform.up = Vector3.up;
    }
}
