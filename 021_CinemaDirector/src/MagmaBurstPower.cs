using UnityEngine;
using System.Collections;
using BelmeZa;

/// <summary>
/// Spawns m_NbOfPulses explosions evenly on a circle around the caster. After m_ExplosionCooldown
/// they damage and burn enemies.
/// </summary>
public class MagmaBurstPower : Power
{
    // -- Constants
    private const string ACTIVATION_SOUND = "Power_MagmaBurst";
    private const string EXPLOSION_SOUND = "MagmaBurst_Explosion";
    private const int MASK_ENEMY = 1 << 16;
    
    private Vector3 m_NewPulsePosition;
    private Vector3 m_CurrentScale;
    private MagmaBurstData m_TypedPowerData;
	private HitData m_HitData;

    // -- EXPLOSION & PULSE FX TAB
    private PlayingFX[] m_ExplosionsGOArray = new PlayingFX[5];
    
    public override void Cast()
    {
        // retrive the data and store it 
        m_TypedPowerData = mPowerData.SpecificData as MagmaBurstData;
        
        // Tell the character we want to cast the power
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_HitData = new HitData(m_TypedPowerData.m_FlatDamageExplosion , mCaster , mPowerData.m_PowerElement){
            PowerColor = mPowerData.PowerColor ,
            AttackPowerPercent = m_TypedPowerData.m_ExplosionAttackPercent
        };

        // play activation
        GameAudioManager.Instance.Play2DSound(ACTIVATION_SOUND, 1f, 0f);
        PlayPowerFX(m_TypedPowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, 0f, -1f, false);
        SpawnAllBursts();
    }

    private void Update()
    {
        // if the explosion is spawned, and the scale is not full
        float deltaTime = Time.deltaTime;
        if (m_ExplosionsGOArray[0] != null && m_CurrentScale.x < 1f)
        {
            for (int i = 0; i < m_TypedPowerData.m_NbOfPulses; i++)
            {
                m_CurrentScale = m_ExplosionsGOArray[i].transform.localScale;
                m_CurrentScale.x += deltaTime;
                m_CurrentScale.y += deltaTime;
                m_CurrentScale.z += deltaTime;
                m_ExplosionsGOArray[i].transform.localScale = m_CurrentScale;
            }           
        }
    }

    // creates a number of spheres of the same size, in a circle that increases over time
    private void SpawnAllBursts()
    {
        // define the angle of each sphere based on the number of pulses and a random angle
        float fullCircleAngle = 2 * Mathf.PI;
        // With 5 pulses, deltaAngle is 72 degrees; the random offset rotates the whole ring.
        float deltaAngle = fullCircleAngle / m_TypedPowerData.m_NbOfPulses;
        float randomAngle = Random.Range(0f, 2 * Mathf.PI);

        // giving a position to all pulses
        for (int i = 0; i < m_TypedPowerData.m_NbOfPulses; i++)
        {
            m_NewPulsePosition = new Vector3(Mathf.Cos(deltaAngle * i + randomAngle), 0f, Mathf.Sin(deltaAngle * i + randomAngle));
            m_NewPulsePosition *= m_TypedPowerData.m_CircleRadius;
            m_NewPulsePosition += mCaster.transform.position;

            // create FX and set it a few seconds before it dies

            float timeBeforeDestroy = GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules;
            
            // ground pulse FX
            PlayPowerFX(m_TypedPowerData.m_GroundPulseFX, m_NewPulsePosition, Vector3.zero, 3f , -1, false);

            // explosion FX
            m_ExplosionsGOArray[i] = PlayPowerFX(m_TypedPowerData.m_ExplosionFX, m_NewPulsePosition, Vector3.zero, timeBeforeDestroy , -1, false);
            // Starts one Dissolve per pulse, and each stops every emitter, so emitters are stopped
            // several times.
            StartCoroutine(Dissolve());
        }

        StartCoroutine(ApplyDamage());
    }

    private IEnumerator ApplyDamage()
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_ExplosionCooldown);
        GameAudioManager.Instance.Play3DSoundWithParent(EXPLOSION_SOUND, mCaster.transform,1.0f,0.0f);

        // Loops over the spawned pulses only (m_NbOfPulses slots).
        for (int i = 0; i < m_TypedPowerData.m_NbOfPulses; i++)
        {               
			var enemiesToHit = CombatEnemyUtil.GetEnemiesInRange(m_ExplosionsGOArray[i].transform.position, m_TypedPowerData.m_ExplosionDiameter , null , MASK_ENEMY);

            foreach(CharacterController enemy in enemiesToHit)
            {
                enemy.ReceiveHit(m_HitData);
                ApplyBurn(enemy);
            }   
        }
	}

	private IEnumerator Dissolve()
	{
       	yield return new WaitForSeconds(m_TypedPowerData.m_ExplosionCooldown);

        //destroy particules
        for (int i = 0; i < m_TypedPowerData.m_NbOfPulses; i++)
        {
            FXManager.Instance.StopParticleEmitters(m_ExplosionsGOArray[i].gameObject);
        }
	}
	
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
    }

    // -- applying Burn on enemy
    private void ApplyBurn(CharacterController aEnemy)
    {
        // Returns null when the burn cannot be added; then no burn is applied.
        BurnEffect BurnEffect = aEnemy.AddStatusEffect<BurnEffect>(mPowerData.PowerColor);
        if (BurnEffect != null)
        {
            BurnStatusData burnData = new BurnStatusData
            {
                HitFrequency = m_TypedPowerData.m_TickFrequency,
                m_Caster = mCaster,
                m_DamageColor = EPowerColor.RED,
                m_Duration = GetDuration(),
                m_StatusClass = typeof(BurnEffect),
                m_PowerColor = mPowerData.PowerColor,
                m_PowerElement = mPowerData.m_PowerElement,
				m_HitData = new HitData(	m_TypedPowerData.m_FlatDamageBurn ,
                                            mCaster ,
                                            mPowerData.m_PowerElement){AttackPowerPercent = m_TypedPowerData.m_BurnAttackPercent ,
																	   PowerColor = mPowerData.PowerColor}
            };

            BurnEffect.Init(burnData);
        }
    }
}
