public enum EPowerHunt
{
	/// <summary>
	/// Values run from 0 in the order shown, so inserting a name renumbers the entries after it.
	/// </summary>
	Website,		// website pageview
	Products,		// product brochure pageview
	TVSeries,		// tv series trailer pageview
	Quests,			// quests pageview
	Mystery,		// mystery powers missions pageview
	Magazine,		// magazine powers pageview
	Posters			// posters powers pageview
}
