/// <summary>
/// Enum untuk flow pemakaian icon notif di page
/// </summary>
public enum ENotifIconStep
{
  None = -1,
  /// <summary>
  /// Implicit values start at 0, so WorldMapFortrex is 0 and GarageBtn is 1.
  /// </summary>
  WorldMapFortrex,      // World map point of fortrex
  GarageBtn,            // garage button in fortrex

  // Equipement page
  KnightEquipementBtn = 2,          // button in fortrex
  /// <summary>
  /// Each hero has one arrow followed by four slot icons, so a hero's arrow is five values after
  /// the previous hero's arrow.
  /// </summary>
  KnightEquipmentArrowClay,         // arrow on clay's side
  KnightEquipmentClayHelmet,        // new icon on clay's helmet grid
  KnightEquipmentClayChest,         // new icon on clay's chest grid
  KnightEquipmentClayPants,         // new icon on clay's pants grid
  KnightEquipmentClayWeapon,        // new icon on clay's weapon grid
  KnightEquipmentArrowAaron,        // arrow on aaron's side
  KnightEquipmentAaronHelmet,       // new icon on aaron's helmet grid
  KnightEquipmentAaronChest,        // new icon on aaron's chest grid
  KnightEquipmentAaronPants,        // new icon on aaron's pants grid
  KnightEquipmentAaronWeapon,       // new icon on aaron's weapon grid
  KnightEquipmentArrowAxl,          // arrow on axl's side
  KnightEquipmentAxlHelmet,         // new icon on axl's helmet grid
  KnightEquipmentAxlChest,          // new icon on axl's chest grid
  KnightEquipmentAxlPants,          // new icon on axl's pants grid
  KnightEquipmentAxlWeapon,         // new icon on axl's weapon grid
  KnightEquipmentArrowMacy,         // arrow on macy's side
  KnightEquipmentMacyHelmet,        // new icon on macy's helmet grid
  KnightEquipmentMacyChest,         // new icon on macy's chest grid
  KnightEquipmentMacyPants,         // new icon on macy's pants grid
  KnightEquipmentMacyWeapon,        // new icon on macy's weapon grid
  KnightEquipmentArrowLance,        // arrow on lance's side
  KnightEquipmentLanceHelmet,       // new icon on lance's helmet grid
  KnightEquipmentLanceChest,        // new icon on lance's chest grid
  KnightEquipmentLancePants,        // new icon on lance's pants grid
  KnightEquipmentLanceWeapon,       // new icon on lance's weapon grid

  // Garage page
  GarageArrowClay,         // arrow on clay's side
  /// <summary>
  /// Each hero has one arrow followed by three part icons, giving 20 entries from 27 to 46.
  /// </summary>
  GarageClayTopPart,          // new icon on clay's top (head) part
  GarageClayMiddlePart,       // new icon on clay's middle (chest) part
  GarageClayDownPart,         // new icon on clay's down (legs) part
  GarageArrowAaron,        // arrow on aaron's side
  GarageAaronTopPart,         // new icon on aaron's top (head) part
  GarageAaronMiddlePart,      // new icon on aaron's middle (chest) part
  GarageAaronDownPart,        // new icon on aaron's down (legs) part
  GarageArrowAxl,          // arrow on axl's side
  GarageAxlTopPart,           // new icon on axl's top (head) part
  GarageAxlMiddlePart,        // new icon on axl's middle (chest) part
  GarageAxlDownPart,          // new icon on axl's down (legs) part
  GarageArrowMacy,         // arrow on macy's side
  GarageMacyTopPart,          // new icon on macy's top (head) part
  GarageMacyMiddlePart,       // new icon on macy's middle (chest) part
  GarageMacyDownPart,         // new icon on macy's down (legs) part
  GarageArrowLance,        // arrow on lance's side
  GarageLanceTopPart,         // new icon on lance's top (head) part
  GarageLanceMiddlePart,      // new icon on lance's middle (chest) part
  GarageLanceDownPart,        // new icon on lance's down (legs) part

  // Crafting page
  CraftingBtn,             // crafting button in fortrex
  CraftingRedGemBtn,       // new icon on red gem toggle
  CraftingGreenGemBtn,     // new icon on green gem toggle
  CraftingBlueGemBtn,      // new icon on blue gem toggle
  CraftingWhiteGemBtn,     // new icon on white gem toggle
  CraftingYellowGemBtn,    // new icon on yellow gem toggle
  /// <summary>
  /// Grids go colour by colour with five tiers each, so a colour's tier 1 sits five values after
  /// the previous colour's tier 1.
  /// </summary>
  CraftingRedGemT1Btn,     // new icon on Red Gem Tier1 Grid
  CraftingRedGemT2Btn,     // new icon on Red Gem Tier2 Grid
  CraftingRedGemT3Btn,     // new icon on Red Gem Tier3 Grid
  CraftingRedGemT4Btn,     // new icon on Red Gem Tier4 Grid
  CraftingRedGemT5Btn,     // new icon on Red Gem Tier5 Grid
  CraftingGreenGemT1Btn,   // new icon on Green Gem Tier1 Grid
  CraftingGreenGemT2Btn,   // new icon on Green Gem Tier2 Grid
  CraftingGreenGemT3Btn,   // new icon on Green Gem Tier3 Grid
  CraftingGreenGemT4Btn,   // new icon on Green Gem Tier4 Grid
  CraftingGreenGemT5Btn,   // new icon on Green Gem Tier5 Grid
  CraftingBlueGemT1Btn,    // new icon on Blue Gem Tier1 Grid
  CraftingBlueGemT2Btn,    // new icon on Blue Gem Tier2 Grid
  CraftingBlueGemT3Btn,    // new icon on Blue Gem Tier3 Grid
  CraftingBlueGemT4Btn,    // new icon on Blue Gem Tier4 Grid
  CraftingBlueGemT5Btn,    // new icon on Blue Gem Tier5 Grid
  CraftingWhiteGemT1Btn,   // new icon on White Gem Tier1 Grid
  CraftingWhiteGemT2Btn,   // new icon on White Gem Tier2 Grid
  CraftingWhiteGemT3Btn,   // new icon on White Gem Tier3 Grid
  CraftingWhiteGemT4Btn,   // new icon on White Gem Tier4 Grid
  CraftingWhiteGemT5Btn,   // new icon on White Gem Tier5 Grid
  CraftingYellowGemT1Btn,  // new icon on Yellow Gem Tier1 Grid
  CraftingYellowGemT2Btn,  // new icon on Yellow Gem Tier2 Grid
  CraftingYellowGemT3Btn,  // new icon on Yellow Gem Tier3 Grid
  CraftingYellowGemT4Btn,  // new icon on Yellow Gem Tier4 Grid
  CraftingYellowGemT5Btn,  // new icon on Yellow Gem Tier5 Grid

  // Mech Equipement Page
  MechEquipementBtn = 200,         // button in garage page and mech page
  /// <summary>
  /// Each hero has an arrow and then weapon, arms, legs and torso, giving 201 to 225.
  /// </summary>
  MechEquipmentArrowClay,         // arrow on clay's side
  MechEquipmentClayWeapon,  // new icon on clay's weapon grid
  MechEquipmentClayArms,    // new icon on clay's arms grid
  MechEquipmentClayLegs,    // new icon on clay's legs grid
  MechEquipmentClayTorso,   // new icon on clay's torso grid
  MechEquipmentArrowAaron,        // arrow on aaron's side
  MechEquipmentAaronWeapon,       // new icon on aaron's weapon grid
  MechEquipmentAaronArms,         // new icon on aaron's arms grid
  MechEquipmentAaronLegs,         // new icon on aaron's legs grid
  MechEquipmentAaronTorso,        // new icon on aaron's torso grid
  MechEquipmentArrowAxl,          // arrow on axl's side
  MechEquipmentAxlWeapon,         // new icon on axl's weapon grid
  MechEquipmentAxlArms,           // new icon on axl's arms grid
  MechEquipmentAxlLegs,           // new icon on axl's legs grid
  MechEquipmentAxlTorso,          // new icon on axl's torso grid
  MechEquipmentArrowMacy,         // arrow on macy's side
  MechEquipmentMacyWeapon,  // new icon on macy's weapon grid
  MechEquipmentMacyArms,    // new icon on macy's arms grid
  MechEquipmentMacyLegs,    // new icon on macy's legs grid
  MechEquipmentMacyTorso,   // new icon on macy's torso grid
  MechEquipmentArrowLance,        // arrow on lance's side
  MechEquipmentLanceWeapon,       // new icon on lance's weapon grid
  MechEquipmentLanceArms,         // new icon on lance's arms grid
  MechEquipmentLanceLegs,         // new icon on lance's legs grid
  MechEquipmentLanceTorso,        // new icon on lance's torso grid

  // Power Collection Page
  PowerCollectionBtn,           // button in garage page and mech page
  PowerCollection,              // collection archive icon in power collection page
  ClickComboSaved,              // icon in power collection making powercombo page
  ClickMerlokCombo,            // icon in power collection making powercombo page
  /// <summary>
  /// Count is 230, one past the last entry, not the number of entries, because of the jump to 200.
  /// </summary>
  Count,
}
