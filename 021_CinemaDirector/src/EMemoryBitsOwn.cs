/// <summary>
/// Middle values sit one above their range's top; for example, owning 2500 maps to
/// OwnsBetween2000And3000, value 3001.
/// </summary>
public enum EMemoryBitsOwn
{
    OwnsLessThan2000 = 2000,
    OwnsBetween2000And3000 = 3001,
    OwnsBetween3000And4000 = 4001,
    OwnsBetween4000And6000 = 6001,
    OwnsBetween6000And8000 = 8001,
    OwnsBetween8000And12000 = 12001,
    OwnsBetween12000And16000 = 16001,
    OwnsMoreThan16000 = 20000
}
