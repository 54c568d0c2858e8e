/*
 * Bundles a parent GameObject and a cube state, with subclasses that add a mission, a touch point,
 * a shop cube or an end-game video cube. ShowConfirmStack holds one such payload beside a show
 * flag and exposes it through getters. The shared getters read the base fields directly. Each
 * typed getter downcasts the payload and yields null when it holds a different subclass.
 */
using BelmeZa;
using UnityEngine;

public class ShowConfirmData
{
    public GameObject m_Parent;
    public ECombatCubeState m_CubeState;

    /// <summary>
    /// When no state is passed, the payload records STATE_ACTIVE; every subclass constructor uses
    /// the same default.
    /// </summary>
    public ShowConfirmData(GameObject aParent, ECombatCubeState aCombatCubeState = ECombatCubeState.STATE_ACTIVE)
    {
        m_Parent = aParent;
        m_CubeState = aCombatCubeState;
    }
}

public class MissionConfirmData : ShowConfirmData
{
    public MissionData m_FightData;

    public MissionConfirmData(GameObject aParent, MissionData aFightData, ECombatCubeState aCombatCubeState = ECombatCubeState.STATE_ACTIVE) :
        base(aParent, aCombatCubeState)
    {
        m_FightData = aFightData;
    }

    /// <summary>
    /// Chains without a state argument, so a payload built this way always gets STATE_ACTIVE.
    /// </summary>
    public MissionConfirmData(CombatCube aCombatCube) :
        this(aCombatCube.gameObject, aCombatCube.FightData)
    {
        
    }

    /// <summary>
    /// Repoints the payload at another cube by replacing the fight data and parent, but keeps the
    /// earlier m_CubeState.
    /// </summary>
    public void UpdateData(CombatCube aCombatCube)
    {
        m_FightData = aCombatCube.FightData;
        m_Parent = aCombatCube.gameObject;
    }
}

public class TouchPointConfirmData : ShowConfirmData
{
    public TouchPointCube m_TouchPointCube;

    public TouchPointConfirmData(GameObject aParent, TouchPointCube aTouchPoint, ECombatCubeState aCombatCubeState = ECombatCubeState.STATE_ACTIVE) :
        base(aParent, aCombatCubeState)
    {
        m_TouchPointCube = aTouchPoint;
    }
}

public class ShopConfirmData : ShowConfirmData
{
    public ShopCube m_ShopCube;

    public ShopConfirmData(GameObject aParent, ShopCube aShopCube, ECombatCubeState aCombatCubeState = ECombatCubeState.STATE_ACTIVE) :
        base(aParent, aCombatCubeState)
    {
        m_ShopCube = aShopCube;
    }
}

public class EndGameVideoConfirmData : ShowConfirmData
{
    public EndGameVideoCude m_EndGameVideoCude;

    public EndGameVideoConfirmData(GameObject aParent, EndGameVideoCude aEndGameVideoCude,
        ECombatCubeState aCombatCubeState = ECombatCubeState.STATE_ACTIVE) :
        base(aParent, aCombatCubeState)
    {
        m_EndGameVideoCude = aEndGameVideoCude;
    }
}

public class ShowConfirmStack
{
    public bool m_Show;
    /// <summary>
    /// Can hold any ShowConfirmData subclass; its runtime type decides which typed getter below
    /// returns a value.
    /// </summary>
    public ShowConfirmData m_Data;

    /// <summary>
    /// Reads through m_Data without a check, so m_Data must be set before this or CubeState is
    /// used.
    /// </summary>
    public GameObject Parent
    {
        get { return m_Data.m_Parent; }
    }

    public ECombatCubeState CubeState
    {
        get { return m_Data.m_CubeState; }
    }

    public MissionData FightData
    {
        get
        {
            // The as-cast gives null both for a different subclass and for a null m_Data, so this
            // getter returns null instead of throwing; the typed getters below follow the same
            // pattern.
            MissionConfirmData tMissionconfirmData = m_Data as MissionConfirmData;
            if (tMissionconfirmData == null)
            {
                return null;
            }
            return tMissionconfirmData.m_FightData;
        }
    }
    
    public TouchPointCube TouchPointCube
    {
        get
        {
            TouchPointConfirmData tTouchPointConfirmData = m_Data as TouchPointConfirmData;
            if (tTouchPointConfirmData == null)
            {
                return null;
            }
            return tTouchPointConfirmData.m_TouchPointCube;
        }
    }
    
    public ShopCube ShopCube
    {
        get
        {
            ShopConfirmData tShopConfirmData = m_Data as ShopConfirmData;
            if (tShopConfirmData == null)
            {
                return null;
            }
            return tShopConfirmData.m_ShopCube;
        }
    }
    
    public EndGameVideoCude EndGameVideoCude
    {
        get
        {
            EndGameVideoConfirmData tEndGameVideoConfirmData = m_Data as EndGameVideoConfirmData;
            if (tEndGameVideoConfirmData == null)
            {
                return null;
            }
            return tEndGameVideoConfirmData.m_EndGameVideoCude;
        }
    }
}
