/// <summary>
/// Middle values sit one above their range's top; for example, 250 maps to Between200And300, value
/// 301.
/// </summary>
public enum EMemoryBitsSmallAmount
{
    LessThan100 = 100,
    Between100And200 = 201,
    Between200And300 = 301,
    Between300And400 = 401,
    Between400And600 = 601,
    Between600And1000 = 1001,
    Between1000And1600 = 1601,
    Between1600And3000 = 3001,
    Between3000And5000 = 5001,
    MoreThan5000 = 15000
}
