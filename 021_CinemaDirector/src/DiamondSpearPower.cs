/*
 * Summons a spear that keeps swinging at the enemy closest to the caster. Each touch damages the
 * enemy and sends a healing particle back to the caster. Cast passes UnleashPower to the caster as
 * the unleash callback. UnleashPower builds the shared hit and heal data, spawns the spear with
 * collision switched off, subscribes to its collision event and starts the attack loop. Each
 * attack chains three coroutines: RotateSpearToLie tilts the spear and pulls it back, SpearMoveTo
 * thrusts it with collision on, and RotateSpearToStand brings it upright again. ManagePowerDone
 * stops every coroutine and unsubscribes from the collision event.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;

public class DiamondSpearData : PowerData
{
    public RData m_AuraFX;
    public RData m_SpearFX;
    public RData m_CircuitFX;
    public RData m_BurstFX;
    public RData m_KnightImpactFX;

    /// <summary>
    /// Seconds between target searches in AttackEnemies, counted after the intro wait.
    /// </summary>
    public float m_AttackFrequence;
    public int m_FlatBaseDamage;
    public float m_AP;
    /// <summary>
    /// Multiplier applied to the computed damage to get the heal amount; see UnleashPower.
    /// </summary>
    public float m_Heal;
    public float m_SwingDistance;
    /// <summary>
    /// Distance the spear moves per frame during the thrust, not per second, so travel speed
    /// follows frame rate. It must be above zero or SpearMoveTo never reaches its target.
    /// </summary>
    public float m_SpearSpeed;
    public float m_RotateDuration;
    public string m_AppearSFX;
    public string m_ActivateSFX;
    public string m_FireSFX;
    public string m_HealSFX;     
    public string m_LandSFX;
    public AnimationCurve m_AngleAnimation;
    public AnimationCurve m_PositionAnimation;

    /// <summary>
    /// Added to the spear's angles when it lies down to aim and subtracted when it stands back up,
    /// so the two rotations cancel. The default tips it 90 degrees about x.
    /// </summary>
    public Vector3 m_AimingRotation = new Vector3(90.0f, 0, 0);
    /// <summary>
    /// Height gained while aiming and lost again when standing, paired the same way as
    /// m_AimingRotation.
    /// </summary>
    public float m_AimingY = 1.33f;
}

public class DiamondSpearPower : Power 
{
    private DiamondSpearData m_TypedPowerData;

    private PlayingFX m_Spear;
    private CollisionSampler m_CollisionSampler;
    private BoxCollider m_SpearCollider;
	private HitData m_HitData;
	private HealEffectData m_HealData;
    
    private const float ROTATION_DURATION = 1.0f;
    private const float INTRO_DURATION = 2.0f;
    private const float CIRCUIT_DURATION = 3.0f;
    private const float IMPACT_DURATION = 0.8f;
    
    public override void Cast()
    {
        // Set here and read by every later step, so Cast must run before UnleashPower or any
        // coroutine.
        m_TypedPowerData = mPowerData.SpecificData as DiamondSpearData;
        mCaster.CastPower(m_TypedPowerData.GenericData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // Built once and reused for every spear contact, so all hits of one cast share the same
        // damage settings.
        m_HitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement);
        m_HitData.AttackPowerPercent = m_TypedPowerData.m_AP;
        m_HitData.PowerColor = mPowerData.PowerColor;

        // The heal is a fraction of the power's damage, truncated to an int: with m_Heal 0.5 and a
        // computed damage of 201, the heal is (int)100.5 = 100.
        m_HealData = new HealEffectData((int)(m_TypedPowerData.m_Heal * PowerUtil.GetDamage(m_TypedPowerData.m_FlatBaseDamage, m_TypedPowerData.m_AP, mPowerData.PowerColor)));
        m_HealData.m_Caster = mCaster;
        m_HealData.m_StatusClass = typeof (HealEffect);
        m_HealData.m_PowerColor = mPowerData.PowerColor;
		m_HealData.m_PowerElement = mPowerData.m_PowerElement;

		PlayingFX aCircuit = PlayPowerFX(m_TypedPowerData.m_CircuitFX, mCaster.Position, Vector3.zero, CIRCUIT_DURATION, -1.0f, false);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_ActivateSFX, aCircuit.transform.position);
      	// The spear lives for the power's duration plus the fade wait, so its particles can finish
      	// after the power ends.
      	m_Spear = PlayPowerFX(m_TypedPowerData.m_SpearFX, mCaster.Position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), true);
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_AppearSFX, m_Spear.transform.position);
      	m_CollisionSampler = m_Spear.GetComponent<CollisionSampler>();
      	m_SpearCollider = m_Spear.GetComponent<BoxCollider>();
     	// Collision stays off until a thrust starts, so standing next to the idle spear does no
     	// damage.
     	EnableSpearCollision(false);
      	// The handler deals the hit and triggers the heal; it is unsubscribed in ManagePowerDone.
      	m_CollisionSampler.OnCollisionStart += OnCollisionStart;


      	StartCoroutine(AttackEnemies());
    }

  
    private void EnableSpearCollision(bool a_IsEnabled)
   	{
      	m_SpearCollider.enabled = a_IsEnabled;
      	m_CollisionSampler.enabled = a_IsEnabled;
   	}

	/// <summary>
	/// Runs until StopAllCoroutines in ManagePowerDone. Each tick starts a new swing without
	/// waiting for the previous one, so whether swings overlap depends on m_AttackFrequence against
	/// the rotate and move times.
	/// </summary>
	private IEnumerator AttackEnemies() 
   	{
      	yield return new WaitForSeconds(INTRO_DURATION);

      	while (true) 
      	{
         	CharacterController enemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position);
         	if (enemy != null) 
         	{
            	// Using the enemy's x and z with the spear's own y keeps the aim horizontal, so
            	// any tilt comes only from m_AimingRotation.
            	Vector3 dir = new Vector3(enemy.Position.x, m_Spear.transform.position.y, enemy.Position.z) - m_Spear.transform.position;
            	StartCoroutine(RotateSpearToLie(enemy.transform, dir));
         	}
         	yield return new WaitForSeconds(m_TypedPowerData.m_AttackFrequence);
      	}
   	}

	/// <summary>
	/// Called by the CollisionSampler for each contact while collision is enabled. Objects without
	/// a CharacterController, or that are not targetable, are ignored.
	/// </summary>
	private void OnCollisionStart(GameObject aEnemy)
   	{
      	CharacterController character = aEnemy.GetComponent<CharacterController>();
      	if (character != null && character.IsTargetable()) 
      	{
         	PlayPowerFX(m_TypedPowerData.m_KnightImpactFX, character.Position, Vector3.zero, IMPACT_DURATION);
         	character.ReceiveHit(m_HitData);
         	// Each accepted contact sends one heal particle toward the caster, so striking three
         	// enemies in one thrust heals three times.
         	AddHealEffect(mCaster);
      	}
   	}

	private IEnumerator SpearMoveTo(Vector3 aToPos)
   	{
    	EnableSpearCollision(true);
      	// Stops once within one step of the target: with a step of 0.5 and 3 units to go, it takes
      	// five steps and ends 0.5 short.
      	while (Vector3.Distance(m_Spear.transform.position, aToPos) > m_TypedPowerData.m_SpearSpeed) 
      	{
         	// Translate defaults to local space, so this moves along the spear's own up axis, the
         	// same axis used to compute the target in RotateSpearToLie.
         	m_Spear.transform.Translate(0.0f, m_TypedPowerData.m_SpearSpeed, 0.0f);
         	yield return null;
      	}
      	MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_LandSFX, m_Spear.transform.position);

        // The standing coroutine runs its first frame before collision is switched off on the next
        // line.
        StartCoroutine(RotateSpearToStand());
      	EnableSpearCollision(false);
      
   	}

   	private IEnumerator RotateSpearToLie(Transform aTransform, Vector3 aDir)
   	{
     	// Normalized so the backward offset below equals exactly the collider's y size.
     	aDir.Normalize();

     	m_Spear.transform.forward = aDir;
      	Vector3 initialEulerAngle = m_Spear.transform.localEulerAngles;
      	Vector3 closingEulerAngle = m_Spear.transform.localEulerAngles;
      	closingEulerAngle += m_TypedPowerData.m_AimingRotation;



      	Vector3 initialPos = m_Spear.transform.position;
      	// Pulls the spear back along the aim direction by its collider length, then lifts it by
      	// m_AimingY, as a wind-up before the thrust.
      	Vector3 closingPos = m_Spear.transform.position + aDir * -1.0f * m_SpearCollider.size.y;
      	closingPos.y += m_TypedPowerData.m_AimingY;

      	float  ratio = 0.0f;
      	float  time = 0.0f;
      	float  neededTime = m_TypedPowerData.m_RotateDuration;
      	while (time < neededTime)
      	{
        	time += Time.deltaTime;
         	ratio = time / neededTime;
         	// Clamped so the last frame, whose time may pass the duration, still evaluates the
         	// curves at 1.
         	ratio = ratio <= 1.0f ? ratio : 1.0f;

         	m_Spear.transform.eulerAngles = Vector3.Lerp(initialEulerAngle, closingEulerAngle, m_TypedPowerData.m_AngleAnimation.Evaluate(ratio));
         	m_Spear.transform.position = Vector3.Lerp(initialPos, closingPos, m_TypedPowerData.m_PositionAnimation.Evaluate(ratio));
         	yield return null;
      	}

        // Snaps to the exact end pose in case the curves do not end at 1, so RotateSpearToStand
        // can reverse it by subtraction.
        m_Spear.transform.localEulerAngles = closingEulerAngle;
      	m_Spear.transform.position = closingPos;

		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_FireSFX, m_Spear.transform.position);
      	// The thrust target lies m_SwingDistance along the spear's up axis after the tilt,
      	// matching the local-space Translate in SpearMoveTo.
      	StartCoroutine(SpearMoveTo(m_Spear.transform.position + m_Spear.transform.up * m_TypedPowerData.m_SwingDistance));      

   	}

   	private IEnumerator RotateSpearToStand()
   	{
      	// Starts from the current angles and height and removes the aiming offsets, reversing the
      	// lie-down step.
      	Vector3 initialEulerAngle = m_Spear.transform.eulerAngles;
      	Vector3 closingEulerAngle = initialEulerAngle;
      	closingEulerAngle -= m_TypedPowerData.m_AimingRotation;

      	Vector3 initialPos = m_Spear.transform.position;
      	Vector3 closingPos = initialPos;
      	closingPos.y -= m_TypedPowerData.m_AimingY;


      	float  ratio = 0.0f;
      	float  time = 0.0f;
      	float  neededTime = m_TypedPowerData.m_RotateDuration;
      	while (time < neededTime)
      	{
        	time += Time.deltaTime;
         	ratio = time / neededTime;
         	ratio = ratio <= 1.0f ? ratio : 1.0f;

         	m_Spear.transform.eulerAngles = Vector3.Lerp(initialEulerAngle, closingEulerAngle, m_TypedPowerData.m_AngleAnimation.Evaluate(ratio));
         	m_Spear.transform.position = Vector3.Lerp(initialPos, closingPos, m_TypedPowerData.m_PositionAnimation.Evaluate(ratio));
         	yield return null;
      	}
         
      	// A circuit FX marks where the spear settles after each swing.
      	PlayPowerFX(m_TypedPowerData.m_CircuitFX, m_Spear.transform.position, Vector3.zero, CIRCUIT_DURATION, -1.0f, false);
   	}

	private void AddHealEffect(CharacterController aCharacter)
	{
		// Only the argument is checked; the particle always starts at the spear and heals the
		// caster.
		if (aCharacter != null)
		{
	        PlayingFX aFollowParticle = MonoSingleton<FXManager>.Instance.PlayFX(EFX.GOLD_PIXEL, m_Spear.transform.position, Vector3.forward, 0.0f, "Power");

	        FollowParticle.Param aParam = new FollowParticle.Param()
	        {
	            m_StartingPoint = m_Spear.transform.position,
	            m_TargetToHeal = mCaster,
	            m_Target = mCaster.VisualTransform,
	            m_HealData = m_HealData
	        };
	        // The particle is initialised with the shared heal data and with the caster as both
	        // the heal target and the visual target.
	        aFollowParticle.gameObject.GetComponent<FollowParticle>().Init(aParam, aFollowParticle);
		}
   	}

   	protected override void ManagePowerDone(bool a_IsPowerCanceled)
   	{
      	// This also ends the endless AttackEnemies loop and any swing in progress, leaving the
      	// spear where it is.
      	StopAllCoroutines();
		// Null when the power ends before UnleashPower ran.
		if (m_CollisionSampler != null) 
		{
			m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
		}
   	}
}
