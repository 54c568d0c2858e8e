/*
 * Drops projectiles around a zone placed at the caster; each landing confuses nearby enemies and
 * damages those closer in. Cast passes UnleashPower to the caster. UnleashPower spawns the zone
 * FX, and SpawnHitZone nudges the zone until its anchors' rays reach the arena limit, then lays
 * out default drop points on a circle. The Appear coroutine waits for the zone to rise before
 * picking targets and dropping. Each DiscoFrenzyProjectile reports back through OnGrounded, which
 * applies confusion and damage. Confused enemies are collected so ManagePowerDone can release the
 * confusion when the power ends.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Sits on the zone FX and supplies the anchors that SpawnHitZone probes. Its visual is hidden on
/// both pool entry and exit, so it shows only after PlayVisual.
/// </summary>
public class DiscoFrenzyDetectionFloor : UnityBehaviour, IPoolableObject
{
    [System.Serializable]
    public class DiscoFrenzyAnchor
    {
        /// <summary>
        /// Ray origin; the ray is cast along m_Direction.
        /// </summary>
        public Transform m_Anchor;
        /// <summary>
        /// Offset added to the zone each time this anchor's ray misses.
        /// </summary>
        public Vector3 m_Reposition;
        public Vector3 m_Direction;
    }

    /// <summary>
    /// Indices into m_AnchorList in the order they are tested; it must have at least one entry.
    /// </summary>
    public int[] m_AnchorOrderList;
    public DiscoFrenzyAnchor[] m_AnchorList;
    public GameObject m_Fx;

    public void PlayVisual()
    {
        m_Fx.SetActive(true);
    }

    public void OnExitPool()
    {
        m_Fx.SetActive(false);
    }

    public void OnEnterPool()
    {
        m_Fx.SetActive(false);
    }

}

public class DiscoFrenzyData : PowerData
{
    public float m_ActivateFxAppearDuration = 1.0f;
    public float m_ImpactFxDuration = 1.0f;
    public float m_ProjectileDroppingTime = 0.5f;
    public float m_ProjectileDestroyDelay = 0.75f;
    public float m_ProjectileDistance = 4.5f;
    /// <summary>
    /// Drop height; every projectile starts here and falls to y = 0.
    /// </summary>
    public float m_ProjectileStartingY = 10.0f;
    /// <summary>
    /// Confusion radius around a landing point. Enemies inside m_ExplosionHitRange are also
    /// damaged, so with the defaults an enemy 2.5 away is confused but not hit.
    /// </summary>
    public float m_ProjectileHitRange = 3.0f;
    public float m_ExplosionHitRange = 2.0f;
    public float m_RaycastDistance = 100.0f;

    public int m_FlatDamage = 100;
    public float m_RatioDamage = 2.0f;
    public float m_DetectionRange = 5;
    public RData m_ActivateFx;
    public RData m_ProjectileFx;
    public RData m_ImpactFx;

    /// <summary>
    /// Number of drop points and projectiles; 360 divided by it gives the spacing on the circle.
    /// </summary>
    public int m_ProjectileQuantity = 3;
    public float m_EffectDuration = 5.0f;
    /// <summary>
    /// Crowd-control id used both to apply confusion and to check and release it.
    /// </summary>
    public string m_BehaviorId = "Confused";

    public string m_AppearSfx = "DiscoFrenzy_Appear_SFX";
    public string m_HitFloorSfx = "DiscoFrenzy_HitFloor_SFX";
    public string m_HitEnemySfx = "DiscoFrenzy_HitEnemy_SFX";
}
   
public class DiscoFrenzyPower : Power {
	private const string APPEAR = "Appear";
    private const float COMPLETE_REVOLUTION = 360.0f;
    /// <summary>
    /// Cap on the number of SpawnHitZone loop passes.
    /// </summary>
    private const int BREAKER_TRIGGER = 100;

    private DiscoFrenzyData mTypedPowerData;
   
    private PlayingFX m_ActivateFx;
    private List<GameObject> m_ProjectileList;
    private List<Vector3> m_DefaultPositionList;
    /// <summary>
    /// Every enemy inside a confusion radius is added, targetable or not, and overlapping drops can
    /// add one enemy more than once; the release step checks state first.
    /// </summary>
    private List<CharacterController> m_ConfusedEnemies = new List<CharacterController>();

    public override void Cast() {
        mTypedPowerData = mPowerData.SpecificData as DiscoFrenzyData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower() {
		base.UnleashPower();

        // Placed at the origin here; SpawnHitZone moves it to the caster.
        m_ActivateFx =  PlayPowerFX(mTypedPowerData.m_ActivateFx, Vector3.zero, Vector3.zero, 0.0f, -1.0f, false);
     	SpawnHitZone();
		
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_AppearSfx);
        // Stopping by name restarts Appear cleanly if UnleashPower runs again. Unity only stops a
        // coroutine by name if it was started by name.
        StopCoroutine(APPEAR);
        StartCoroutine(APPEAR);
    }

    private void SpawnHitZone() {
        DiscoFrenzyDetectionFloor aDetectionFloor = m_ActivateFx.GetComponent<DiscoFrenzyDetectionFloor>();
        
        // Reposition all the range
        Vector3 aRepositionFromCaster = mCaster.transform.position;
        m_ActivateFx.transform.position = aRepositionFromCaster;
        bool aIsHitting;
        int aOrderListIndex = 0;
        int aAnchorIndex = 0;
        int aCountDown = 0;
        // Tests the anchors in list order. A miss shifts the zone by that anchor's offset and
        // retests the same anchor; a hit moves on; the loop ends once the last anchor hits.
        // Anchors already passed are not retested after later shifts.
        while (true) {
            aAnchorIndex = aDetectionFloor.m_AnchorOrderList[aOrderListIndex];
            aIsHitting = Physics.Raycast(aDetectionFloor.m_AnchorList[aAnchorIndex].m_Anchor.position, aDetectionFloor.m_AnchorList[aAnchorIndex].m_Direction, mTypedPowerData.m_RaycastDistance, 1 << LayerConstants.ARENA_LIMIT);
            if (!aIsHitting) {
                aRepositionFromCaster += aDetectionFloor.m_AnchorList[aAnchorIndex].m_Reposition;
                m_ActivateFx.transform.position = aRepositionFromCaster;
            }
            else if(++aOrderListIndex >= aDetectionFloor.m_AnchorOrderList.Length) {
                break;
            }
			
            // This loop can be endless, so break out after too many tries
            if(++aCountDown > BREAKER_TRIGGER) {
                break;
            }
        }
      
        m_ActivateFx.transform.position = aRepositionFromCaster;

        // Default position
        CreateDefaultPosition();

        // Start
        MonoSingleton<FXManager>.Instance.PlayParticleEmitters(m_ActivateFx.gameObject);
        aDetectionFloor.PlayVisual();
    }

    private void CreateDefaultPosition() {
        m_DefaultPositionList = new List<Vector3>();
        // Example with 3 projectiles, radius 4.5 and a start of 30 degrees: points at 30, 150 and
        // 270 degrees, the first offset by about (3.90, 2.25) in x and z.
        float aRandomStartingPoint = Random.Range(0.0f, COMPLETE_REVOLUTION);
        float anAngleDif = COMPLETE_REVOLUTION / mTypedPowerData.m_ProjectileQuantity;
        // y is never set, so default points lie at height 0.
        Vector3 aNextPosition = Vector3.zero;

        // Counts down only to repeat m_ProjectileQuantity times; points are still added in
        // increasing angle order.
        for (int i = mTypedPowerData.m_ProjectileQuantity; i-- > 0; ) {
            aNextPosition.x = Mathf.Cos(Mathf.Deg2Rad * aRandomStartingPoint) * mTypedPowerData.m_ProjectileDistance + m_ActivateFx.transform.position.x;
            aNextPosition.z = Mathf.Sin(Mathf.Deg2Rad * aRandomStartingPoint) * mTypedPowerData.m_ProjectileDistance + m_ActivateFx.transform.position.z;
            aRandomStartingPoint += anAngleDif;
            m_DefaultPositionList.Add(aNextPosition);
        }
    }

    private IEnumerator Appear()
    {
        // Wait for the activate FX to rise up
        float aTime = 0.0f;
        while (aTime < mTypedPowerData.m_ActivateFxAppearDuration)
        {
            aTime += Time.deltaTime;
            // Waits frame by frame using Time.deltaTime, so a time scale of zero also pauses the
            // wait.
            yield return 0;
        }

        DetectClosestEnemy();
        DropProjectile();
    }

    private void DetectClosestEnemy() {
        int aQuantity = mTypedPowerData.m_ProjectileQuantity;
        List<CharacterController> aClosestPlayers = new List<CharacterController>();
        CharacterController aClosestCharacter;
        // Slot i keeps its circle point when no enemy is returned, so projectiles without a target
        // still land around the zone.
        for (int i = 0; i < aQuantity; i++)
        {
            // The enemies already picked are passed in with each request.
            aClosestCharacter = CombatEnemyUtil.GetRandomEnemyInRange(m_ActivateFx.transform.position, mTypedPowerData.m_DetectionRange, aClosestPlayers);
            if (aClosestCharacter != null) {
                aClosestPlayers.Add(aClosestCharacter);
                m_DefaultPositionList[i] = aClosestCharacter.transform.position;
            }
        }
    }

    private void DropProjectile() {
        m_ProjectileList = new List<GameObject>();
        PlayingFX aDropFx;
        DiscoFrenzyProjectile aProjectileInterface;
        Vector3 aProjectileDestination;

        for (int i = 0; i < mTypedPowerData.m_ProjectileQuantity; i++) {
            aProjectileDestination = m_DefaultPositionList[i];
            // Only the height is replaced, so a targeted slot drops onto the enemy's position at
            // selection time, not where the enemy moves afterwards.
            aProjectileDestination.y = mTypedPowerData.m_ProjectileStartingY;
            aDropFx = PlayPowerFX(mTypedPowerData.m_ProjectileFx, aProjectileDestination, Vector3.forward, mTypedPowerData.m_ProjectileDestroyDelay, mTypedPowerData.m_ProjectileDroppingTime, false);
            aProjectileInterface = aDropFx.GetComponent<DiscoFrenzyProjectile>();
            // Subscribed before Drop starts so the landing callback cannot be missed.
            aProjectileInterface.OnGrounded += OnGrounded;
            aProjectileInterface.Init(mTypedPowerData.m_ProjectileDroppingTime);
            aProjectileInterface.Drop();
            
            m_ProjectileList.Add(aDropFx.gameObject);
        }
    }

    private void OnGrounded(DiscoFrenzyProjectile a_Projectile) {
        // Each projectile reports once. Removing it from the list keeps ManagePowerDone from
        // touching projectiles that already landed.
        a_Projectile.OnGrounded -= OnGrounded;
        GameObject aImpacter = a_Projectile.gameObject;
        m_ProjectileList.Remove(aImpacter);
        PlayPowerFX(mTypedPowerData.m_ImpactFx, aImpacter.transform.position, Vector3.forward, mTypedPowerData.m_ImpactFxDuration, -1.0f, false);
        List<CharacterController> aConfusedCharacter = CombatEnemyUtil.GetEnemiesInRange(aImpacter.transform.position, mTypedPowerData.m_ProjectileHitRange, null, 1 << LayerConstants.ENEMY);
		int aSize = aConfusedCharacter.Count;
        for (int i = 0; i < aSize; i++) {
            AddConfuseEffect(aConfusedCharacter[i]);
        }
        m_ConfusedEnemies.AddRange(aConfusedCharacter);

		// The enemy sound plays when any enemy was in the confusion radius, even one that was not
		// targetable.
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(aSize > 0 ? mTypedPowerData.m_HitEnemySfx : mTypedPowerData.m_HitFloorSfx, aImpacter.transform.position);

		// A second radius picks who takes damage.
		aConfusedCharacter = CombatEnemyUtil.GetEnemiesInRange(aImpacter.transform.position, mTypedPowerData.m_ExplosionHitRange, null, 1 << LayerConstants.ENEMY);
		// Add hit
		aSize = aConfusedCharacter.Count;
		for (int i = 0; i < aSize; i++) {
			AddHit(aConfusedCharacter[i]);
		}
    }

    private void AddConfuseEffect(CharacterController a_CharacterController) {
        // Untargetable enemies are skipped here, but the caller still records them in
        // m_ConfusedEnemies.
        if (a_CharacterController.IsTargetable()) {
            // Duration is m_EffectDuration passed through GetEffect and then PowerUtil.GetDuration
            // with the power colour, at MIN priority.
            a_CharacterController.GetCrowdControlled(new CrowdControlledInfo(mTypedPowerData.m_BehaviorId, typeof(ConfusedBehaviour), ECrowdControlPriority.MIN, mPowerData.PowerColor, PowerUtil.GetDuration(GetEffect(mTypedPowerData.m_EffectDuration), mPowerData.PowerColor), EFX.CONFUSED_ICON));
        }
    }

    private void removeCrowdControl() {
        for (int i = 0; i < m_ConfusedEnemies.Count; i++) {
            // Dead enemies and those no longer under this confusion id are skipped, so duplicates
            // and expired effects are not released again.
            if (!m_ConfusedEnemies[i].IsDead() && m_ConfusedEnemies[i].IsCrowdControlled(mTypedPowerData.m_BehaviorId)) {
                m_ConfusedEnemies[i].ReleaseCrowdControl(mTypedPowerData.m_BehaviorId);
            }
        }
    }

    private void AddHit(CharacterController a_CharacterController) {
		// A fresh HitData per target: m_FlatDamage with m_RatioDamage as the attack power percent,
		// plus the power's element and colour.
		HitData data =  new HitData(mTypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement);
		data.PowerColor = mPowerData.PowerColor;
		data.AttackPowerPercent = mTypedPowerData.m_RatioDamage;
		a_CharacterController.ReceiveHit(data);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled) {
        StopAllCoroutines();
      
        // Only a cancel unhooks projectiles still falling. Their drop coroutines are not stopped
        // here, so they still land but no longer call back.
        if (a_IsPowerCanceled && m_ProjectileList != null) {
            for (int i = m_ProjectileList.Count; i-- > 0; ) {
                if (m_ProjectileList[i] != null) {
                    m_ProjectileList[i].GetComponent<DiscoFrenzyProjectile>().OnGrounded -= OnGrounded;
                }
            }
        }

        // Runs on both normal end and cancel, so tracked enemies lose the confusion when the power
        // ends.
        removeCrowdControl();
    }
}
