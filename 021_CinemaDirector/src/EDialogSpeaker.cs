/// <summary>
/// Dialog speakers, with None at 0 and seventeen speakers numbered 1 to 17 in declared order.
/// </summary>
public enum EDialogSpeaker
{
    None = 0,

    Clay,
    Aaron,
    Axl,
    Lance,
    Macy,
    Merlok,
    Jestro,
    Ava,
    BookOfMonsters,
    BeastMaster,
    Whiparella,
    Lavaria,
    Flama,
    Moltor,
    Moldron,
    GeneralMagmar,
    Robin,

}
