using UnityEngine;

public class FXReference : MonoBehaviour {

    public GameObject m_FXRef = null;
	public Transform m_ParentScale;
   
	private GameObject m_ChildFx = null;
	private FXReferenceChild m_FXReferenceChild = null;

	private void Update()
	{
		// Copies the scale of another transform every frame when one is set.
		if (m_ParentScale != null) {
			transform.localScale = m_ParentScale.localScale;
		}
	}

    private void Awake()
    {
        // m_FXRef must be assigned, or the instantiated child is null and the next line throws.
        m_ChildFx = Object.Instantiate(m_FXRef) as GameObject;
        m_ChildFx.SetActive(true);
        // Local position is reset after parenting so the effect sits on this object's origin.
        m_ChildFx.transform.parent = transform;
        m_ChildFx.transform.localPosition = Vector3.zero;
		// Stays null when the prefab has no FXReferenceChild, and the lookups below then return
		// null.
		m_FXReferenceChild = m_ChildFx.GetComponent<FXReferenceChild> ();
    }


    private void OnDestroy()
    {
        m_ChildFx = null;
		m_FXReferenceChild = null;
    }

    public GameObject ChildFx
    {
        get
        {
            return m_ChildFx;
        }
    }
	/// <summary>
	/// Get the game object child with the specifiq id
	/// </summary>
	public GameObject GetSpecificChild(int a_Id)
	{ 
		if(m_FXReferenceChild == null || m_FXReferenceChild.m_GameObjectByIdArray == null)
		{
			return null;
		}

		GameObject aGameObjectToReturn = null;

		// do a for loop to get the good game object
		for(int aIndex = 0;aIndex < m_FXReferenceChild.m_GameObjectByIdArray.Length;aIndex++)
		{
			//check if the id is the same
			if(m_FXReferenceChild.m_GameObjectByIdArray[aIndex].m_Id == a_Id)
			{
				//if yes, it's the game object we want
				aGameObjectToReturn = m_FXReferenceChild.m_GameObjectByIdArray[aIndex].m_GameObject;
				break;
			}
		}

		return aGameObjectToReturn;
	}

	/// <summary>
	/// Get the script child with the specifiq id
	/// </summary>
	public MonoBehaviour GetSpecificScript(int a_Id)
	{ 
		if(m_FXReferenceChild == null || m_FXReferenceChild.m_GameObjectByIdArray == null)
		{
			return null;
		}
		
		MonoBehaviour aScriptToReturn = null;
		
		// do a for loop to get the good game object
		for(int aIndex = 0;aIndex < m_FXReferenceChild.m_GameObjectByIdArray.Length;aIndex++)
		{
			//check if the id is the same
			if(m_FXReferenceChild.m_GameObjectByIdArray[aIndex].m_Id == a_Id)
			{
				//if yes, it's the script we want
				aScriptToReturn = m_FXReferenceChild.m_GameObjectByIdArray[aIndex].m_Script;
				break;
			}
		}
		
		return aScriptToReturn;
	}
}
