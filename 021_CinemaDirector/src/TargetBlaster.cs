/*
 * Keeps a HUD marker over an enemy. Each frame it projects a point above the enemy's hit-effect
 * anchor through the combat camera to screen space, then back into the HUD camera's world space.
 * Once the enemy dies, it returns its PlayingFX, found on itself or a parent, to the pool.
 */
using UnityEngine; 
using System;

[Serializable]
public class TargetBlasterData : PowerData
{
	public BelmeZa.RData	m_FX_TargetBlaster_UI				= null;
	public BelmeZa.RData	m_FX_TargetBlaster_Glow				= null;
	
	public int					m_FlatDamage						= 25;
	[Range(0.0f, 1f)]
	public float				m_DamageMultiplierPercentage		= 0.4f;
	public float				m_GlowDuration						= 2.0f;
	public float				m_Range			                    = 30.0f;
}

public class TargetBlaster : MonoBehaviour
{
	private CharacterController mEnemyController;
	private Transform mTargetTransform;
	private Vector3 pos;
	private Camera mHudCamera;
	private float mOffsetY = 1f;
	private float mOffsetZ = 1f;
	
	/// <summary>
	/// This overload ignores the power data and forwards only the enemy and camera.
	/// </summary>
	public void Init(CharacterController aEnemy, TargetBlasterData aTypedPowerData, Camera aHudCamera)
	{
		Init(aEnemy, aHudCamera);
	}

	public void Init(CharacterController aEnemy, Camera aHudCamera)
	{
		mEnemyController = aEnemy;

		// BIG targets get offsets of 2 instead of 1, so the marker sits higher and further
		// forward.
		if (mEnemyController.GetData().TargetType == ETargetType.BIG )
		{
			mOffsetZ = 2f;
			mOffsetY = 2f;
		}
		mHudCamera	= aHudCamera;
		mTargetTransform	= mEnemyController.VisualReference.HitFXParent;
	}
	
	void Update()
	{
		if (mEnemyController != null)
		{
			if (mEnemyController.IsDead())
			{
				// The marker looks for the pooled effect on itself first and falls back to a
				// parent.
				PlayingFX pfx = GetComponent<PlayingFX>();

				if (pfx != null)
				{
					pfx.AddToPool();
					pfx = null;
				}
				else
				{
					pfx = GetComponentInParent<PlayingFX>();

					if (pfx != null)
					{
						pfx.AddToPool();
						pfx = null;
					}
				}
				return;
			}
			
			pos = mTargetTransform.position;
			pos.y += mOffsetY;
			pos.z += mOffsetZ;
			transform.position = CreateUIPosition(pos);
		}
	}
	
	private Vector3 CreateUIPosition(Vector3 aPos)
	{
		Camera camera = BelmeZa.MonoSingleton<CombatManager>.Instance.GetCamera;
		Vector3 pos = Vector3.zero;
		// If the combat camera is null, the marker is placed at the world origin.
		if (camera != null)
		{
			Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(camera, aPos);
			// Depth 1 places the marker one unit in front of the HUD camera at the same screen
			// point.
			pos = mHudCamera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1));
		}
		return pos;
	}

}
