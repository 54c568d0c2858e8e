/*
 * A confirmation popup pinned on screen next to a world object. InitInfos takes the parent object
 * and shop cube from a ShowConfirmStack, sets the icon for the cube's shop type and caches sizes.
 * Update then moves the screen camera each frame to follow the parent. Confirming opens the shop
 * screen, creating it once through a transition and caching it on WorldMapManager, or reusing the
 * cached one.
 */
using System.Collections;
using UnityEngine;

public class ShopConfirm : BelmeZa.UIScreen 
{
	public ImageIgloo m_ShopIcon;

	private ShopCube m_ShopCube;

	private Camera m_ScreenCamera;

	private string[] m_ImageNameByType = new string[] { "Armor", "Vehicle", "Stud", "Mech" };
	private const string SHOP_FORMAT = "UI_ICO_MM{0}Shop_Ui";

	#region UIScreen

	private Camera		m_MainCamera = null;
	private GameObject	m_Parent = null;
	
	[Header("Offset from 0.0 to 1.0")]
	public Vector2		m_Offset = new Vector2( 0.0f, 0.0f );

	private Vector2		m_SizeDelta;
	private Vector2		m_HalfDelta;

	public override void InitInfos(object a_Infos)
	{
		ShowConfirmStack stack = a_Infos as ShowConfirmStack;
        // The stack's m_Data must be a ShopConfirmData, or this cast throws.
        ShopConfirmData data = (ShopConfirmData)stack.m_Data;

		m_Parent = data.m_Parent;
        m_ShopCube = data.m_ShopCube;

		m_MainCamera	= Camera.main;
		m_ScreenCamera	= m_ScreenCameras[0];
		m_SizeDelta		= gameObject.GetComponent< RectTransform >().sizeDelta;
		m_HalfDelta		= new Vector2( m_SizeDelta.x / 2.0f, m_SizeDelta.y / 2.0f );
        
		SetImage();

		base.InitInfos(a_Infos);
	}

    private void SetImage()
    {
        // The integer value of the shop type indexes m_ImageNameByType, so it must be 0 to 3. For
        // example, a value of 1 inserts "Vehicle" into SHOP_FORMAT.
        string imageName = string.Format(SHOP_FORMAT, m_ImageNameByType[(int)m_ShopCube.m_ShopType]);
        
        m_ShopIcon.ChangeSprite(imageName);
    }

	private void Update()
	{
		// Until InitInfos sets the parent, or while there is no main camera, each frame only
		// retries Camera.main.
		if ( m_MainCamera == null || m_Parent == null )
		{
			m_MainCamera = Camera.main;

			return;
		}

		Vector3 viewPort = m_MainCamera.WorldToViewportPoint( m_Parent.transform.position );

		viewPort = new Vector3( viewPort.x + m_Offset.x, viewPort.y + m_Offset.y, viewPort.z );

		// The camera moves opposite to the target's offset from the viewport center. Example: with
		// width 1000 and viewport x 0.75, x = -(750 - 500) = -250.
		Vector3 targetPos = new Vector3( -( viewPort.x * m_SizeDelta.x - m_HalfDelta.x ),
										 -( viewPort.y * m_SizeDelta.y - m_HalfDelta.y ),
										   m_ScreenCamera.transform.localPosition.z );

		m_ScreenCamera.transform.localPosition = targetPos;
	}
    #endregion
    
    #region Event
	public void OnConfirmClick()
    {
        StartCoroutine(InternalShowShopScreen());
    }

    private IEnumerator InternalShowShopScreen()
    {
        if (WorldMapManager.Instance.m_ShopScreen == null)
        {
            yield return UnityScreenManagerGame.Instance.ShowTransitionScreen();
            
            var shopUiScreen = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.ShopUIScreen);
            yield return shopUiScreen.coroutine;

            UnityScreenManagerGame.Instance.HideTransition();

            // Because the screen is cached here, later confirms take the else branch and
            // reactivate it without a transition.
            WorldMapManager.Instance.m_ShopScreen = shopUiScreen.Value as ShopUIScreen;
            WorldMapManager.Instance.m_ShopScreen.Show(m_ShopCube.m_ShopType);
        }
        else
        {
            WorldMapManager.Instance.m_ShopScreen.gameObject.SetActive(true);
            WorldMapManager.Instance.m_ShopScreen.Show(m_ShopCube.m_ShopType);
        }
    }
    #endregion
    #region AnimCallback
    public void OnAnimationOutCallback()
    {
        if(WorldMapManager.IsInstantiated)
            WorldMapManager.Instance.RemoveConfirmFromAnim();
    }
    #endregion
}
