/*
 * Runs one shop of a given type. Init resolves its ShopData asset through eShopDataMapper and
 * creates a fixed array of empty slots. RefreshShop builds fresh slots, while RefreshCurrentItems
 * keeps the existing ones. Both fill m_OrderList with one item data index per slot, chosen at
 * random among items that pass the knight unlock and blueprint stack checks, or by rarity weight
 * for the stud shop. SetupItems then initializes each slot, restores owned flags by position and
 * prices repeated items. Both lists are cleared after every refresh, and Init must run first
 * because every other method reads m_ShopData or the slot array.
 */
using System;
using System.Collections.Generic;
using BelmeZa;

using I2.Loc;

using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
///   <para> Shop object when there will access to their specifications or information </para>
/// </summary>
[Serializable]
public class Shop
{
    public EShopType                m_ShopType;

    /// <summary>
    /// Item data index per slot, with -1 marking an empty slot; entries already present when a
    /// refresh starts are used instead of a random order.
    /// </summary>
    public List<int>                m_OrderList;
    /// <summary>
    /// Owned flag per slot position, copied onto the slots in SetupItems and cleared after each
    /// refresh.
    /// </summary>
    public List<bool>               m_OwnedList;

    public bool                     m_HaveNewInventory = false; //for daily refresh

    private ShopData                m_ShopData;

    /// <summary> The current shop item order index. </summary>
    private ShopItem[]              m_CurrentShopItem = null;

    /// <summary>
    /// Recomputed for each random order: true when fewer than MINIMUM_ITEMS_ALLOW_FOR_DUPLICATE
    /// distinct items remain buyable, so with 3 distinct items a single item may fill several
    /// slots.
    /// </summary>
    private bool                    m_AllowDuplicateItems = false;

    private const int               MINIMUM_ITEMS_ALLOW_FOR_DUPLICATE = 4;

    /// <summary>
    /// Only resolves the data and builds empty slots; no item is picked until RefreshShop or
    /// RefreshCurrentItems runs.
    /// </summary>
    public void Init(EShopType aShopType)
    {
        m_ShopType = aShopType;
        m_HaveNewInventory = false;
        m_OrderList = new List<int>();
        m_OwnedList = new List<bool>();
        RData _ShopData = eShopDataMapper.GetValue(m_ShopType);
        // Later methods cast this to the subclass matching m_ShopType, so the mapped asset has to
        // be that type.
        m_ShopData = _ShopData.target as ShopData;
        InitializeCurrentItemList();
    }

    public void RefreshShop()
    {
        // New slot objects replace the old ones, dropping their data and owned flags, so the
        // refresh below has no current items to keep.
        InitializeCurrentItemList();
        RefreshShopItems();
    }

    public void RefreshCurrentItems()
    {
        // Keeps the slot objects: owned slots keep their item, blueprint slots keep theirs while
        // it still passes validation, stud slots keep theirs as is, and empty slots get a new
        // pick.
        RefreshShopItems(true);
    }

    /// <summary>
    /// Reset current item before to allow shop to be refresh.
    /// Id do not do this, it will not refresh because of some condition
    /// </summary>
    public void ResetItems(){

      for (int i = 0; i < m_CurrentShopItem.Length; i++)
      {
        if (m_CurrentShopItem[i] != null)
        {
          m_CurrentShopItem[i].m_ShopItemData = null;
        }
      }
    }

    private void RefreshShopItems(bool aRefreshCurrentItems = false){

        ShopItemData[] _ShopItemDataArray = GetShopItemDatasByType(m_ShopType);

        // Null only for a shop type with no item data case, which returns before the slots or
        // lists are touched.
        if (_ShopItemDataArray == null)
        {
            return;
        }

        // An order list filled before this call is used as given; otherwise a new one is drawn.
        if (m_OrderList.Count == 0)
        {
            SetShopItemOrder(_ShopItemDataArray, aRefreshCurrentItems);
        }

        SetupItems(_ShopItemDataArray, m_OrderList);

        // With both lists cleared, the next refresh draws a new order and no owned flags carry
        // over unless they are set again.
        m_OwnedList.Clear();
        m_OrderList.Clear();
    }

    /// <summary>
    /// Sets the shop item order.
    /// </summary>
    private void SetShopItemOrder(ShopItemData[] aShopItemArray, bool aRefreshCurrentItems = false){

        // One index is drawn per slot, so the slot count bounds the length of the order list.
        int _ShopItemCount = m_CurrentShopItem.Length;
        int _DataItemCount = aShopItemArray.Length;

        //Create new order list...
        m_OrderList = new List<int>();
        SetRandomOrder(_DataItemCount, _ShopItemCount, aRefreshCurrentItems);
    }

    private void SetRandomOrder(int aItemDataCount, int aItemCount, bool aRefreshCurrentItems = false)
    {

      // Counted while m_OrderList is still empty, so no earlier picks are weighed against stack
      // limits yet.
      int _DistinctItemCount = GetDistinctItemCount();
      m_AllowDuplicateItems = _DistinctItemCount < MINIMUM_ITEMS_ALLOW_FOR_DUPLICATE;

      List<int> _ValidItemsIndex = new List<int>();
      ShopItemData[] _AllDatas = GetShopItemDatasByType(m_ShopType);

      // Every data index starts as a candidate; candidates are removed when they fail the checks
      // or, without duplicates, once they are chosen.
      for (int i = 0; i < _AllDatas.Length; i++) { _ValidItemsIndex.Add(i); }

      // When fewer valid items exist than slots, the order list comes out shorter and later slots
      // get no data; when refreshing the current items, a slot left without one gets -1 so the
      // later slots keep their place.
      for (int i = 0; i < aItemCount; i++)
      {
        int _IndexToCheck = -1;
        if (aRefreshCurrentItems)
        {
          // In refresh mode the slot's current data index becomes the preferred candidate; a slot
          // with no data starts from -1 and gets a random pick.
          ShopItemData _CurrentShopIndex = m_CurrentShopItem[i].m_ShopItemData;
          _IndexToCheck = _CurrentShopIndex == null ? -1 : _CurrentShopIndex.m_ItemIndex;
          if (m_CurrentShopItem[i].m_Owned == true)
          {
            // Owned slots keep their index, even -1, without revalidation, and it still counts
            // toward later stack checks through m_OrderList.
            m_OrderList.Add(_IndexToCheck);
            continue;
          }
        }

        int _RandomIndex = GetValidItemIndex(_AllDatas, _ValidItemsIndex, _IndexToCheck);
        if (_RandomIndex != -1 || aRefreshCurrentItems)
        {
          m_OrderList.Add(_RandomIndex); //if random index is valid add to list, or keep the slot empty when refreshing...
        }

      }
    }

    /// <summary>
    /// For blueprint shops, returns an index that passes IsValidIndex, or -1 once no candidates
    /// remain. The preferred index is tried first, so a current item that is still valid keeps its
    /// slot. An invalid pick is removed and the draw repeats with no preferred index, so each retry
    /// shrinks the list and the recursion ends.
    /// </summary>
    private int GetValidItemIndex(ShopItemData[] aData, List<int> aValidIndex, int aIndexToCheck = -1)
    {
      if (aValidIndex.Count == 0)
      {
        return -1;
      }

      int _RandomItem = aIndexToCheck;
      if (m_ShopType != EShopType.StudShop)
      {
        if (_RandomItem == -1)
        {
          _RandomItem = aValidIndex[Random.Range(0, aValidIndex.Count)]; //random
        }        

        if (!IsValidIndex(_RandomItem, aData)) //Is random valid
        {
          aValidIndex.Remove(_RandomItem); //Remove if not a valid item
          return GetValidItemIndex(aData, aValidIndex); //get new random
        }

        if (!m_AllowDuplicateItems) //Is item is valid and has no duplicate
        {
          aValidIndex.Remove(_RandomItem); //remove from valid item list                              
        }
      }
      else 
      {
        // The stud shop skips the unlock and stack checks, and it never repeats an item within one
        // order because the pick is always removed.
        _RandomItem = GetRandomItemByWeight(aValidIndex, aIndexToCheck);
        aValidIndex.Remove(_RandomItem);
      }

      return _RandomItem;
    }

    /// <summary>
    /// Walks the weights in array order, summing them against a roll from 0 to 99. It stops at the
    /// first entry whose position is still a candidate and whose running sum exceeds the roll, and
    /// that position is used as the item index. With weights 50, 30, 15, 5, a roll of 60 passes 50,
    /// reaches 80 at index 1 and returns 1. A preferred index is returned unchanged.
    /// </summary>
    private int GetRandomItemByWeight(List<int> aValidIndex, int aIndexToCheck = -1)
    {
      if (aIndexToCheck != -1)
      {
        return aIndexToCheck;
      }

      StudsShopData _StudsShopData = (StudsShopData)m_ShopData;
      int _WeightFrequency = 0;
      int _RandomIndex = Random.Range(0, 100);
      int _IndexValue = 0;

      int _DistributionValue = _StudsShopData.m_StudsWeight.Length - 1; //amount of rarities - 1
      for (_IndexValue = 0; _IndexValue < _StudsShopData.m_StudsWeight.Length; _IndexValue++)
      {
        _WeightFrequency += _StudsShopData.m_StudsWeight[_IndexValue].m_Weight;
        if (aValidIndex.Contains(_IndexValue) && _WeightFrequency > _RandomIndex) //First frequency higher than random number
          break;
      }

      // Stopping at or past the last weight entry switches to a uniform pick: with four weights a
      // roll of 97 first reaches 100 at index 3, which is not below 3, so a random candidate is
      // returned instead.
      if (_IndexValue >= _DistributionValue)
      {
        _IndexValue = aValidIndex[Random.Range(0, aValidIndex.Count)]; //get a valid random item out of the loop
      }

      return _IndexValue;
    }

    /// <summary>
    /// Knight unlock is checked first, then the shop-specific blueprint checks; both cast the data
    /// to BlueprintShopItemData, so the stud shop never comes through here.
    /// </summary>
    private bool IsValidIndex(int aRandomItem, ShopItemData[] aData){

        if(!IsKnightVerificationValid(aRandomItem, aData)){
            return false;
        }

        if(!IsBluePrintVerificationValidByType(aRandomItem, aData)){
            return false;
        }    
            
        return true;
    }

    private bool IsKnightVerificationValid(int aIndex, ShopItemData[] aData)
    {
        ShopItemData item = aData[aIndex];
        EKnightType _Knight = ((BlueprintShopItemData)item).m_KnightType;

        return MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(_Knight);
    }

    private bool IsBluePrintVerificationValidByType(int aIndex, ShopItemData[] aData){

        // How many slots already picked this index; it is passed as extra stack, so three earlier
        // picks count as three more owned copies.
        int _SameBlueprintFrequency = FindSameBlueprintFrequency(m_OrderList, aIndex);
        ShopItemData _ShopData = aData[aIndex];
        EKnightType _Knight = ((BlueprintShopItemData)_ShopData).m_KnightType;

        // Any other shop type, including the stud shop, counts as invalid here.
        switch(m_ShopType){
            case EShopType.KnightBlueprintShop:
              return IsValidBlueprintForKnightShop(_ShopData, _Knight, _SameBlueprintFrequency);
            case EShopType.VehicleBlueprintShop:
              return IsValidBlueprintForVehicleShop(_ShopData, _Knight, _SameBlueprintFrequency);
            case EShopType.MechBlueprintShop:
              return IsValidBlueprintForMechShop(_ShopData, _Knight, _SameBlueprintFrequency);
            default: return false;
        }
    }

    private int FindSameBlueprintFrequency(List<int> aRandomIndex, int aNewIndex){
      
      int _Frequency = 0;
      for (int i = 0; i < aRandomIndex.Count; i++)
      {
        if(aRandomIndex[i] == aNewIndex){
          _Frequency ++;
        }
      }

      return _Frequency;

    }

    /// <summary>
    /// The blueprint is found through the knight's RData array by the equipment slot's enum value.
    /// It is rejected when the owned stack plus earlier picks would be full, and otherwise
    /// LootManager's reward check decides.
    /// </summary>
    private bool IsValidBlueprintForKnightShop(ShopItemData aShopItem, EKnightType aKnight, int aSameBlueprintFrequency)
    {
        KnightShopItemData item = (KnightShopItemData)aShopItem;
        EBlueprintEquipmentSlotType _EquipmentType = item.m_EquipmentType;

        BlueprintShopDataByKnightType _ItemByKnight = MonoSingleton<ShopManager>.Instance.GetBlueprintRDataByKnightType(aKnight);
        RData _KnightItemRData = _ItemByKnight.m_KnightItemRData[(int)_EquipmentType];           
        EquipmentBlueprint _CurrentBlueprint = _KnightItemRData.target as EquipmentBlueprint;

        if (MonoSingleton<InventoryManager>.Instance.IsBlueprintStackFullWithExtra(_CurrentBlueprint, aSameBlueprintFrequency))
        {
          return false;
        }

        return MonoSingleton<LootManager>.Instance.IsValidEquipmentRewardBlueprint(_CurrentBlueprint);
    }

    private bool IsValidBlueprintForMechShop(ShopItemData aShopItem, EKnightType aKnight, int aSameBlueprintFrequency)
    {
        KnightShopItemData item = (KnightShopItemData)aShopItem;
        EBlueprintEquipmentSlotType _MechType = item.m_EquipmentType;

        // Mech blueprints come from ShopManager by knight and slot rather than from the per-knight
        // RData arrays.
        EquipmentBlueprint _MechBlueprint = MonoSingleton<ShopManager>.Instance.GetMechBluePrint(aKnight, _MechType);

        if (MonoSingleton<InventoryManager>.Instance.IsBlueprintStackFullWithExtra(_MechBlueprint, aSameBlueprintFrequency))
        {
          return false;
        }

        return MonoSingleton<LootManager>.Instance.IsValidEquipmentRewardBlueprint(_MechBlueprint);

    }

    private bool IsValidBlueprintForVehicleShop(ShopItemData aShopItem, EKnightType aKnight, int aSameBlueprintFrequency)
    {
        VehiculeData _VehicleData = MonoSingleton<VehiculeManager>.Instance.GetVehiculeDataByKnightType(aKnight);
        // A knight without vehicle data is never offered, and Aaron's vehicle parts also need the
        // Lavaland zone unlocked.
        if (_VehicleData == null || (aKnight == EKnightType.Aaron && !MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(EZone.Lavaland)))
        {
            return false;
        }

        VehicleShopItemData _Data = (VehicleShopItemData)aShopItem;
        EBlueprintVehiclePartType _Part = _Data.m_VehiclePart;

        BlueprintShopDataByKnightType _ItemByKnight = MonoSingleton<ShopManager>.Instance.GetBlueprintRDataByKnightType(aKnight);
        // Indexed by the part enum value, so the knight's vehicle array must follow that enum
        // order.
        RData _KnightItemRData = _ItemByKnight.m_VehicleItemRData[(int)_Part];
        VehicleBlueprint _CurrentBlueprint = _KnightItemRData.target as VehicleBlueprint;

        if (MonoSingleton<InventoryManager>.Instance.IsBlueprintStackFullWithExtra(_CurrentBlueprint, aSameBlueprintFrequency))
        {
          return false;
        }

        return MonoSingleton<LootManager>.Instance.IsValidVehicleRewardBlueprint(_CurrentBlueprint);
    }

    ///<summary> Gets A valid item list </summary>
    public ShopItem[] GetCurrentShopItems()
    {
      return m_CurrentShopItem;
    }

    /// <summary>
    /// For blueprint shops each valid item appears once per unit still buyable, so an item with 3
    /// remaining adds 3 entries and a full one adds none. The stud shop returns every data entry
    /// once, with no checks.
    /// </summary>
    public List<ShopItemData> GetValidItemsList()
    {
        List<ShopItemData> _Valid = new List<ShopItemData>();
        ShopItemData[] _AllDatas = GetShopItemDatasByType(m_ShopType);

        if (_AllDatas == null)
        {
            return new List<ShopItemData>();
        }

        if (m_ShopType == EShopType.StudShop)
        {
            for (int i = 0; i < _AllDatas.Length; i++)
            {
                _Valid.Add(_AllDatas[i]);
            }

            return _Valid;
        }

        for (int i = 0; i < _AllDatas.Length; i++)
        {
            if (IsValidIndex(i, _AllDatas)) //is valid item for this type of shop
            {

                ShopItemData _ItemData = _AllDatas[i];
                int _InventoryStackCount = 0;

                switch (m_ShopType)
                {
                    case EShopType.KnightBlueprintShop:
                        KnightShopItemData _KnightItemData = (KnightShopItemData)_ItemData;
                        _InventoryStackCount = MonoSingleton<ShopManager>.Instance.GetEquipmentBluePrint(_KnightItemData.m_KnightType, _KnightItemData.m_EquipmentType).GetStackCountRemaining(); //Count inventory items with this ID OR max able buy
                        break;
                    case EShopType.VehicleBlueprintShop:
                        VehicleShopItemData _VehicleData = (VehicleShopItemData)_ItemData;

                        _InventoryStackCount = MonoSingleton<ShopManager>.Instance.GetVehicleBluePrint(_VehicleData.m_KnightType, _VehicleData.m_VehiclePart).GetStackCountRemaining();
                        break;
                    case EShopType.MechBlueprintShop:
                        KnightShopItemData _MechData = (KnightShopItemData)_ItemData;
                        _InventoryStackCount = MonoSingleton<ShopManager>.Instance.GetMechBluePrint(_MechData.m_KnightType, _MechData.m_EquipmentType).GetStackCountRemaining();
                        break;
                }

                for (int j = 0; j < _InventoryStackCount; j++)
                {
                    _Valid.Add(_ItemData);
                }
            }
        }

        return _Valid;
    }

    /// <summary>
    /// Counts buyable units, not distinct items.
    /// </summary>
    public int GetItemCountRemainingInShop()
    {
        List<ShopItemData> _List = GetValidItemsList();
        return _List != null ? _List.Count : 0;
    }

    /// <summary>
    /// Distinct m_ItemIndex values among the buyable units, so items with nothing left to buy are
    /// not counted.
    /// </summary>
    private int GetDistinctItemCount()
    {

        List<ShopItemData> _List = GetValidItemsList();
        List<int> _DistinctItems = new List<int>();

        for (int i = 0; i < _List.Count; i++)
        {
            ShopItemData _Item = _List[i];
            if (!_DistinctItems.Contains(_Item.m_ItemIndex))
            {
                _DistinctItems.Add(_Item.m_ItemIndex);
            }
        }

        return _DistinctItems.Count;
    }

    /// <summary>
    /// Setup the shop item.
    /// </summary>
    /// <param name="aShopItemDataArray">A item data array.</param>
    /// <param name="listIndexed">Indices of the item data to show.</param>
    private void SetupItems(ShopItemData[] aShopItemDataArray, List<int> listIndexed){
        // Per distinct item, how many slots have shown it so far; sized to the order length, which
        // is never less than the number of distinct items in it.
        List<int> _ListPriceRuleUp = new List<int>();

        for (int i = 0; i < listIndexed.Count; i++)
        {
            _ListPriceRuleUp.Add(0);
        }

        List<ShopItemData> _ItemDataList = new List<ShopItemData>();
        // Clearing every slot first leaves slots that are skipped below, or that lie past the end
        // of the order list, empty for GetShopItemWithIndex.
        ResetItems();

        for (int i = 0; i < listIndexed.Count; i++)
        {
            if (listIndexed[i] == -1)
            {
                continue;
            }

            ShopItemData _ItemData = aShopItemDataArray[listIndexed[i]];
            ShopItem _Item = m_CurrentShopItem[i];
            _Item.Init(_ItemData, m_ShopData);

            // Owned flags map by slot position, and only when the list reaches that slot.
            if (i < m_OwnedList.Count)
            {
                _Item.m_Owned = m_OwnedList[i];
            }
                
            if (!_ItemDataList.Contains(_ItemData))
            {
                _ItemDataList.Add(_ItemData);
            }

            // Position of this data in first-seen order, used to count its repeats.
            int _Index = _ItemDataList.IndexOf(_ItemData);
            int _RuleUpIndex = 0;
            switch (m_ShopType)
            {
                case EShopType.VehicleBlueprintShop:
                    VehicleShopItemData _VehicleItemData = (VehicleShopItemData)_ItemData; 
                    var _VehiculeProgression = ProgressionManager.GarageProgressionManager.GetVehiculeProgressionByKnight(_VehicleItemData.m_KnightType);

                    if (_VehiculeProgression != null) 
                    {
                        // Vehicle prices also step up by the knight's vehicle level plus the owned
                        // blueprints of this item.
                        _RuleUpIndex = _VehiculeProgression.GetVehicleLevel();
                        _RuleUpIndex += ((VehicleShopItem)_Item).GetBluePrintOwnedCount();
                    }
                    break;
            }

            // The price rank is the repeat count plus the vehicle offset: in a non-vehicle shop,
            // the same data in slots 0 and 2 gets rank 0 and then rank 1.
            _Item.SetPrice(_ListPriceRuleUp[_Index] + _RuleUpIndex);
            _ListPriceRuleUp[_Index] += 1;
        }
    }

    public string GetTitleID(){
        return LocalizationManager.GetTermTranslation(m_ShopData.m_ShopTitle, false, 0);
    }

    public int GetRefreshPrice()
    {
       return m_ShopData.m_RefreshCost;
    }

    public bool IsShopOfType(EShopType aShopType){
        return m_ShopType == aShopType;
    }

    private void InitializeCurrentItemList(){

        switch (m_ShopType)
        {
            // The slot class follows the shop type and the slot count comes from
            // m_MaximumShopItems; any other type keeps the current array.
            case EShopType.KnightBlueprintShop:  m_CurrentShopItem = InitializeArray<KnightShopItem>(m_ShopData.m_MaximumShopItems); break;
            case EShopType.VehicleBlueprintShop: m_CurrentShopItem = InitializeArray<VehicleShopItem>(m_ShopData.m_MaximumShopItems); break;
            case EShopType.StudShop: m_CurrentShopItem = InitializeArray<StudsShopItem>(m_ShopData.m_MaximumShopItems); break;
            case EShopType.MechBlueprintShop: m_CurrentShopItem = InitializeArray<MechShopItem>(m_ShopData.m_MaximumShopItems); break;
        }
    }

    private T[] InitializeArray<T>(int length) where T : new()
    {
        T[] array = new T[length];
        for (int i = 0; i < length; ++i)
        {
            array[i] = new T();
        }

        return array;
    }

    public ShopItem GetShopItemWithIndex(int aIndex)
    {
        // Indices past the end, and slots with no data, give null.
        if(aIndex > m_CurrentShopItem.Length - 1)
        {
            return null;
        }

        return m_CurrentShopItem[aIndex].m_ShopItemData == null ? null : m_CurrentShopItem[aIndex];
    }

    private ShopItemData[] GetShopItemDatasByType(EShopType aShopType)
    {
        switch (aShopType)
        {
            case EShopType.KnightBlueprintShop:
                return GetShopItemDatas(((KnightShopData)m_ShopData).m_KnightShopItemDatas);
            case EShopType.VehicleBlueprintShop:
                return GetShopItemDatas(((VehicleShopData)m_ShopData).m_VehicleShopItemData);
            case EShopType.StudShop:
                return GetShopItemDatas(((StudsShopData)m_ShopData).m_StudsShopItemData);
            case EShopType.MechBlueprintShop:
                return GetShopItemDatas(((MechShopData)m_ShopData).m_MechShopItemData);
            default:
                return null;
        }
    }

    /// <summary>
    /// Copies the typed entries into a new base-typed array; the as cast leaves null for any entry
    /// that is not a ShopItemData.
    /// </summary>
    private ShopItemData[] GetShopItemDatas<T>(T[] childList)
    {
        ShopItemData[] returnArray = new ShopItemData[childList.Length];

        for (int i = 0; i < returnArray.Length; i++)
        {
            ShopItemData _Data = childList[i] as ShopItemData;
            returnArray[i] = _Data;
        }

        return returnArray;
    }
}
