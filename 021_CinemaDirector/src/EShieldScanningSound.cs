/// <summary>
/// Holds the sound event names passed to the scanner's PlaySound. Rising and activation sounds come
/// in generic, forbidden and Merlok variants. SingleScanFlowController chooses between them from
/// the scanned power's flags.
/// </summary>
public class EShieldScanningSound
{
	public static string SCAN_ACTIVATED = "ScanActivated";
	public static string SHIELD_FOUND = "ShieldFound";
	public static string SHIELD_LOST = "ShieldLost";
	public static string SHIELD_RISING = "ShieldRising";
	public static string FORBIDDEN_SHIELD_RISING = "ForbiddenShieldRising";
	public static string SHIELD_SCANNING = "ShieldScanning";
	public static string FORBIDDEN_SHIELD_SCANNING = "ForbiddenShieldScanning";
	public static string SHIELD_DOWNLOADING = "ShieldDownloading";
	public static string BUTTON_CLICK = "ButtonClick";

	public static string MERLOK_SHIELD_SCANNING = "MerlokShieldScanning_SFX";
	public static string MERLOK_SHIELD_RISING = "MerlokShieldRising_SFX";
    public static string POWER_VO = "PowerVO";
    public static string POWER_ACTIVATED = "PowerActivated";
    public static string FORBIDDEN_POWER_ACTIVATED = "ForbiddenPowerActivated";

}
