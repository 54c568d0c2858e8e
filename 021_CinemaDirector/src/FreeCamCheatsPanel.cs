/*
 * Cheat panel that freezes the game and flies a separate camera with two virtual joysticks.
 * OnEnable copies the main camera's pose, disables the FortrexController controls if one exists,
 * sets timeScale to 0 and shows the free camera. OnDisable reverses each of these steps. Update
 * moves and rotates the camera using unscaled time, so it works while the game is frozen. The
 * other public methods change speed, toggle axes or pause, and place the knight and fortrex at the
 * ground point under the screen centre.
 */
using UnityEngine;
using UnityEngine.UI;
using BelmeZa;

/// <summary>
/// The <c>FreeCamCheatsPanel</c> class is the cheat section for free camera logic.
/// </summary>
//--------------------------------------------------------------------------------------------------------//
public class FreeCamCheatsPanel : CheatSectionPanel
{
	public Text m_SpeedLabel = null;
	public Text m_MoveAxisLabel = null;
	public Text m_OriAxisLabel = null;

	public GameObject m_Camera = null;
	public GameObject m_BackGround = null;

	public VirtualJoystick m_LeftJoystick = null;
	public VirtualJoystick m_RightJoystick = null;

	private FortrexController fortrex = null;

	private bool m_MoveAxisXZ = false;
	private bool m_OriAxisXY = false;

	/// <summary>
	/// Rotation runs three times faster than movement for the same stick input.
	/// </summary>
	private const float SPEEDORIBOOST = 3f;
	private const float SPEEDINCREMENT = 1f;
	/// <summary>
	/// Units per second at full stick. SpeedDown floors it at 0, and SpeedUp has no upper limit.
	/// </summary>
	private float m_Speed = 20f;

	void OnEnable()
	{
		if (Camera.main != null)
        {
			m_Camera.transform.position = Camera.main.transform.position;
			m_Camera.transform.rotation = Camera.main.transform.rotation;
		}
		
		fortrex = FindObjectOfType<FortrexController>();
		if (fortrex != null)
			fortrex.DisableControls(false);

		m_MoveAxisXZ = true;
		m_OriAxisXY = true;

		// The game freezes while the panel is open. OnDisable sets timeScale back to 1 rather than
		// to any earlier value.
		Time.timeScale = 0;
		m_BackGround.SetActive(false);
		m_Camera.SetActive(true);

		Input.multiTouchEnabled = true;
	}

	//----------------------------------------------------------------------
	void OnDisable()
	{
		Input.multiTouchEnabled = false;
		if (fortrex != null)
			fortrex.EnableControls();

		Time.timeScale = 1;
		m_Camera.SetActive(false);
		m_BackGround.SetActive(true);
	}

	public void Update()
	{
		m_SpeedLabel.text = "Speed : " + m_Speed;
		m_MoveAxisLabel.text = "Move Axis : " + (m_MoveAxisXZ ? "XZ" : "XY");
		m_OriAxisLabel.text = "Ori Axis : " + (m_OriAxisXY ? "XY" : "Z");

		// At speed 20, full right stick and 60 frames per second, the camera moves about 0.33
		// units per frame.
		Vector2 pos = m_LeftJoystick.GetInput() * m_Speed * Time.unscaledDeltaTime;

		Vector3 forwardLerp = Vector3.zero;
		// In XZ mode vertical stick input moves along the camera's forward direction, and
		// otherwise along its up direction.
		if (m_MoveAxisXZ)
			forwardLerp = m_Camera.transform.forward;
		else
			forwardLerp = m_Camera.transform.up;

		m_Camera.transform.position = m_Camera.transform.position + m_Camera.transform.right * pos.x + forwardLerp * pos.y;


		// With the same numbers, full stick turns the camera 1 degree per frame.
		Vector2 rot = m_RightJoystick.GetInput() * m_Speed * Time.unscaledDeltaTime * SPEEDORIBOOST;

		// XY mode pitches and yaws the camera in its own space, and Z mode only rolls it.
		if (m_OriAxisXY)
			m_Camera.transform.Rotate(new Vector3(-rot.y, rot.x, 0), Space.Self);
		else
			m_Camera.transform.Rotate(new Vector3(0, 0, rot.x), Space.Self);
	}

	public void SpeedDown()
	{
		m_Speed -= SPEEDINCREMENT;
		m_Speed = Mathf.Max(0, m_Speed);
	}

	public void SpeedUp()
	{
		m_Speed += SPEEDINCREMENT;
	}

	public void TeleportHero()
	{
		// The ray only hits the ground layer, so other objects in the way are ignored.
		int layerMask = 1 << LayerConstants.GROUND; // => environment

		RaycastHit hit;
		// Casts from InputManager's camera through the exact centre of the screen. If nothing is
		// hit, nobody moves.
		Ray ray = MonoSingleton<InputManager>.Instance.GetCamera().ScreenPointToRay(new Vector2(Screen.width / 2f, Screen.height / 2f));
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
		{
			KnightController kc = FindObjectOfType<KnightController>();
			if (kc != null)
				kc.transform.position = hit.point;

			if (fortrex != null)
				fortrex.transform.position = hit.point;
		}
	}

	public void Pause()
	{
		// Any positive time scale becomes 0, and 0 becomes 1.
		if (Time.timeScale > 0)
			Time.timeScale = 0;
		else
			Time.timeScale = 1;
	}

	public void ChangeMoveAxis()
	{
		m_MoveAxisXZ = !m_MoveAxisXZ;
	}

	public void ChangeOriAxis()
	{
		m_OriAxisXY = !m_OriAxisXY;
	}
}
