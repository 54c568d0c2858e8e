/*
 * Runs the vehicle's drive-by gatling attack. The caller polls Attacking every frame. Once enough
 * time has built up, Attacking marks the attack as running, warms up to two randomly chosen wheels
 * and starts a coroutine that fires spikes from those wheels in volleys. Each spike is tracked in
 * m_Spikes until its FX returns to the pool and AddedToPool drops it. StopAll cancels the volleys,
 * kills live spikes and releases the warm-up FX and sound. Init must run first, because it
 * allocates the arrays and the list.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

[System.Serializable]
public class DriveByData
{
	public int m_Damage;
	public float m_GatlingAnticipation;
	public float m_GatlingDuration;
	public float m_GatlingGap;
	public int m_GatlingCount;
	public float m_SpikeSpeed;

	public RData m_DriveByShot;
	public RData m_DriveBySpike;
	public RData m_DriveByWarmup;
}

public class VehicleSpike
{
	public PlayingFX m_Fx;
	public GeneralMagmarVehicleSpike m_Spike;
}


public class GeneralMagmarVehicle_DriveBy : MonoBehaviour
{
    Transform[] m_Wheels;
	GeneralMagmarVehicleData m_Data;
	/// <summary>
	/// Sets the size of the wheel and warm-up FX arrays, so at most two wheels fire. It is also
	/// passed as the fourth PlayFX argument and the third Shoot argument for each spike.
	/// </summary>
	const int MAX_ATTACK = 2;
	
	GeneralMagmarVehicleVisualReference mVisualRef;
	
	HitData m_HitData;
	
	float m_Time;
	/// <summary>
	/// A value of exactly -1 picks the left wheel spikes; any other value picks the right ones.
	/// </summary>
	float m_Dir;
	bool m_Attacking;
	/// <summary>
	/// Exclusive upper bound for the integer Random.Range, so dragon mode only picks wheel indices
	/// 0 and 1, and normal mode picks 0 to 2.
	/// </summary>
	int m_MaxWheels;

	PlayingFX[] m_WarmWheelFx;
	AudioObject m_WarmingSfx;

	List<VehicleSpike> m_Spikes;
	
	public void Init(HitData aHit, CharacterController aCaster, GeneralMagmarVehicleData aData, float aDir,
		GeneralMagmarVehicleVisualReference aVisualRef, bool aDragonMode)
	{
		
		m_Data = aData;
		m_HitData = aHit;
		m_Dir = aDir;
		mVisualRef = aVisualRef;
		m_Wheels = new Transform[MAX_ATTACK];
		m_WarmWheelFx= new PlayingFX[MAX_ATTACK];
		m_Attacking = false;
		m_Spikes = new List<VehicleSpike>();
		m_MaxWheels = aDragonMode ? 2 : 3;
	}

	public void Attacking()
	{
		// Time only builds up while no attack is running. The first call at or past
		// m_GatlingDuration starts the attack and resets the timer. While m_Attacking is true,
		// neither branch runs until CreateGatling clears it.
		if( m_Time < m_Data.m_DriveByData.m_GatlingDuration && !m_Attacking )
		{
			m_Time += Time.deltaTime;
		}
		else if( !m_Attacking )
		{
			m_Attacking = true;
			CreateWarming();
			StartCoroutine(CreateGatling());
			m_Time = 0.0f;
		}
	}

	public void CreateWarming()
	{
		int lastIndex = -1;

		m_WarmingSfx = MonoSingleton<AudioManager>.Instance.PlaySound("GeneralMagmarVehicle_DriveByWarming_SFX", transform, 1, 0, 0) as AudioObject;
		
		for(int i=0; i<MAX_ATTACK; i++)
		{
			// When the second pick repeats the first, that slot becomes null and the wheel is
			// skipped. For example, picks 1 then 1 give [wheel 1, null], so only one wheel fires.
			int selectedIndex = Random.Range(0, m_MaxWheels);
			if(selectedIndex != lastIndex)
			{
				m_Wheels[i] = m_Dir == -1 ? mVisualRef.m_WheelSpikeLeft[selectedIndex] : mVisualRef.m_WheelSpikeRight[selectedIndex];
				m_WarmWheelFx[i] = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_DriveByData.m_DriveByWarmup, m_Wheels[i].position, Vector3.zero, 0, "CombatSpecific");
				// Parenting keeps the warm-up FX on the wheel while the vehicle moves.
				m_WarmWheelFx[i].transform.SetParent(m_Wheels[i]);
				lastIndex = selectedIndex;
			}
			else
			{
				m_Wheels[i] = null;
			}
			
		}
	}
	
    public IEnumerator CreateGatling()
    {
        yield return new WaitForSeconds(m_Data.m_DriveByData.m_GatlingAnticipation);

        // Each volley fires one spike per non-null wheel and then waits m_GatlingGap, including
        // after the last volley.
        for(int i=0; i < m_Data.m_DriveByData.m_GatlingCount; i++)
        {
	        MonoSingleton<AudioManager>.Instance.PlaySound("GeneralMagmarVehicle_DriveBySpike_SFX", transform, 1, 0, 0);
            for (int j=0;j<m_Wheels.Length; j++)
		    {
		    	if (m_Wheels[j] != null)
		    	{
			    	VehicleSpike vehicleSpike = new VehicleSpike();
					vehicleSpike.m_Fx = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_DriveByData.m_DriveBySpike, m_Wheels[j].position,
						Vector3.left, MAX_ATTACK, "CombatSpecific");
				    vehicleSpike.m_Spike = vehicleSpike.m_Fx.GetComponent<GeneralMagmarVehicleSpike>();
				    vehicleSpike.m_Spike.Init(m_HitData, m_Data);
				    vehicleSpike.m_Spike.Shoot(Vector3.forward,m_Data.m_DriveByData.m_SpikeSpeed,MAX_ATTACK);
				    // Lets the spike remove itself from m_Spikes when its FX is pooled.
				    vehicleSpike.m_Fx.OnAddedToPool += AddedToPool; 
				    m_Spikes.Add(vehicleSpike);
		    	}
		    }
			yield return new WaitForSeconds(m_Data.m_DriveByData.m_GatlingGap);
        }

        // After the last volley, the warm-up FX and sound are released and m_Attacking is cleared,
        // so Attacking can start counting again.
        for (int k = 0; k < MAX_ATTACK; ++k)
        {
	        if(m_WarmWheelFx[k] != null)
	        {
		        m_WarmWheelFx[k].Stop();
		        m_WarmWheelFx[k].AddToPool();
		        m_WarmWheelFx[k] = null;
	        }
        }
        
        if (m_WarmingSfx != null)
        {
	        m_WarmingSfx.Stop();
	        m_WarmingSfx = null;
        }
        
        m_Attacking = false;
    }

    public void StopAll()
    {
	    StopAllCoroutines();
	    if (m_WarmingSfx != null)
	    {
		    m_WarmingSfx.Stop();
		    m_WarmingSfx = null;
	    }
	    
	    if (m_Spikes != null)
	    {
		    // Walking backwards keeps the indices valid if a kill removes its entry through
		    // AddedToPool during the loop.
		    for (int i = m_Spikes.Count - 1; i >= 0; --i)
		    {
			    if (m_Spikes[i].m_Spike != null)
			    {
				    m_Spikes[i].m_Spike.Kill();
			    }
		    }
		    m_Spikes.Clear();
	    }

	    if (m_WarmWheelFx != null)
	    {
		    for (int i = 0; i < m_WarmWheelFx.Length; ++i)
		    {
			    if (m_WarmWheelFx[i] != null)
			    {
				    m_WarmWheelFx[i].AddToPool();
				    m_WarmWheelFx[i] = null;
			    }
		    }
	    }
    }

    /// <summary>
    /// Ignores FX without a spike component and FX not found in m_Spikes. A match is unsubscribed
    /// before removal, so a reused FX from the pool won't call back here.
    /// </summary>
    public void AddedToPool(PlayingFX aFx)
    {
	    GeneralMagmarVehicleSpike theSpike = aFx.GetComponent<GeneralMagmarVehicleSpike>();
	    if (theSpike != null)
	    {
		    VehicleSpike spike = m_Spikes.Find(x => x.m_Fx == aFx);
		    if (spike != null)
		    {
			    spike.m_Fx.OnAddedToPool -= AddedToPool;
			    m_Spikes.Remove(spike);					    
		    }		    
	    }
    }
}
