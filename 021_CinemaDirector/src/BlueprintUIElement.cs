/*
 * Relays the blueprint open and closed events to the IBlueprintAnimReceiver component on
 * m_ParentScreen, if it has one.
 */
using UnityEngine;

public class BlueprintUIElement : MonoBehaviour
{
    public GameObject m_ParentScreen;

    private void OnBlueprintOpenAnimEvent()
    {
        IBlueprintAnimReceiver lBlueprintAnimParent = m_ParentScreen.GetComponent<IBlueprintAnimReceiver>();
        // The receiver is looked up again on every event, and if m_ParentScreen has none the event
        // is dropped.
        if (lBlueprintAnimParent != null)
        {
            lBlueprintAnimParent.OnBlueprintOpenAnimEvent();
        }
    }

    private void OnBlueprintClosedAnimEvent()
    {
        IBlueprintAnimReceiver lBlueprintAnimParent = m_ParentScreen.GetComponent<IBlueprintAnimReceiver>();
        if (lBlueprintAnimParent != null)
        {
            lBlueprintAnimParent.OnBlueprintClosedAnimEvent();
        }
    }
}
