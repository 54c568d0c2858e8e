/*
 * Registers itself with the zone map manager on Start and unregisters on destruction, skipping
 * both when that manager does not exist.
 */
using UnityEngine;
using BelmeZa;

public class StreamingZone : MonoBehaviour
{
	public EZone m_Zone;

	private void Start()
	{
		if(MonoSingleton<ZoneMapManager>.IsInstantiated)
        {
            MonoSingleton<ZoneMapManager>.Instance.RegisterZone(this);
        }
	}

    private void OnDestroy()
    {
        if(MonoSingleton<ZoneMapManager>.IsInstantiated)
        {
            MonoSingleton<ZoneMapManager>.Instance.UnregisterZone(this);
        }
    }
}
