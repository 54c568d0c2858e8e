/*
 * Keeps the object three meters ahead of FollowTarget along world x, leaving its own y and z
 * unchanged; with no target it stays where it is.
 */
using UnityEngine;

public class NextArenaArrow : MonoBehaviour
{
    public Transform FollowTarget;

    private const float METER_IN_FRONT = 3f;

    void Update()
    {
        if (FollowTarget != null)
        {
            transform.position = new Vector3(FollowTarget.position.x + METER_IN_FRONT, transform.position.y, transform.position.z);
        }
    }
}
