using UnityEngine;

//DON'T FORGET TO UPDATE OnDestroy on all new added property
public class AxlMechVisualReference : MechVisualReference
{
	//IMPORTANT  : Don't forget to update OnDestroy if you add new reference slot
	public SkinnedMeshRenderer m_AxlBasePart;
	public SkinnedMeshRenderer m_AxlChestPart;

	//###################
	//###### CLEANING FUNCS
	//###################
	protected override void OnDestroy()
	{
		m_AxlBasePart = null;
        m_AxlChestPart = null;
        
        base.OnDestroy();
	}

}
