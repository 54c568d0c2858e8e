/*
 * Rolls blueprint rewards for a chest by drawing one random value and testing it against
 * per-rarity chance thresholds. Because a single draw is compared with all three chances, one low
 * roll can grant several blueprint kinds at once. With chances 0.6, 0.3 and 0.1, a roll of 0.25
 * gives one bronze and one silver blueprint.
 */
using UnityEngine;


public class ChestRarityDropTable : ScriptableObject, ICsvImporter
{
    [Header("ChestDropCycle")]
    public ERarity[] m_rarityCycle;
    [Header("Blueprint Chance Per Chest Rarity")]
    public ChestRewardTables[] m_BlueprintRewardsPerChest;

    public BlueprintChestReward GetChestReward(ERarity aRarity)
    {
        BlueprintChestReward rewards=new BlueprintChestReward();

        // Unity's float Random.Range includes both ends here, so a chance of 1 always passes and a
        // chance of 0 passes only on an exact 0 roll.
        float value = Random.Range(0f,1f);

        // m_BlueprintRewardsPerChest is indexed by the rarity's int value, so its entries must be
        // ordered to match ERarity rather than looked up by m_ChestRarity.
        if (value <= m_BlueprintRewardsPerChest[(int)aRarity].chanceOfBronzeBlueprint)
        {
            rewards.BronzeBlueprintsReward++;
        }
        if (value <= m_BlueprintRewardsPerChest[(int)aRarity].chanceOfSilverBlueprint)
        {
            rewards.SilverBlueprintsReward++;
        }
        if (value <= m_BlueprintRewardsPerChest[(int)aRarity].chanceOfGoldBlueprint)
        {
            rewards.GoldBlueprintsReward++;
        }

        return rewards;
    }
}
[System.Serializable]
public class ChestRewardTables
{
    public ERarity m_ChestRarity;
    [Range(0, 1)]
    public float chanceOfBronzeBlueprint;
    [Range(0, 1)]
    public float chanceOfSilverBlueprint;
    [Range(0, 1)]
    public float chanceOfGoldBlueprint;
}
[System.Serializable]
public class BlueprintChestReward
{
    [ReadOnly]
    public int BronzeBlueprintsReward;
    public int SilverBlueprintsReward;
    public int GoldBlueprintsReward;
}
