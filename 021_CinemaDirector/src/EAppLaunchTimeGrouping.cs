/// <summary>
/// Groups of the app launch time in seconds (no asset bundle downloaded); each value is the upper
/// bound of its group, as AnalyticsManager.GetGroupValue reads them.
/// </summary>
public enum EAppLaunchTimeGrouping
{
	Below10seconds = 10,
	Between11and20seconds = 20,
	Between21and30seconds = 30,
	Between31and60seconds = 60,
	HigherThan60seconds = 61
}
