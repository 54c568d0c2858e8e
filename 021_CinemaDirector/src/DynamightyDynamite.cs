/*
 * A pooled dynamite projectile that explodes when it touches a ground or enemy layer and damages
 * enemy-layer colliders within m_HitZoneRadius. Awake caches the Dynamighty power data, and Init
 * must be called after spawning to set the caster carried by each hit. The pool hooks reset its
 * motion and turn its collider off while pooled and back on with a fuse sound when reused. The
 * small variant explodes from OnTriggerEnter and returns to the pool there. The big variant
 * explodes from OnCollisionEnter, throws m_SubDynamiteNb small dynamites through FXManager, and
 * then returns itself to the pool.
 */
using UnityEngine;
using BelmeZa;

public class DynamightyDynamite : MonoBehaviour, IPoolableObject
{
	#region members
	/// <summary>
	/// Chooses the path: true scatters small dynamites on a solid collision, and false makes
	/// trigger contact explode and pool the object.
	/// </summary>
	public bool m_IsBigDynamite = false;
	/// <summary>
	/// How many small dynamites a big one throws; zero or less throws none.
	/// </summary>
	public int m_SubDynamiteNb = 5;
	public float m_HitZoneRadius = 2.0f;
	public int m_FlatBaseDamage = 10;
	public float m_AttackPowerPercent = 1.0f;

	/// <summary>
	/// Looked up once in Awake and shared by both explosion paths for effect assets and scatter
	/// ranges.
	/// </summary>
	private DynamightyData m_PowerData;
	/// <summary>
	/// Stays unset until Init runs and becomes the hitter in every HitData built by Explode.
	/// </summary>
	private CharacterController m_Caster;
	#endregion


	#region initialization
	void Awake()
	{
		m_PowerData = PowerUtil.GetPowerData(EPower.DYNAMIGHTY).SpecificData as DynamightyData;
		
	}

	public void Init(CharacterController aCaster)
	{
		m_Caster    = aCaster;
	}
    #endregion

	
	#region variable initialization on pool enter/exit
	/// <summary>
	/// Clears velocity and rotation so a reused instance does not keep the last throw's motion, and
	/// disables the collider so a pooled object cannot explode.
	/// </summary>
	public virtual void OnEnterPool()
	{
        transform.rotation = Quaternion.identity;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        GetComponent<Collider>().enabled = false;
	}
		
	public virtual void OnExitPool()
	{
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(
            "Dynamighty_Fuse",
            transform
        );
        GetComponent<Collider>().enabled = true;

	}
	#endregion


	#region collision
    void OnTriggerEnter(Collider aCol)
    {
        // Layer mask test: only objects on the terrain or enemy layers set it off.
        if (((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.GROUND) != 0 ||
            ((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.ENEMY) != 0)
        {
            // Only the small variant reacts to triggers; the big one waits for a physical
            // collision.
            if (m_IsBigDynamite == false)
            {
                Explode();
                MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_SmallExplosion, transform.position, Vector3.zero, 1.5f);
                PlayingFX _playingfx = GetComponent<PlayingFX>();
                if (_playingfx != null)
                {
                    _playingfx.AddToPool();
                }
            }
        }
    }
	
	/// <summary>
	/// Calls Explode for either variant, but only the big one spawns children and returns itself to
	/// the pool here.
	/// </summary>
	void OnCollisionEnter(Collision aCol)
    {
        if (((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.GROUND) != 0 ||
            ((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.ENEMY) != 0)
        {
			Explode ();

			if (m_IsBigDynamite)
			{
				// Candidate x velocities widened by m_SmallDynamiteDistanceX; with a distance of 1
				// they are -3, 3, -4, 2, 5 and -5.
				float[] subDynDirections =
				{
					-2f  -m_PowerData.m_SmallDynamiteDistanceX, 
					2f   +m_PowerData.m_SmallDynamiteDistanceX,
					-3f  -m_PowerData.m_SmallDynamiteDistanceX,
					3f   -m_PowerData.m_SmallDynamiteDistanceX, 							
					4f   +m_PowerData.m_SmallDynamiteDistanceX,
					-4f  -m_PowerData.m_SmallDynamiteDistanceX
				};
				
				int subdynIndex = 0;
				for (int i = 0; i < m_SubDynamiteNb; i++)
				{
					// Each child draws its own index, so several can share a direction.
					subdynIndex = UnityEngine.Random.Range(0, subDynDirections.Length);
					GameObject dyna = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_SmallDynamite, transform.position, Vector3.zero).gameObject;
					// X comes from the table, while height and depth are drawn from the power
					// data's min and max ranges.
					dyna.GetComponent<Rigidbody>().velocity = 
                        new Vector3(subDynDirections[subdynIndex], UnityEngine.Random.Range(m_PowerData.m_MinSmallDynamiteHeight, m_PowerData.m_MaxSmallDynamiteHeight), UnityEngine.Random.Range(m_PowerData.m_MinSmallDynamiteDepth, m_PowerData.m_MaxSmallDynamiteDepth));
				}
				MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_BigExplosion, transform.position, Vector3.zero, 1.5f);
				PlayingFX _playingfx = GetComponent<PlayingFX>();
				if (_playingfx != null)
				{
					_playingfx.AddToPool();
				}
			}

        }
    }
	
	/// <summary>
	/// Stops the fuse loop, then hits every HitableObject in the sphere with one shared HitData.
	/// </summary>
	void Explode ()
	{
		MonoSingleton<AudioManager>.Instance.StopSound("Dynamighty_Fuse");
		MonoSingleton<AudioManager>.Instance.PlaySound("Power_Dynamighty");
		
		// Only colliders on the enemy layer take damage, even though terrain also triggers
		// the blast.
		Collider[] _hitEnemies = Physics.OverlapSphere(transform.position ,m_HitZoneRadius, (int)LayerMaskConstants.ENEMY);

		HitData _hitData           = new HitData(m_FlatBaseDamage, m_Caster, m_PowerData.GenericData.m_PowerElement);
		_hitData.AttackPowerPercent= m_AttackPowerPercent;
		_hitData.PowerColor        = m_PowerData.GenericData.PowerColor;

		for(int i = 0; i < _hitEnemies.Length; i++)
		{
			HitableObject _enemy = _hitEnemies[i].GetComponent<HitableObject>();
			if(_enemy != null)
			{
				_enemy.ReceiveHit(_hitData);
			}
		}

    }
    #endregion
}
