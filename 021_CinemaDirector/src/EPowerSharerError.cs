/// <summary>
/// Used to determine the error message on invalid qr code or code
/// </summary>
public enum EPowerSharerError
{
	/// <summary>
	/// Values run from 0 in the order shown, and Misc is used for any error that matches no other
	/// entry.
	/// </summary>
	TimeDifference,  // the player has different time setting then the sharer
	CodeExpired, // see TIMEKEEPER class
	CodeNotSupported, // WAIT, but if need to be done see TimeKeeperManager class
	TimeZoneError, // Timezone error from the time keeper module (correct time zone and retry message)
	Misc // Any undefined error
}
