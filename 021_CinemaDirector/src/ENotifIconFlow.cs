/// <summary>
/// ENotifIconFlow for marking new acquired gears, shards, equipments
/// </summary>
public enum ENotifIconFlow
{
  /// <summary>
  /// None is -1, so the first real member, ClayHelmet, is 0. Equipment then runs 0 to 19 in blocks
  /// of four per character: Helmet, Chest, Pants, Weapon.
  /// </summary>
  None = -1,

  // Equipments
  ClayHelmet,
  ClayChest,
  ClayPants,
  ClayWeapon,
  AaronHelmet,
  AaronChest,
  AaronPants,
  AaronWeapon,
  AxlHelmet,
  AxlChest,
  AxlPants,
  AxlWeapon,
  MacyHelmet,
  MacyChest,
  MacyPants,
  MacyWeapon,
  LanceHelmet,
  LanceChest,
  LancePants,
  LanceWeapon,

  // Mech Car Part
  ClayCarTopPart,
  /// <summary>
  /// Car parts continue the implicit count at 20, with three slots (Top, Middle, Down) per
  /// character, so LanceCarDownPart is 34 and NewStud is 35.
  /// </summary>
  ClayCarMiddlePart,
  ClayCarDownPart,
  AaronCarTopPart,
  AaronCarMiddlePart,
  AaronCarDownPart,
  AxlCarTopPart,
  AxlCarMiddlePart,
  AxlCarDownPart,
  MacyCarTopPart,
  MacyCarMiddlePart,
  MacyCarDownPart,
  LanceCarTopPart,
  LanceCarMiddlePart,
  LanceCarDownPart,

  // Building Materials
  NewStud,

  // Gem Tier
  RedGemTier1,
  /// <summary>
  /// Gem tiers run 36 to 60 as five colors of five tiers. Tier t of the color at position c (red 0
  /// … yellow 4) is 36 + 5c + t − 1; for example, GreenGemTier3 = 36 + 5 + 2 = 43.
  /// </summary>
  RedGemTier2,
  RedGemTier3,
  RedGemTier4,
  RedGemTier5,
  GreenGemTier1,
  GreenGemTier2,
  GreenGemTier3,
  GreenGemTier4,
  GreenGemTier5,
  BlueGemTier1,
  BlueGemTier2,
  BlueGemTier3,
  BlueGemTier4,
  BlueGemTier5,
  WhiteGemTier1,
  WhiteGemTier2,
  WhiteGemTier3,
  WhiteGemTier4,
  WhiteGemTier5,
  YellowGemTier1,
  YellowGemTier2,
  YellowGemTier3,
  YellowGemTier4,
  YellowGemTier5,

  // MECH EQUIPMENT
  ClayMechWeapon = 200,
  /// <summary>
  /// ClayMechWeapon is pinned at 200, so values 61 to 199 name no member. Mech parts then take four
  /// values per character, 200 to 219.
  /// </summary>
  ClayMechArms,
  ClayMechLegs,
  ClayMechTorso,
  AaronMechWeapon,
  AaronMechArms,
  AaronMechLegs,
  AaronMechTorso,
  AxlMechWeapon,
  AxlMechArms,
  AxlMechLegs,
  AxlMechTorso,
  MacyMechWeapon,
  MacyMechArms,
  MacyMechLegs,
  MacyMechTorso,
  LanceMechWeapon,
  LanceMechArms,
  LanceMechLegs,
  LanceMechTorso,
  PowerUnlocked,
  NewMerlokCombo,
  /// <summary>
  /// Count is 222, one past NewMerlokCombo.
  /// </summary>
  Count,
}
