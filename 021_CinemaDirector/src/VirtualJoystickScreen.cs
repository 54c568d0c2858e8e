/*
 * Turns screen touches into a virtual joystick and an attack area on a UI canvas. Each frame,
 * Update either looks for a new touch inside the move zone or follows the one tracked finger.
 * While following, it moves the knob images after that finger, derives a ground direction and
 * steps the controlled knight. Attack tracking runs independently with its own finger id. Touch
 * pixels are scaled to canvas units using the canvas size captured in Awake.
 */
using BelmeZa;
using UnityEngine;
using UnityEngine.UI;

public class VirtualJoystickScreen : UIScreen {

	public RectTransform m_JoystickUp;
	public RectTransform m_JoystickDown;
	public RectTransform m_MoveZone;
	public RectTransform m_AttackZone;

    private bool m_IsFirstMove = true;

	private bool m_IsMovePressed;
	private Vector3 m_MoveDirection;

	private Vector2 m_SizeDelta;
	private float m_MaxJoystickDist;

	private int m_FingerIndex;

	private int m_AttackFingerIndex;
	Vector2 m_AttackBtnTopRight;
	Vector2 m_AttackBtnBottomLeft;
	private bool m_AttackPress;

	private void Awake() {
        m_IsFirstMove = true;

		m_SizeDelta = (gameObject.transform as RectTransform).sizeDelta;

		m_MaxJoystickDist = m_JoystickUp.sizeDelta.x * 0.5f;

        // The attack zone's x is offset by the canvas width, so its anchored x counts from the
        // right edge; with width 1920, anchored (-200, 200) and size 200, the box spans x
        // 1620..1820 and y 100..300.
        m_AttackBtnBottomLeft = new Vector2(m_SizeDelta.x + m_AttackZone.anchoredPosition.x - m_AttackZone.sizeDelta.x * 0.5f , m_AttackZone.anchoredPosition.y - m_AttackZone.sizeDelta.y * 0.5f);
        m_AttackBtnTopRight = new Vector2(m_AttackBtnBottomLeft.x + m_AttackZone.sizeDelta.x, m_AttackBtnBottomLeft.y + m_AttackZone.sizeDelta.y);

		// Centres both knobs in the move zone and clears the direction before the first frame.
		OnMoveReleased();
	}

	private void Update() {
		if(m_IsMovePressed) {
			SetImagePosition(m_JoystickUp);

			SetJoystickDownPos();
			
			MoveKnight();
			// The finger counts as released once its fingerId no longer appears in Input.touches.
			if(GetMouseUp()) {
				OnMoveReleased();
			}
		} else {
			CheckMovePressed();
		}

		CheckAttack();
	}

	private void CheckAttack() {
		if(!m_AttackPress) {
			Touch[] touches = Input.touches;
			for(int i = 0; i < touches.Length; i++) {
				var testPos = InputToCanvas((Vector3)touches[i].position);

				if(testPos.x > m_AttackBtnBottomLeft.x
				   && testPos.x < m_AttackBtnTopRight.x
				   && testPos.y > m_AttackBtnBottomLeft.y
				   && testPos.y < m_AttackBtnTopRight.y 
				) {
					// Only this finger can hold the attack press; other touches are ignored until
					// it lifts.
					m_AttackFingerIndex = touches[i].fingerId;
					
					m_AttackPress = true;
					return;
				}
			}
		} else {
			Touch[] touches = Input.touches;
			for(int i = 0; i < touches.Length; i++) {
				if(touches[i].fingerId == m_AttackFingerIndex) {
					return;
				}
			}

			// Release Button;
			m_AttackPress = false;
		}
	}

	private void MoveKnight() {
		var knight = CombatManager.Instance.GetControlledKnight();
		// Targets a point one unit along the direction from the knight each frame, so speed is
		// left to MoveTo.
		knight.MoveTo(knight.transform.position + m_MoveDirection, true, false);

        if (m_IsFirstMove)
        {
            knight.gameObject.GetComponent<PlayerKnightController>().DoFirstMove();
            // Runs once per screen instance, since only Awake sets the flag back to true.
            m_IsFirstMove = false;
        }
	}

	private void SetJoystickDownPos() {
		// Limit Distance to up button;
		if(Vector2.Distance(m_JoystickUp.anchoredPosition, m_JoystickDown.anchoredPosition) > m_MaxJoystickDist) {
			var dir = m_JoystickDown.anchoredPosition - m_JoystickUp.anchoredPosition;

			m_JoystickDown.anchoredPosition = m_JoystickUp.anchoredPosition + (dir.normalized * m_MaxJoystickDist);
		}

		var moveDir = m_JoystickUp.anchoredPosition - m_JoystickDown.anchoredPosition;
		// Maps canvas x to world x and canvas y to world z, pointing from the upper knob toward
		// the lower; up (300,200) and down (200,200) give (-1,0,0).
		m_MoveDirection = new Vector3(-moveDir.x, 0, -moveDir.y);
		m_MoveDirection = m_MoveDirection.normalized;
	}

	private void CheckMovePressed() {
		for(int i = 0; i < Input.touches.Length; i++) {
			var testPos = InputToCanvas((Vector3)Input.touches[i].position);

			// Treats the move zone as starting at the canvas origin, covering 0..size on both
			// axes.
			if(testPos.x < m_MoveZone.sizeDelta.x && testPos.y < m_MoveZone.sizeDelta.y) {
				m_FingerIndex = Input.touches[i].fingerId;
				OnMovePressed();
				return;
			}
		}
	}

	public void OnMovePressed() {
		SetImagePosition(m_JoystickUp);
		SetImagePosition(m_JoystickDown);
		m_IsMovePressed = true;
	}

	private void OnMoveReleased() {
		m_IsMovePressed = false;

		var center = new Vector2(m_MoveZone.sizeDelta.x / 2.0f, m_MoveZone.sizeDelta.y / 2.0f);
		m_JoystickUp.anchoredPosition = center;
		m_JoystickDown.anchoredPosition = center;
		m_MoveDirection = Vector3.zero;
	}

	public void OnAttackPressed() {
	}

	private void SetImagePosition(RectTransform aRectTransform) {
		aRectTransform.anchoredPosition = MouseToCanvas();
	}

	private Vector2 MouseToCanvas() {
		return InputToCanvas(GetMousePosition());
	}

	private Vector2 InputToCanvas(Vector3 aInput) {
		// A touch at x 540 on a 1080-pixel-wide screen with a 1920-wide canvas maps to 960.
		float x = aInput.x / Screen.width * m_SizeDelta.x;
		float y = aInput.y / Screen.height * m_SizeDelta.y;

		return new Vector2(x, y);
	}

	private Vector3 GetMousePosition() {
		for(int i = 0; i < Input.touches.Length; i++) {
			if(Input.touches[i].fingerId == m_FingerIndex) {
				return Input.touches[i].position;
			}
		}
		// Returned when the tracked finger has lifted.
		return Vector2.zero;
	}

	private bool GetMouseUp() {
		for(int i = 0; i < Input.touches.Length; i++) {
			if(Input.touches[i].fingerId == m_FingerIndex) {
				return false;
			}
		}

		return true;
	}

}
