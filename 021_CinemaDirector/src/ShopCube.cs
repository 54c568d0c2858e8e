/*
 * Confirm node for a shop: Init sets its type, zone, exclamation object and shop data and shows
 * the matching mesh, and Update does nothing before it. Each frame it lights an aura near the
 * Fortrex, syncs the exclamation with the shop's new-inventory flag, then runs the base confirm
 * state machine.
 */
using UnityEngine;

using BelmeZa;

public class ShopCube : ConfirmCube
{
    public EShopType m_ShopType;
    public EZone m_ZoneType;
    public MinimapIcon m_MiniMapIcon;
    public GameObject[] m_ShopMeshByType;
    public GameObject m_Exclamation;
    public GameObject m_Building;
    public GameObject m_Aura;
    public GameObject m_Node;

    private bool m_IsInitialized = false;
    private Shop m_ShopData;

    private ShopConfirmData m_ShopConfirmData;

    /// <summary>
    /// Squared distance, so the aura lights within 20 units.
    /// </summary>
    private const float DETECTION_SQUARE_DISTANCE_LIGHT = 400f;

    private float m_AuraTime = 0;
    private const float AURA_FADE_TIME_MAX = 3f;
    private bool m_ActiveAuraParticles = false;

    public void Init(EShopType aShopType, EZone aZoneType, GameObject aExclamation)
    {
        m_ShopType = aShopType;
        m_ZoneType = aZoneType;
        m_Exclamation = aExclamation;
        m_ShopData = MonoSingleton<ShopManager>.Instance.GetShopWithType(m_ShopType);

        //Activate the mesh of this shop
        m_ShopMeshByType[(int)aShopType].SetActive(true);

        m_IsInitialized = true;
    }

    protected override void Update()
    {
        if (!m_IsInitialized)
            return;

        Vector3 fortrexPos = MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform.position;
        float squareDistance = Vector3.SqrMagnitude(fortrexPos - transform.position);

        UpdateLight(squareDistance);

        if (m_Exclamation.activeSelf != m_ShopData.m_HaveNewInventory)
        {
            m_Exclamation.SetActive(m_ShopData.m_HaveNewInventory);
        }

        base.Update();
    }

    protected override bool CanUpdateConfirmCube()
    {
        return gameObject.activeSelf && MonoSingleton<WorldMapManager>.Instance.m_Fortrex != null;
    }

    protected override void ShowScreen()
    {
        base.ShowScreen();

        if (m_ShopConfirmData == null)
        {
            // Built once with m_Node rather than the cube itself, and reused when hiding.
            m_ShopConfirmData = new ShopConfirmData(m_Node, this, ECombatCubeState.STATE_ACTIVE);
        }

        MonoSingleton<WorldMapManager>.Instance.ShowConfirm(true, m_ShopConfirmData);
    }

    protected override void HideScreen()
    {
        MonoSingleton<WorldMapManager>.Instance.ShowConfirm(false, m_ShopConfirmData);
    }

    /// <summary>
    /// Inside 20 units the aura plays once per approach. Outside, while the aura is still active,
    /// the first frame stops its emitters and starts a timer, and after 3 more seconds the aura is
    /// switched off; leaving at t=0 deactivates it just after t=3.
    /// </summary>
    private void UpdateLight(float aSquareDistance)
    {
        if(aSquareDistance < DETECTION_SQUARE_DISTANCE_LIGHT)
        {
            if (!m_ActiveAuraParticles)
            {
                m_ActiveAuraParticles = true;
                MonoSingleton<FXManager>.Instance.PlayParticleEmitters(m_Aura);
                m_Aura.SetActive(true);
            }
        }
        else if (m_Aura.activeInHierarchy)
        {
            if (m_ActiveAuraParticles)
            {
                m_ActiveAuraParticles = false;
                MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_Aura, false);
                m_AuraTime = 0;
            }

            m_AuraTime += Time.deltaTime;

            if (m_AuraTime > AURA_FADE_TIME_MAX)
            {
                m_Aura.SetActive(false);
            }
        }
    }
}
