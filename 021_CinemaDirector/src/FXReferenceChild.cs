using UnityEngine;

public class FXReferenceChild : MonoBehaviour {

	/// <summary>
	/// Class use in order to store the game object with the correct associate id
	/// </summary>
	[System.Serializable]
	public class GameObjectById
	{
		public int m_Id;
		public GameObject m_GameObject;
		public MonoBehaviour m_Script;
	}

	/// <summary>
	/// The array of the game object we need to keep 
	/// </summary>
	public GameObjectById[] m_GameObjectByIdArray;
}
