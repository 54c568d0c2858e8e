/*
 * Drops an egg two units in front of the caster that hatches into an invincible chicken decoy.
 * While the chicken taunts, Update pulls nearby enemies onto it each frame and marks them with a
 * red aggro effect. The explosion countdown starts either from a timer tied to the power duration
 * or when a hit with a hitter lands on the chicken, and a flag lets it run once. When the
 * countdown ends, the chicken is pooled and enemies within m_ExplosionRadius take a medium hit.
 * ManagePowerDone stops the sounds and coroutines and detaches the hit listener.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BelmeZa;

public class EggOfDoomPower : Power
{
    EggOfDoomData m_TypedPowerData;
    Vector3 m_SpawningPosition;
    Chicken m_Chicken;
    private KnightClone m_ChickenCloneComponent;
    private List<CharacterController> m_EnnemiesInRange;
    private List<PlayingFX> m_AggroRed;
    private bool m_ChickenTaunt;
    private bool m_CountdownActivated;
    private const float TIME_EXPLOSION_FX = 2.0f;
    AudioObject m_LoopSFX;
    AudioObject m_ChickenSFX;

	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as EggOfDoomData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

    void Update()
    {
        // The flag is set only after ChickenCreation has created m_Chicken, so AddNewEnnemies
        // never runs before the chicken exists.
        if (m_ChickenTaunt)
        {
            AddNewEnnemies();
        }
    }

	public override void UnleashPower()
	{
        base.UnleashPower();
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound("Power_EggOfDoom");
        m_SpawningPosition = PlayPowerFX(
            m_TypedPowerData.m_FX_Activate,
            mCaster.transform.position + mCaster.transform.forward * 2,
            Vector3.zero,
            m_TypedPowerData.m_EggFXWaitingTime).gameObject.transform.position;
        // Flattened to ground height, so the chicken and the explosion both use y 0.
        m_SpawningPosition.y = 0;
        m_EnnemiesInRange = new List<CharacterController>();
        m_AggroRed = new List<PlayingFX>();
        StartCoroutine(ChickenCreation());
        StartCoroutine(WaitCountdown());
    }

    private IEnumerator WaitCountdown()
    {
        // For a 25 second duration with a 5 second countdown, it waits 25 - 5 - 2 = 18 seconds,
        // and the 2 second explosion effect then ends as the power does.
        yield return new WaitForSeconds(GetDuration() - m_TypedPowerData.m_CountDownExplosion - TIME_EXPLOSION_FX);
        ActivateCountDown();
    }

    private IEnumerator ChickenCreation()
    {
        // Hatches one second before the egg effect expires, which is after 2 seconds with the
        // default value.
        yield return new WaitForSeconds(m_TypedPowerData.m_EggFXWaitingTime - 1.0f);
        m_Chicken = PlayPowerFX(m_TypedPowerData.m_FX_Chicken,
            m_SpawningPosition,
            Vector3.zero,
            0).gameObject.GetComponent<Chicken>();
        m_ChickenCloneComponent = m_Chicken.gameObject.GetComponent<KnightClone>();
        m_ChickenCloneComponent.enabled = true;
        m_ChickenCloneComponent.OnReceiveHit += OnReceiveHit;
        m_ChickenCloneComponent.m_IsInvicible = true;
        m_Chicken.m_Chicken.SetActive(true);
        MonoSingleton<AudioManager>.Instance.PlaySound("EggOfDoom_EggBreak", m_SpawningPosition);
        m_ChickenSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound("Chicken_Taunts");
        m_Chicken.m_Aggro_Yellow.SetActive(true);
        m_ChickenTaunt = true;
    }

    private void AddNewEnnemies()
    {
        // Skips enemies already taunted, so each one gets a single red marker.
        List<CharacterController> _ennemies = CombatEnemyUtil.GetEnemiesInRangeExcept(m_Chicken.transform.position, m_TypedPowerData.m_TauntRadius, m_EnnemiesInRange);
        for(int i = 0; i < _ennemies.Count; i++)
        {
            EnemyController _enemy = _ennemies[i].GetEnemyController();
            if (_enemy == null || _enemy.IsBoss || _enemy.IsImmuneToColor(mPowerData.PowerColor))
            {
				continue;
            }
			// Enemies further than the taunt radius from the chicken are pointed back at the
			// caster and are not recorded.
			if(Vector3.Distance(m_Chicken.transform.position,_enemy.transform.position) > m_TypedPowerData.m_TauntRadius)
			{
                _enemy.SetTarget(mCaster);
			}
            else
            {
                _enemy.SetTarget(m_ChickenCloneComponent);
                m_EnnemiesInRange.Add(_enemy);
                m_AggroRed.Add(PlayPowerFX(m_TypedPowerData.m_FX_AggroRed, _enemy.VisualReference.HitFXParent.position, Vector3.zero, 0f));
                // Parented to the overhead point so the marker follows the enemy until
                // PoolAggroRedList detaches it.
                m_AggroRed[m_AggroRed.Count - 1].transform.SetParent(_enemy.VisualReference.OverheadTransform.transform);
            }
        }
    }

    private void OnReceiveHit(HitData aHitData)
    {
        // Hits that have no hitter do not start the countdown.
        if (aHitData.Hitter != null)
        {
            ActivateCountDown();
        }
    }

    private void ActivateCountDown()
    {
        // Guards against the timer and a hit both starting the red countdown.
        if (!m_CountdownActivated)
        {
			m_Chicken.m_Aggro_Yellow.SetActive(false);
			StartCoroutine(Aggro_Red());
            m_CountdownActivated = true;
        }
    }

	private IEnumerator Aggro_Red()
	{
		m_Chicken.m_Aggro_Red.SetActive(true);

		yield return new WaitForSeconds(m_TypedPowerData.m_CountDownExplosion);
		m_Chicken.m_Aggro_Red.SetActive(false);

        ExplosionTime();
    }

    private void ExplosionTime()
    {
        // Stops the taunting before the chicken is pooled, so Update stops querying its position.
        m_ChickenTaunt = false;
        m_ChickenCloneComponent.OnReceiveHit -= OnReceiveHit;
        m_ChickenCloneComponent.enabled = false;
        m_ChickenCloneComponent.RemoveClone();
        PlayingFX _chickenFX = m_Chicken.gameObject.GetComponent<PlayingFX>();
        if (_chickenFX != null)
        {
            _chickenFX.AddToPool();
        }
		MonoSingleton<AudioManager>.Instance.StopSound("Chicken_Taunts");
		MonoSingleton<AudioManager>.Instance.PlaySound("Explosion");
		PlayPowerFX(m_TypedPowerData.m_FX_Explosion, m_SpawningPosition, Vector3.zero, TIME_EXPLOSION_FX);
        HitData _hitData            = new HitData(m_TypedPowerData.m_ExplosionFlatBaseDamage, mCaster, mPowerData.m_PowerElement);
        _hitData.PowerColor         = mPowerData.PowerColor;
        _hitData.AttackPowerPercent = m_TypedPowerData.m_ExplosionAttackPowerPercent;
        _hitData.HitStrength        = EHitStrength.MEDIUM;
        // Uses the chicken's last position, read before its pooled object can be reused.
        List<CharacterController> _ennemies = CombatEnemyUtil.GetEnemiesInRange(m_Chicken.transform.position, m_TypedPowerData.m_ExplosionRadius, null, (int)LayerMaskConstants.ENEMY);
        for(int i = 0; i < _ennemies.Count; i++)
        {
            _ennemies[i].ReceiveHit(_hitData);
        }
        PoolAggroRedList();
    }

    private void PoolAggroRedList()
    {
        if(m_AggroRed == null)
        {
            return;
        }
        for(int i = 0; i < m_AggroRed.Count; i++)
        {
            PlayingFX _aggroRed = m_AggroRed[i];
            if (_aggroRed != null)
            {
                _aggroRed.transform.SetParent(null);
                _aggroRed.AddToPool();
            }
        }
        // Set to null after clearing, and the null check above makes a second call do nothing.
        m_AggroRed.Clear();
        m_AggroRed = null;
    }

	protected override void ManagePowerDone( bool a_IsPowerCanceled )
	{
        if(m_LoopSFX != null)
        {
            m_LoopSFX.Stop();
        }
        if (m_ChickenSFX != null)
        {
            m_ChickenSFX.Stop();
        }
        // Also stops a countdown or hatch that has not finished.
        StopAllCoroutines();
        m_ChickenTaunt = false;
        if (m_EnnemiesInRange != null)
        {
            m_EnnemiesInRange.Clear();
            m_EnnemiesInRange = null;
        }
        if (m_ChickenCloneComponent != null)
        {
            m_ChickenCloneComponent.OnReceiveHit -= OnReceiveHit;
        }
	}
}
