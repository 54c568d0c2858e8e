/// <summary>
/// Result of an asynchronous request (cloud save, leaderboard, news).
/// </summary>
public enum EAsyncResult
{
    SUCCESS,
    ERROR,
    TOKEN_EXPIRED,
    FILE_NOT_FOUND
}
