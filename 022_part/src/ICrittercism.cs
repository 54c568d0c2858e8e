/// <summary>
/// Crash-reporting service as the game sees it; one implementation per platform plug-in.
/// </summary>
public interface ICrittercism
{
	void Init(string aAppID);
	void BeginTransaction(string aName);
	void FailTransaction(string aName);
	void LoggingBreadcrumbs(string aName);
}
