using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grows a tree at the battlefield centre that zaps enemies in range every interval and sends a
/// healing leaf from each enemy it hits.
/// </summary>
public class TechTreePower : Power
{
	private const string APP = "TechTreeAppear_SFX";
	private const string LOOP = "TechTreeLoop_SFX";
	private const string SHOCK = "TechTreeElectrocute_SFX";
	private const string TRIGGER_OUT = "to_out";
	private const float LEAF_LIFETIME = 5f;
	private const float ELECT_LIFETIME = 0.5f;
	private const float SHOCK_LIFETIME = 1f;
	private const float Y_OFFSET = 1.2f;

	private TechTreeData m_Data;
	private List<TechTreeHealLeaf> m_LeafList;
	private List<CharacterController> m_CoolingEnemies;
	private HitData m_StrikeData;
	private Animator m_Animator;
	private Transform m_BattlefieldCenter;
	private Transform[] m_ElectricStartArray;
	private WaitForSeconds m_ShockDelay;
	private AudioObject m_LoopSFX;
	private float m_PowerDuration;
	private bool m_WantSecondaryDamage;

	/// <summary>
	/// Cast the power using the caster.
	/// </summary>
	public override void Cast()
	{
		m_Data = mPowerData.SpecificData as TechTreeData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	/// <summary>
	/// Sets data stored in TechTreeData.cs from the inspector.
	/// Sets proper material on the Tech Tree FX.
	/// Spawns Tech Tree FX.
	/// </summary>
	public override void UnleashPower()
	{
		base.UnleashPower();

		m_LeafList = new List<TechTreeHealLeaf>();
		m_PowerDuration = GetDuration();
		m_BattlefieldCenter = GetBattlefieldCenter();
		m_WantSecondaryDamage = m_Data.m_DoSecondaryBoltsHurt;
		m_ShockDelay = new WaitForSeconds(m_Data.m_LightingStrikeInterval);
		// Three bolt start points, filled from tree children 0 to 2 once the tree FX spawns.
		m_ElectricStartArray = new Transform[3];

		m_StrikeData = new HitData(m_Data.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
						{
							AttackPowerPercent = m_Data.m_APPercent,
							PowerColor = mPowerData.PowerColor,
							HitFX = m_Data.m_ShockFX,
							FxPoolName = "Power",
						};
		StartCoroutine("GrowTechTree");
	}

    /// <summary>
    /// Gets the center data stored in the level manager. Backup to Knight on Fail.
    /// </summary>
    /// <returns>An empty game object at the center of the Battle Field.</returns>
    private Transform GetBattlefieldCenter()
	{
		CombatZone combatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
		// Falls back to the caster when there is no current combat zone.
		return (combatZone) ? combatZone.m_Center : mCaster.transform;
	}

    /// <summary>
    /// Grows the tech tree more steps before the cast has completed.
    /// </summary>
    private IEnumerator GrowTechTree()
	{
		PlayPowerFX(m_Data.m_CastFX,
			m_BattlefieldCenter.position,
			Vector3.zero,
			m_PowerDuration + m_Data.m_WaitingTimeFadeParticules,
			m_PowerDuration);

		// our main fx holds all references like lightnings
		PlayingFX treeFX = PlayPowerFX(m_Data.m_TreeFX,
			m_BattlefieldCenter.position,
			Vector3.zero,
			m_PowerDuration + m_Data.m_WaitingTimeFadeParticules,
			m_PowerDuration);

		FXReference treeRef = treeFX.GetComponentInChildren<FXReference>();
		// The tree prefab must expose children 0 to 2 as bolt origins and child 3 with an
		// Animator.
		m_ElectricStartArray[0] = treeRef.GetSpecificChild(0).transform;
		m_ElectricStartArray[1] = treeRef.GetSpecificChild(1).transform;
		m_ElectricStartArray[2] = treeRef.GetSpecificChild(2).transform;
		m_Animator = treeRef.GetSpecificChild(3).GetComponent<Animator>();

		float groundScale = m_Data.m_GroundZoneScale;
		
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(APP, m_BattlefieldCenter.position);

		yield return new WaitForSeconds(m_Data.m_TreeGrowDelay);

		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(LOOP, m_BattlefieldCenter.position);
		if (m_LoopSFX)
		{
			m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) =>
			{
				m_LoopSFX = null;
			});
		}

		// Spawn Ground dude up
		PlayingFX groundZone = PlayPowerFX(m_Data.m_GroundFX,
			m_BattlefieldCenter.position,
			Vector3.zero,
			m_PowerDuration);

		groundZone.transform.localScale = Vector3.one * groundScale;

		// WORK WITH WHAT'S LEFT REALLY
		float remainingTime = m_PowerDuration - (m_Data.m_TreeGrowDelay + m_Data.m_LightingStrikeInterval + m_Data.m_WaitingTimeFadeParticules);

		while (remainingTime >= 0)
		{
			DoElectricDischarge();
			yield return m_ShockDelay;
			remainingTime -= m_Data.m_LightingStrikeInterval;
		}

		// Do final blast

		PlayPowerFX(m_Data.m_CastFX,
			m_BattlefieldCenter.position,
			Vector3.zero,
			m_PowerDuration);

		m_Animator.SetTrigger(TRIGGER_OUT);
		
		var groundSize = 1.0f;
		// The ground zone shrinks from full size to zero over half a second before it is pooled.
		while (groundSize > 0)
		{
			groundSize -= 2f * Time.deltaTime;
			groundZone.transform.localScale = Vector3.one * groundScale * groundSize;

			yield return null;
		}
		groundZone.AddToPool();
	}

    /// <summary>
    /// Runs a primary hit lightning bolt on targets close to the battle field.
    /// Runs a few secondary bolts if no targets are present in the radius center.
    /// </summary>
    private void DoElectricDischarge()
	{
        // Enemies hit in the previous discharge are passed as exclusions, so the same enemy is
        // never struck twice in a row.
        var enemiesToShock = CombatEnemyUtil.GetEnemiesInRange(m_BattlefieldCenter.position, m_Data.m_AOERange, m_CoolingEnemies );
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(SHOCK);

		if (enemiesToShock.Count > 0)
		{
			for (int i = 0; i < enemiesToShock.Count; i++)
			{
				ProduceLightiningOnTarget(enemiesToShock[i].Position);
			    HitEnemy(enemiesToShock[i]);
			}
		}
		else
		{
		    // With nobody in range, bolts land at random spots near the centre for visual effect.
		    DoRandomShocks();
		}

	    if (m_CoolingEnemies != null)
	    {
		    m_CoolingEnemies.Clear();
		    m_CoolingEnemies = null;
	    }

		// This discharge's targets become the exclusion list for the next one.
		m_CoolingEnemies = enemiesToShock;
	}

    /// <summary>
    /// Deals damage to the input enemy and spawns the return leaf.
    /// </summary>
    /// <param name="aEnemy">The targeted enemy object.</param>
    private void HitEnemy(CharacterController aEnemy)
    {
        aEnemy.ReceiveHit(m_StrikeData);

        var fx = PlayPowerFX(m_Data.m_ShockFX, 
            aEnemy.Position, 
            Vector3.zero, 
            SHOCK_LIFETIME, 
            -1f);

        fx.SetFxColor(m_Data.m_ShockColours);
        fx.SetParent(aEnemy.transform);

        // The leaf spawns at a fixed height above the enemy.
        SpawnReturnLeaf(aEnemy.Position.uSetY(Y_OFFSET));
    }

    /// <summary>
    /// Spawns the return leaf after a success shot on an enemy.
    /// </summary>
    /// <param name="aSpawnPos">The spawned position of the glyph.</param>
    private void SpawnReturnLeaf(Vector3 aSpawnPos)
	{
		PlayingFX leaf = PlayPowerFX(m_Data.m_LeavesFX, aSpawnPos, Vector3.zero, LEAF_LIFETIME);
		TechTreeHealLeaf leafCmp = leaf.GetComponent<TechTreeHealLeaf>();
		leafCmp.Init(mCaster, m_Data.m_LeafMoveSpeed);
		m_LeafList.Add(leafCmp);

		// A leaf pooled at the end of its lifetime still holds this handler when it is reused.
		leafCmp.OnKnightReached -= OnKnightReached;
		leafCmp.OnKnightReached += OnKnightReached;
	}

    /// <summary>
    /// Heals the knight by the data amount.
    /// </summary>
    /// <param name="aConsumedLeaf">The leaf used to heal the knight.</param>
    private void OnKnightReached(TechTreeHealLeaf aConsumedLeaf)
	{
		// Unsubscribes so a pooled and reused leaf does not heal through this power again.
		aConsumedLeaf.OnKnightReached -= OnKnightReached;
		mCaster.DirectHeal(m_Data.m_HealAmount);

		if (m_LeafList != null)
		{
			m_LeafList.Remove(aConsumedLeaf);
		}
	}

    /// <summary>
    /// The creating of the lightning bolt on the targeted enemy.
    /// </summary>
    /// <param name="aPos">The enemy to be targeted.</param>
    private void ProduceLightiningOnTarget(Vector3 aPos)
	{
	    // The integer overload excludes the upper bound, giving indexes 0 to 2.
	    var random = Random.Range(0, 3);
        
		Vector3 startPoint = m_ElectricStartArray[random].position;
		PlayingFX lightning = PlayPowerFX(m_Data.m_LightningFX, startPoint, Vector3.zero, ELECT_LIFETIME);
		TechTreeLightning techTreeLightning = lightning.GetComponentInChildren<TechTreeLightning>();
		techTreeLightning.m_Start.position = startPoint;
		techTreeLightning.m_End.position = aPos;
		techTreeLightning.Activate();
	}

    /// <summary>
    /// The spawning of the lightning bolts around the target enemies.
    /// </summary>
    private void DoRandomShocks()
	{
		for (int i = 0; i < m_Data.m_MaxRandomHits; i++)
		{
			Vector3 randomLocation = CombatEnemyUtil.GetRandomPositionAround(m_BattlefieldCenter, m_Data.m_AOERange);
			if (m_WantSecondaryDamage)
			{
				// Secondary bolts hit anything within 2 units when the data enables it, ignoring
				// the exclusion list.
				List<CharacterController> enemiesNearBolt = CombatEnemyUtil.GetEnemiesInRange(randomLocation, 2f);
				for (int j = 0; j < enemiesNearBolt.Count; j++)
				{
				    HitEnemy(enemiesNearBolt[j]);
				}
				enemiesNearBolt.Clear();
				enemiesNearBolt = null;
			}
			ProduceLightiningOnTarget(randomLocation);
		}
	}

    /// <summary>
    /// Stops all routines in the power on release and ends the TechTree.
    /// </summary>
    /// <param name="a_IsPowerCanceled">Ported BelmeZa boolean for Power Canceling.</param>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		StopCoroutine("GrowTechTree");
		
		if (m_LoopSFX)
			m_LoopSFX.Stop(a_IsPowerCanceled ? 0 : 1f);

		if (m_ElectricStartArray != null)
		{
			m_ElectricStartArray = null;
		}

		if (m_LeafList != null)
		{
			for (int i = 0; i < m_LeafList.Count; i++)
			{
				// Leaves still flying at the end are pooled without healing.
				m_LeafList[i].OnKnightReached -= OnKnightReached;
				m_LeafList[i].Kill();
			}

			m_LeafList.Clear();
			m_LeafList = null;
		}

		if (m_CoolingEnemies != null)
		{
			m_CoolingEnemies.Clear();
			m_CoolingEnemies = null;
		}
	}
}
