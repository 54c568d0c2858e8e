/// <summary>
/// Identifies cutscenes by int value in separate numbered blocks: boss and story scenes from 1,
/// per-knight intros from 22, mech intros from 100, and power scenes from 200.
/// </summary>
public enum ECutscene
{
    None = 0,
    Lavaland_BeastMaster_Intro,
    Lavaland_Flama_Intro,
    Lavaland_Whiperella_Intro,
    Lavaland_Moldron_Intro,
    Lavaland_Lavaria_Intro,
    Jestro_OnBoarding_Intro,
    Jestro_OnBoarding_Outro,
    General_Magmar_Vehicle_Outro,
    General_Magmar_Intro,
    /// <summary>
    /// Set explicitly to 11, which leaves 10 unassigned after General_Magmar_Intro at 9.
    /// </summary>
    Jestro_Vehicle_Intro = 11,

    /// <summary>
    /// Clay's block has five values, 22 to 26, and each later knight has four, so
    /// Axl_InsideFortrex_Intro ends at 42.
    /// </summary>
    Clay_Fortrex_Intro = 22,
    Clay_FunnyFortrex_Intro,
    Clay_NoFortrex_Intro,
    Clay_KnightVehicle_Intro,
    Clay_InsideFortrex_Intro,
    Aaron_Fortrex_Intro,
    Aaron_FunnyFortrex_Intro,
    Aaron_KnightVehicle_Intro,
    Aaron_InsideFortrex_Intro,
    Macy_Fortrex_Intro,
    Macy_FunnyFortrex_Intro,
    Macy_KnightVehicle_Intro,
    Macy_InsideFortrex_Intro,
    Lance_Fortrex_Intro,
    Lance_FunnyFortrex_Intro,
    Lance_KnightVehicle_Intro,
    Lance_InsideFortrex_Intro,
    Axl_Fortrex_Intro,
    Axl_FunnyFortrex_Intro,
    Axl_KnightVehicle_Intro,
    Axl_InsideFortrex_Intro,

    // 100 -
    CLAY_MECH_INTRO = 100,
    /// <summary>
    /// The mech block orders knights as Clay, Macy, Aaron, Lance, Axl, which is not the order of
    /// the blocks above.
    /// </summary>
    MACY_MECH_INTRO,
    AARON_MECH_INTRO,
    LANCE_MECH_INTRO,
    AXL_MECH_INTRO,

    FOBRBIDDEN_POWER = 200,

    /// <summary>
    /// BATTLE_SUIT and the final member take 211 and 212.
    /// </summary>
    COMBO_POWER = 210,
    BATTLE_SUIT,

    FINAL_BATTLE_OUTRO_2017
}
