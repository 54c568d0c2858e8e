/*
 * Spawns nbCopies trail objects along the segment from basePoint to tipPoint. Each time this
 * object has moved refreshDistance since the last refresh, each copy jumps to a random point on
 * that segment with probability jitterChance.
 */
using UnityEngine;

public class ErraticTrailRenderer : MonoBehaviour
{
    public int nbCopies = 4;

    public float refreshDistance = 1f;

    public float radius = 0.1f;

    public GameObject baseTrail;

    public Transform basePoint;
    public Transform tipPoint;

    public float jitterChance = 1f;

    private GameObject[] go;
    private Vector3 lastPos;

	// Use this for initialization
	void Start ()
    {
        lastPos = transform.position;

        go = new GameObject[nbCopies];

	    for(int i = 0; i < nbCopies; i++)
        {
            // Spreads the copies evenly: with nbCopies 4 the lerp factors are 0, 1/3, 2/3 and 1,
            // so the first copy sits on basePoint and the last on tipPoint.
            go[i] = (GameObject)(Instantiate(baseTrail, Vector3.Lerp(basePoint.position, tipPoint.position, (float)(i) / (float)(nbCopies - 1)), Quaternion.identity));
            go[i].transform.parent = this.transform;
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        if(Vector3.Distance(transform.position, lastPos) >= refreshDistance)
        {
            for(int i = 0; i < nbCopies; i++)
            {
                // With jitterChance 1 every copy moves on each refresh; at 0 a copy moves only
                // when the roll is exactly 0.
                if(Random.Range(0f, 1f) <= jitterChance)
                {
                    go[i].transform.position = Vector3.Lerp(basePoint.position, tipPoint.position, Random.Range(0f, 1f));
                }
            }

            lastPos = transform.position;
        }
	}

    void OnDrawGizmos()
    {
        if (basePoint != null)
        {
            Gizmos.color = new Color(0, 1, 0, 0.5f);

            Gizmos.DrawSphere(basePoint.position, radius);
        }

        if(tipPoint != null)
        {
            Gizmos.color = new Color(1, 0, 0, 0.5f);

            Gizmos.DrawSphere(tipPoint.position, radius);
        }
    }
}
