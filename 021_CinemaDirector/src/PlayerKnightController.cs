/*
 * Turns pointer input into orders for the KnightController on this GameObject. A tap on a grounded
 * hittable object attacks it and arms a charge, or, once CombatManager reports the mech repaired,
 * moves toward a tapped knight; a tap on walkable ground moves the knight and shows a floor
 * marker. OnEnable registers knight events, per-state update callbacks and the clickable panel,
 * and OnDisable undoes each of them. An armed charge starts on the next idle, move or attack
 * update via ChargeDelay, which charges only if the pointer stays near where it started until the
 * delay runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//KnightController that is controlled by a player
public class PlayerKnightController : MonoBehaviour
{
    /// <summary>
    /// Taken from FXManager in OnEnable; OnMoveTo shows it, leaving MOVE hides it, and OnDisable
    /// returns it to the pool.
    /// </summary>
    protected PlayingFX mFloorMarker;
    protected KnightController mKnightController;
    
    /// <summary>
    /// Where the pending charge was armed; ChargeDelay gives up once the pointer strays 5% of the
    /// screen width from it.
    /// </summary>
    private Vector2 mChargeInputPos;

    //here to control the time delay between 'touch-hold' and the charge
    protected bool mShouldCharge;
    
    //Don't rely on Input class for MouseDown on gamepanel, will check it in gameobject instead
    protected bool mMouseIsDown;
    protected Vector2 mMousePos;

    /// <summary>
    /// Length in world units of every tap sphere cast and screen ground raycast.
    /// </summary>
    protected const float TOUCH_RAYCAST_MAX_DIST = 500;
    /// <summary>
    /// Reset on every OnEnable, so the first-move setup runs once per enable.
    /// </summary>
    protected bool m_IsFirstMoveTo;
	/// <summary>
	/// Sphere-cast radius, so a tap whose ray passes within 0.75 units of a collider still picks
	/// that object.
	/// </summary>
	protected float m_EnemyTouchAcceptance = 0.75f;
    /// <summary>
    /// Camera.main from Awake until SetCurrentCamera replaces it.
    /// </summary>
    protected Camera m_CurrentCam;
    /// <summary>
    /// Shared hit buffer sized to MaxEnemiesOnScreen; NonAlloc casts fill at most that many entries
    /// and drop the rest, and the ground raycasts reuse it.
    /// </summary>
    private RaycastHit[] m_RayCastHit;
    /// <summary>
    /// This knight's own HitableObject, skipped when picking a tap target so a tap never selects
    /// itself.
    /// </summary>
    private HitableObject m_HittableObject;

    //##########################################
    //Registration section
    //##########################################

    protected virtual void Awake()
    {
        // Fetched once; most later methods use mKnightController without a null check.
        mKnightController = GetComponent<KnightController>();
        m_HittableObject = GetComponent<HitableObject>();
        m_RayCastHit = new RaycastHit[MonoSingleton<EnemySpawnManager>.Instance.MaxEnemiesOnScreen];
        m_CurrentCam = Camera.main;
    }
    protected virtual void OnEnable()
    {
        m_IsFirstMoveTo = true;

        //KnightController callback registration
        mKnightController.OnMoveTo += OnMoveTo;
        mKnightController.OnHitEnemies += OnHitEnemies;
        mKnightController.OnReceiveHit += OnReceiveHit;

        //StateMachine callback registration
        mKnightController.AttachToStateMachine(CHARACTER_STATE.IDLE, StateMachineGame.TypeActionState.Update,        OnUpdateIdle);
        // Each attach has a matching DetachFromStateMachine in OnDisable with the same state and
        // action type; a new one needs both.
        mKnightController.AttachToStateMachine(CHARACTER_STATE.MOVE, StateMachineGame.TypeActionState.Update,        OnUpdateMoving);
        mKnightController.AttachToStateMachine(CHARACTER_STATE.MOVE, StateMachineGame.TypeActionState.OnExit,        OnExitMoving);
        mKnightController.AttachToStateMachine(KNIGHT_STATE.CHARGING, StateMachineGame.TypeActionState.Update,      OnUpdateCharge);
        mKnightController.AttachToStateMachine(KNIGHT_STATE.ATTACK, StateMachineGame.TypeActionState.Update,        OnUpdateAttack);
        mKnightController.AttachToStateMachine(KNIGHT_STATE.CHARGE_ATTACK, StateMachineGame.TypeActionState.Update,  OnUpdateChargeAttack);

        //FloorMarker FX spawn
        mFloorMarker = MonoSingleton<FXManager>.Instance.PlayFX(EFX.FLOOR_MARKER, Vector3.zero, Vector3.forward);
        mFloorMarker.gameObject.SetActive(false);

        StartCoroutine(LoadGameplayClickablePanel());
    }

    IEnumerator LoadGameplayClickablePanel()
    {
        GameplayClickablePanel tPanel = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.GameplayClickablePanel].m_Screen) as GameplayClickablePanel;
        if (tPanel == null)
        {
            Coroutine<UIScreen> tGameplayCor = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.GameplayClickablePanel].m_Screen);
            yield return tGameplayCor.coroutine;
            tPanel = tGameplayCor.Value as GameplayClickablePanel;
        }
        // Handlers are hooked only once the panel exists, which may be frames after enable.
        tPanel.OnMouseDown += OnGameplayMouseDown;
        tPanel.OnMouseUp += OnGameplayMouseUp;

        tPanel.GetComponent<GraphicRaycaster>().enabled = true;
    }

    public bool MouseIsDown { get{ return mMouseIsDown; } }

    //##########################################
    //Input section
    //##########################################

    public virtual void OnGameplayMouseUp(Vector2 aPos)
    {
        // Release is still processed while input is not listened to if movement is modified, so
        // the held state gets cleared.
        if (mKnightController == null || (!mKnightController.IsListeningInput && !mKnightController.IsMovingModified()))
        {
            return;
        }
        // Clearing mMouseIsDown ends a waiting ChargeDelay loop unless an instant charging attack
        // keeps it running.
        mMouseIsDown = false;
        mShouldCharge = false;
        mMousePos = aPos;

        // Only IDLE and MOVE re-interact on release, using the panel's reported position rather
        // than the live mouse position.
        if (mKnightController.CompareState(CHARACTER_STATE.IDLE) || mKnightController.CompareState(CHARACTER_STATE.MOVE))
        {
            InteractAtScreenPos(mMousePos, false);
        }
    }

    public void OnGameplayMouseDown(Vector2 aPos)
    {
        if (mKnightController == null || !mKnightController.IsListeningInput)
        {
            return;
        }
        MouseDown(aPos);
    }

    public virtual void MouseDown(Vector2 aPos)
    {
        mMouseIsDown = true;
        mMousePos = aPos;

        // Unlike release, a press during ATTACK also interacts, so a new target or ground point
        // can be chosen mid-attack.
        if (mKnightController.CompareState(CHARACTER_STATE.IDLE) || mKnightController.CompareState(CHARACTER_STATE.MOVE) || mKnightController.CompareState(KNIGHT_STATE.ATTACK))
        {
            InteractAtScreenPos(Input.mousePosition, false);
        }
    }
    
    
    //##########################################
    //StateMachine section
    //##########################################

    protected virtual void OnUpdateAttack()
    {
        if (mShouldCharge)
        {
            StartCharge();
        }
    }

    protected void OnReceiveHit(HitData aHitData)
    {
        CombatDamageFX damageFX = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatDamageFX].m_Screen) as CombatDamageFX;
        // Damage over max HP times 20: 10 damage on 200 max HP gives 10 / 200 * 20 = 1.
        float tRedFlashIntensity = (mKnightController.CalculateDamageToReceive(aHitData) / (float)mKnightController.MaxHP) * 20; //20 IS ALPHACONSTANT
        damageFX.Flash(tRedFlashIntensity);
    }

    protected virtual void OnUpdateIdle()
    {
        //Mouse input
        if (mMouseIsDown && mKnightController.IsListeningInput)
        {
            // While held in IDLE, each frame re-runs the tap and then always sends a ground ray
            // with aLoseTarget true, whatever the tap did.
            InteractAtScreenPos(Input.mousePosition, false);
            Ray gameRay = m_CurrentCam.ScreenPointToRay(Input.mousePosition);
            SendGroundRayCast(gameRay, true);
        }

        if (mShouldCharge)
        {
            StartCharge();
        }
    }

    protected virtual void OnUpdateMoving()
    {
        //Mouse input
        if (mMouseIsDown && mKnightController.IsListeningInput)
        {
            // aUpdateMoveOnly is true, so a held press while moving never attacks; it only re-aims
            // the ground destination.
            InteractAtScreenPos(Input.mousePosition, true);
        }

        if (mShouldCharge)
        {
            StartCharge();
        }
    }
    
    protected void OnUpdateChargeAttack()
    {
        DetectChargeAttack(Input.mousePosition);
    }

    //This function duplicated InteractAtScreenPos adding sphere radius detection due to attackRange is using collider
    //So it cannot detect collider selection when moving to the target and entering attackRange
    protected virtual void DetectChargeAttack(Vector3 aScreenPos)
    {
        if (Time.timeScale == 0)
        {
            return;
        }

        if (!MonoSingleton<PowerActivationManager>.Instance.IsInstantChargingAttack)
        {
            int tLayer = 1 << (int)ELayer.HIT_COLLIDER;
            Ray gameRay = m_CurrentCam.ScreenPointToRay(aScreenPos);

            int hits = Physics.SphereCastNonAlloc(gameRay, m_EnemyTouchAcceptance, m_RayCastHit, TOUCH_RAYCAST_MAX_DIST, tLayer);
            if (hits > 0)
            {
                //NOTE this code is always use for small number of hits, if large number hits used, please consider LINQ
                for (int i = 0; i < hits; i++)
                {
                    HitableObject tHittableObject = m_RayCastHit[i].transform.GetComponent<HitableObject>();

                    // Unlike InteractAtScreenPos, the first grounded HitableObject in the buffer
                    // arms the charge, with no nearest-object or self check.
                    if (tHittableObject != null && tHittableObject.IsGrounded(false))
                    {
                        //INSTANT ATTACK
                        mChargeInputPos = Input.mousePosition;
                        mShouldCharge = true;
                        break;
                    }
                }
            }
        }
    }

    protected virtual void OnExitMoving()
    {
        mFloorMarker.gameObject.SetActive(false);
    }

    //##########################################
    //XYZ section (feel free to move to a better class)
    //##########################################

    protected virtual void InteractAtScreenPos(Vector3 aScreenPos, bool aUpdateMoveOnly)
    {
        if (Time.timeScale == 0)
        {
            return;
        }

        // HIT_COLLIDER alone, or with ENEMY added below once the mech is repaired.
        int tLayer = 1 << (int)ELayer.HIT_COLLIDER;
        Ray gameRay = m_CurrentCam.ScreenPointToRay(aScreenPos);

        bool mechRepaired = MonoSingleton<CombatManager>.Instance.IsMechRepaired();

        // If repairing, allow interaction with other knights (even in crowd-controlled state)
        if (mechRepaired)
        {
            tLayer = tLayer | 1 << (int)ELayer.ENEMY; 
        }

        HitableObject tHittableObject = null;
        float tobjDist = Mathf.Infinity;

        int hits = Physics.SphereCastNonAlloc(gameRay, m_EnemyTouchAcceptance, m_RayCastHit, TOUCH_RAYCAST_MAX_DIST, tLayer);
        if (hits > 0)
        {
            //NOTE this code is always called with small number of hits, if large number of hits used, please consider LINQ
            for (int i = 0; i < hits; i++)
            {
                HitableObject tTempHitObj = m_RayCastHit[i].transform.GetComponent<HitableObject>();

                // Keeps the grounded candidate nearest this knight, not the camera: with hits 5
                // and 3 units away, the 3-unit one wins.
                if ((tTempHitObj != null) && tTempHitObj.IsGrounded(false) && (tTempHitObj != m_HittableObject) && Vector3.Distance(m_RayCastHit[i].transform.position, transform.position) < tobjDist)
                {
                    tobjDist =  Vector3.Distance(m_RayCastHit[i].transform.position, transform.position);
                    tHittableObject = tTempHitObj;
                }
            }            
        }

        //object interaction
        bool tInteracted = false;
        bool tWrongSurface = true;

        // Object taps are ignored for move-only updates, while crowd-controlled or while movement
        // is modified; the ground ray then handles the tap.
        if (!aUpdateMoveOnly && tHittableObject != null && !mKnightController.IsCrowdControlled() && !mKnightController.IsMovingModified())
        {
            //interact with HittableObject
            tInteracted = true;

            //set new target
            if (mechRepaired && tHittableObject.gameObject.GetComponent<KnightController>() != null)
            {
                //moveTo
                mKnightController.MoveTo(tHittableObject.transform.position, true, true);
            }
            else
            {
                // The charge is armed whatever AttackTarget returns; a false result only makes the
                // ground ray below run too.
                tWrongSurface = !mKnightController.AttackTarget(tHittableObject, true, true);
                mChargeInputPos = Input.mousePosition;
                mShouldCharge = true;
            }
        }

        // During an instant charging attack the knight only faces the picked object and no ground
        // move follows.
        if (MonoSingleton<PowerActivationManager>.Instance.IsInstantChargingAttack && tInteracted)
        {
            transform.LookAt(tHittableObject.transform.position);
            tWrongSurface = false;
        }

        //if object interaction failed or was not fired because moveTo || groundpos is more accurate
        if (tWrongSurface)
        {
            // Also runs after the move toward a knight, which leaves tWrongSurface true;
            // aLoseTarget is false whenever an object was interacted with.
            SendGroundRayCast(gameRay, !tInteracted);
        }
    }

    protected virtual void SendGroundRayCast(Ray gameRay, bool aLoseTarget)
    {
        //surface interaction
        int tLayer = 1 << (int)ELayer.INVISIBLEWALL;
        int tLayerIgnoreCollider = 1 << (int)ELayer.WALKABLE_SURFACE;

        //Invisible wall raycast
        if (Physics.RaycastNonAlloc(gameRay, m_RayCastHit, TOUCH_RAYCAST_MAX_DIST, tLayer) > 0)
        {
            // Any invisible-wall hit along the ray, at whatever distance, cancels the move.
            return;
        }

        if (Physics.RaycastNonAlloc(gameRay, m_RayCastHit, TOUCH_RAYCAST_MAX_DIST, tLayerIgnoreCollider) > 0)
        {
            //reset target & move moveTarget
            if (m_IsFirstMoveTo)
            {
                m_IsFirstMoveTo = false;
                mKnightController.SelectedFX.SetActive(true);
                MonoSingleton<CombatManager>.Instance.SetKnightFollowCam(MonoSingleton<CombatManager>.Instance.m_StartCamera, MonoSingleton<CombatManager>.Instance.m_FirstTransitionDuration, CAM_PRIORITY.LOW);
            }

            Vector3 tMoveDirection = m_RayCastHit[0].point - mKnightController.transform.position;
            // Checks the straight path from knight to destination, starting 0.1 units up, against
            // ENV_COLLIDER.
            Ray tMoveRay = new Ray(mKnightController.transform.position + Vector3.up * 0.1f, tMoveDirection);
            int tInvisibleWallLayer = 1 << (int)ELayer.ENV_COLLIDER;
            RaycastHit tHit;

            if (Physics.Raycast(tMoveRay, out tHit, tMoveDirection.magnitude, tInvisibleWallLayer))
            {
                Vector3 tNormalizedNormal = new Vector3(tHit.normal.x, 0, tHit.normal.z);
                // A blocked path moves the destination off the blocking point by 0.75 along the
                // flattened normal: (1, 0.5, 0) becomes (1, 0, 0), shifting it 0.75 along x.
                m_RayCastHit[0].point = tHit.point + (tNormalizedNormal.normalized * 0.75f);
            }

            mKnightController.MoveTo(m_RayCastHit[0].point, aLoseTarget);
        }
    }

    public void DoFirstMove()
    {
        // Same setup as the first ground move; clearing the flag keeps it to once per enable
        // whichever path runs first.
        if (m_IsFirstMoveTo)
        {
            m_IsFirstMoveTo = false;
            mKnightController.SelectedFX.SetActive(true);
            MonoSingleton<CombatManager>.Instance.SetKnightFollowCam(MonoSingleton<CombatManager>.Instance.m_StartCamera, MonoSingleton<CombatManager>.Instance.m_FirstTransitionDuration, CAM_PRIORITY.LOW);
        }
    }

    public void CancelFirstMove()
    {
        m_IsFirstMoveTo = false;
    }

    protected virtual void StartCharge()
    {
        // Started by name and stopped by StopAllCoroutines in OnDisable; clearing the flag stops
        // update callbacks restarting it every frame.
        StartCoroutine("ChargeDelay");
        mShouldCharge = false;
    }

    protected void OnMoveTo(Vector3 aPos)
    {
        mFloorMarker.gameObject.SetActive(true);
        mFloorMarker.transform.position = aPos + Vector3.up * 0.1f;
    }

    //##########################################
    //Coroutine section
    //##########################################

    protected void OnHitEnemies(List<GameObject> aEnemyList, bool aIsCrit)
    {
        // Every enemy hit, crit or not, adds the same shake; without a CombatCamera on the input
        // camera's parent no shake is added.
        CombatCamera tCombatCam = MonoSingleton<InputManager>.Instance.GetCamera().transform.parent.GetComponent<CombatCamera>();
        if (tCombatCam != null)
        {
            tCombatCam.AddCameraShake( new CamShake( 0.1f, 6.0f, 0.99f ));
        }
    }

    // Coroutine that start the charge after mouse hold for a while
    private IEnumerator ChargeDelay()
    {
        // Counts ChargeDelayTime down while no UI element is selected, the press is held or an
        // instant charging attack is on, and the pointer stays within 5% of screen width of
        // mChargeInputPos (54 pixels at 1080 wide).
        float beginChargeDelay = mKnightController.GetKnightData().ChargeDelayTime;

        while (beginChargeDelay > 0 
            && (EventSystem.current.currentSelectedGameObject == null) 
            && (mMouseIsDown || MonoSingleton<PowerActivationManager>.Instance.IsInstantChargingAttack) 
            && Vector2.Distance(mChargeInputPos, Input.mousePosition) < Screen.width * 0.05f)
        {
            beginChargeDelay -= Time.deltaTime;
            yield return null;
        }

        // The delay ran out, so the charge fires; a delay of zero or less skips the loop and
        // charges at once.
        if( beginChargeDelay <= 0 )
        {
            mKnightController.Charge();
        }
        else
        {
            mKnightController.StopCharging();
        }
    }

    protected virtual void OnUpdateCharge()
    {
        // Polls the mouse button too, so a release the panel never reported still ends the charge.
        if( !mMouseIsDown || !Input.GetMouseButton(0) )
        {
            if( mMouseIsDown )
            {
                //Detect mouseUp && charge hasn't launched yet ( keep updating position )
                mMouseIsDown = false;
                mShouldCharge = false;
            }

            mKnightController.StopCharging();
        }
    }

    //##########################################
    //Unregister callback
    //##########################################

    protected virtual void OnDisable()
    {
        // Unsubscribes only if the panel is still an active screen.
        if(MonoSingleton<UnityScreenManagerGame>.Instance.ContainsActiveScreen(EScreenMap.Value[EScreen.GameplayClickablePanel].m_Screen))
        {
            GameplayClickablePanel tPanel = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.GameplayClickablePanel].m_Screen) as GameplayClickablePanel;
            tPanel.OnMouseDown -= OnGameplayMouseDown;
            tPanel.OnMouseUp -= OnGameplayMouseUp;
        }

        mKnightController.SelectedFX.SetActive(false);

        //callback KnightController
        mKnightController.OnMoveTo -= OnMoveTo;
        mKnightController.OnHitEnemies -= OnHitEnemies;
        mKnightController.OnReceiveHit -= OnReceiveHit;

        //callback StateMachine
        mKnightController.DetachFromStateMachine(CHARACTER_STATE.IDLE, StateMachineGame.TypeActionState.Update, OnUpdateIdle);
        mKnightController.DetachFromStateMachine(CHARACTER_STATE.MOVE, StateMachineGame.TypeActionState.Update, OnUpdateMoving);
        mKnightController.DetachFromStateMachine(CHARACTER_STATE.MOVE, StateMachineGame.TypeActionState.OnExit, OnExitMoving);
        mKnightController.DetachFromStateMachine(KNIGHT_STATE.CHARGING, StateMachineGame.TypeActionState.Update, OnUpdateCharge);
        mKnightController.DetachFromStateMachine(KNIGHT_STATE.ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateAttack);
        mKnightController.DetachFromStateMachine(KNIGHT_STATE.CHARGE_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateChargeAttack);

        StopAllCoroutines();

        //restore time scale (could ave been modified if quit during an animation
        Time.timeScale = 1;

        // Reactivated before pooling and the reference cleared, so the marker from the next
        // OnEnable is the only one held.
        if(MonoSingleton<FXManager>.IsInstantiated && mFloorMarker != null)
        {
            mFloorMarker.gameObject.SetActive(true);
            mFloorMarker.AddToPool();
            mFloorMarker = null;
        }
    }

    public void SetCurrentCamera(Camera aCam)
    {
        m_CurrentCam = aCam;
    }
}
