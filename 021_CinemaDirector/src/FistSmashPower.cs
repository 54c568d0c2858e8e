/*
 * Drops a series of fists, one every half second, each onto a random enemy or, if there is none,
 * onto a random ground point near the caster. Cast reads the typed data and hands UnleashPower to
 * the caster as the callback. UnleashPower plays the sound and starts the spawning coroutine.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;

/// <summary>
/// FistSmash power
/// 
/// -----How to use-----
/// Add the power to the KnightController PowerList
/// </summary>
public class FistSmashPower : Power
{
    private FistSmashData m_TypedPowerData;

    public FistSmashPower()
    {
    }
    
    public override void Cast()
    {
        // The as-cast yields null if SpecificData is not FistSmashData, and the spawn loop reads
        // FistCount from it.
        m_TypedPowerData = mPowerData.SpecificData as FistSmashData;
        
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }
    
	public override void UnleashPower()
    {
        base.UnleashPower();

		MonoSingleton<AudioManager>.Instance.PlaySound("Power_FistSmash");

        StartCoroutine(SpawnFists());
    }

    /// <summary>
    /// Launch the coroutine which trigger the fists
    /// </summary>
	private IEnumerator SpawnFists()
    {
		for (int i = 0; i < m_TypedPowerData.FistCount; i++)
		{
            PlayingFX fist = PlayPowerFX(EFX.FIST, transform.position, Vector3.forward);
            FistSmashFist fistScript = fist.GetComponent<FistSmashFist>();

            // Fallback spot lies within 10 units of the caster, flattened to height zero.
            Vector3 fistPos = transform.position + Random.insideUnitSphere * 10.0f;
	        fistPos.y = 0.0f;

	        // An enemy, when one exists, replaces the random spot.
	        CharacterController enemy = CombatEnemyUtil.GetRandomEnemy(null);
		    if (enemy != null)
		    {
		        fistPos = enemy.transform.position;
		        fistPos.y = 0.0f;
		    }

	        fistScript.transform.position = fistPos;
            fistScript.Init(m_TypedPowerData, mCaster, mPowerData);
            // With FistCount 3, fists land at 0, 0.5 and 1.0 seconds.
            yield return new WaitForSeconds(0.5f);
		}
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled) {}
}
