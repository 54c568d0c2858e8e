/*
 * Spawns a visual prefab under this object for a cutscene track group, and removes it again. Load
 * clones the prefab, gives its Animator the chosen controller, parents it here and hands its
 * transform to the track group as the actor. A clone that has a KnightVisualController and starts
 * inactive is switched on so it can prepare itself. It is hidden again when its texture is ready,
 * unless its enable event came first. Unload destroys the clone and rearms that hiding.
 */
using CinemaDirector;
using UnityEngine;

public class ActorInstantiator : MonoBehaviour
{
	public InstantiatedActorTrackGroup m_InstantiatedActorTrackGroup;
	public GameObject m_Visual;
	public RuntimeAnimatorController m_Controller;

	[CinemaReadOnly] public GameObject m_VisualGO;
	[CinemaReadOnly] public Animator m_Animator;

	/// <summary>
	/// OnActorEnabled clears this so the texture-ready callback leaves the visual on; Unload sets
	/// it back to true for the next Load.
	/// </summary>
	private bool m_DisableActor = true;
	
	public void Load()
	{
		if (m_Visual == null)
		{
			return;
		}

		m_VisualGO = Instantiate(m_Visual, transform.position, transform.rotation);
		m_Animator = m_VisualGO.GetComponent<Animator>();

		if (m_Controller == null)
		{
			return;
		}

		m_Animator.runtimeAnimatorController = m_Controller;

		m_VisualGO.transform.SetParent(transform);

		m_InstantiatedActorTrackGroup.Actor = m_VisualGO.transform;

        PrepareVisualReference();
	}

    private void PrepareVisualReference()
    {
        if (m_VisualGO.GetComponent<KnightVisualController>() && m_VisualGO.activeSelf == false)
        {
            // enable the visuals to initialize stuff (classname, texture, ..)
            m_VisualGO.SetActive(true);

            // retrieve the finished preparation delegate
            m_VisualGO.GetComponent<KnightVisualController>().KnightTextureIsReady += OnActorTextureReady;
            m_VisualGO.GetComponent<KnightVisualController>().OnVisualEnable += OnActorEnabled;
        }
    }

    private void OnActorTextureReady(EKnightType aKnight)
    {
        if(m_DisableActor == true)
            // disable the visuals as soon as setup is ready
            m_VisualGO.SetActive(false);
    }

    private void OnActorEnabled()
    {
        m_DisableActor = false;
    }

    public void Unload()
	{
		if (m_VisualGO != null)
		{
			Destroy(m_VisualGO);
			m_VisualGO = null;
			m_Animator = null;
		}
		m_DisableActor = true;
	}
}
