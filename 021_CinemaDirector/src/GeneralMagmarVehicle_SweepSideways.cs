/*
 * Arms the spiked wheels on one side of a vehicle for a sideways sweep. Init puts a cap effect on
 * each wheel and enables its collision sampler so that targetable knights it touches are damaged,
 * while a looping sound plays on this transform. StopAll reverses this for each wheel and stops
 * the sound.
 */
using UnityEngine;
using BelmeZa;

public class GeneralMagmarVehicle_SweepSideways : MonoBehaviour
{
	#region Private var
	private Transform[] m_Wheels;
	
	private GeneralMagmarVehicleData m_Data;
	private GeneralMagmarVehicleVisualReference mVisualRef;
	
	private CharacterController m_Caster;

	private float m_Dir;
    private PlayingFX[] m_WarmWheelFx;
    private AudioObject m_Sfx;
	#endregion
	
    private const int MAX_ATTACK = 3;
    private const int MAX_ATTACK_DRAGON = 2;

	public void Init(HitData aHit, CharacterController aCaster, GeneralMagmarVehicleData aData, float aDir, GeneralMagmarVehicleVisualReference aVisualRef, bool isDragonMode)
	{
        int max = isDragonMode ? MAX_ATTACK_DRAGON : MAX_ATTACK;

        m_Data = aData;
		m_Dir = aDir;
		mVisualRef = aVisualRef;

        m_WarmWheelFx = new PlayingFX[max];

		m_Caster = aCaster;

        // Exactly -1 picks the left wheels and any other value picks the right ones. The chosen
        // array needs at least max entries: 2 in dragon mode, otherwise 3.
        m_Wheels = m_Dir == -1f ? mVisualRef.m_WheelSpikeLeft : mVisualRef.m_WheelSpikeRight;

        m_Sfx = MonoSingleton<AudioManager>.Instance.PlaySound("GeneralMagmarVehicle_SweepSidewaysWarmWheels_SFX", transform, 1f, 0f, 0f) as AudioObject;

        //spawn wheelspike caps
        for (int i = 0; i < max; ++i)
		{
			m_WarmWheelFx[i] = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_SweepSidewaysData.m_WheelCap_Fx, m_Wheels[i].position);
			// Parented to the wheel so the cap moves with it.
			m_WarmWheelFx[i].transform.SetParent(m_Wheels[i]);

            CollisionSampler sampler = m_Wheels[i].GetComponent<CollisionSampler>();
			sampler.enabled = true;
            sampler.OnCollisionStart += OnHit;
        }
    }

    private void OnHit(GameObject aOther)
    {
        if (aOther != null && aOther.layer == LayerConstants.KNIGHT)
        {
            KnightController knight = aOther.GetComponent<KnightController>();
            if(knight != null)
            {
                if (knight.IsTargetable())
                {
                    HitData data = new HitData(m_Data.m_DragonBreathData.m_Damage, m_Caster);
                    knight.ReceiveHit(data);
                }
            }
        }
    }

	public void StopAll()
	{
		StopAllCoroutines();

		if(m_WarmWheelFx != null)
		{
			for(int i = 0; i < m_WarmWheelFx.Length; ++i)
			{
				if(m_WarmWheelFx[i] != null)
				{
					// Each wheel is found by the same index as its cap, so m_Wheels must still be
					// the array that Init chose. Nulled entries make a repeated StopAll skip that
					// wheel.
					CollisionSampler sampler = m_Wheels[i].GetComponent<CollisionSampler>();
					sampler.enabled = false;
                    sampler.OnCollisionStart -= OnHit;

                    m_WarmWheelFx[i].AddToPool();
					m_WarmWheelFx[i] = null;
				}
			}

			if(m_Sfx != null)
			{
				m_Sfx.Stop();
				m_Sfx = null;
			}
		}
	}

	public void AddedToPool(PlayingFX aFx)
	{
	}
}
