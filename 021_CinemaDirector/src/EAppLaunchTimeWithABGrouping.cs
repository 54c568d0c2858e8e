/// <summary>
/// Groups of the app launch time in seconds when asset bundles were downloaded; each value is the
/// upper bound of its group, as AnalyticsManager.GetGroupValue reads them.
/// </summary>
public enum EAppLaunchTimeWithABGrouping
{
	Below30seconds = 30,
	Between31and60seconds = 60,
	Between61and120seconds = 120,
	Between121and300seconds = 300,
	HigherThan300seconds = 301
}
