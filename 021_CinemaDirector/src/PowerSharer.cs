/*
 * Encodes a shared power as QR text and checks scanned text against it. GenerateQRCode builds a
 * slash-separated string holding an identifier, the power's shield border ID, a level derived from
 * XP, a validity window in local ticks and the device's UTC offset, then passes it to
 * QRCodeHandler for rendering. DecodeQRCode splits the text back into fields. ValidateTimeZone
 * compares the current time against that window widened by fifteen minutes on each side, and
 * reports success or an EPowerSharerError through callbacks. The time values live in static
 * fields, so ValidateTimeZone relies on DecodeQRCode having filled them just before the call.
 */
using System;
using UnityEngine;

public enum EPowerSharerError
{
    CodeNotSupported,
    TimeZoneError,
    TimeDifference,
    CodeExpired,
}

public class PowerSharer : MonoBehaviour
{
    /// <summary>
    /// Seconds on either side of the generation time. It is public and static, so it can be changed
    /// at run time.
    /// </summary>
    public static float QR_CODE_TIME_DELAY = 3600.0f; //one hour

    private const string POWER_SHARE_CODE_IDENTIFIER = "SHDPWR";
    private const string QR_CODE_SEPARATOR = "/";

    private const int SCAN_OFFSET_MINUTES = 15;

    static DateTime m_Now;
    static DateTime m_CodeStartTime;
    static DateTime m_CodeEndTime;
    static TimeSpan m_CurrentTimeZone;
    static TimeSpan m_CodeTimeZone;

    static DateTime m_StartTimeStamp;
    static DateTime m_ExpirationTimestamp;
    static TimeSpan m_Offset;

    public static void GenerateQRCode(EPower aPower, Color aBGColor, Color aFGColor, float aExtraDelaySeconds, Action<Texture2D> aCallback)
    {
        //Get power data
        GenericPowerData lData = PowerUtil.GetPowerData(aPower);

        //Current time & Timezone
        m_Now = DateTime.Now;
        // The window opens one delay before now and closes one delay plus aExtraDelaySeconds after
        // now, which gives two hours when there is no extra delay.
        m_CodeStartTime = m_Now.AddSeconds(-QR_CODE_TIME_DELAY);
        m_CodeEndTime = m_Now.AddSeconds(QR_CODE_TIME_DELAY + aExtraDelaySeconds);
        // The offset is taken for DateTime's default value. DecodeQRCode computes its own offset
        // the same way, so two devices in the same zone produce equal ticks.
        m_CurrentTimeZone = TimeZone.CurrentTimeZone.GetUtcOffset(new DateTime());

        //Calculate power level from current Power XP
        PowerProgression lProgression = ProgressionManager.PowerProgressionManager.GetProgression(aPower);
        // The level is XP divided by 20 and rounded: 125 XP gives 6.25, which becomes level 6.
        int lCalculatedPowerLevel = Mathf.RoundToInt(lProgression.PowerXP / 20f);

        //Encode provided data in to QR Code.
        string lTextToEncode = POWER_SHARE_CODE_IDENTIFIER +
                               QR_CODE_SEPARATOR + lData.ShieldBorderID +
                               QR_CODE_SEPARATOR + (lCalculatedPowerLevel) +
                               QR_CODE_SEPARATOR + m_CodeStartTime.Ticks +
                               QR_CODE_SEPARATOR + m_CodeEndTime.Ticks +
                               QR_CODE_SEPARATOR + m_CurrentTimeZone.Ticks;
        //Render QR Code.
        if(aCallback != null)
        {
            // Without a callback nothing is rendered, though the static time fields have still
            // been updated.
            QRCodeHandler.GenerateCode(lTextToEncode, aBGColor, aFGColor, aCallback);
        }
    }

    public static void DecodeQRCode(string aCodeText, Action<GenericPowerData, int> aSuccessCallback, Action<EPowerSharerError> aErrorCallback)
    {
        // Text without the identifier prefix is reported as CodeNotSupported. Prefixed text with
        // too few fields, or with fields that are not numbers, throws from the indexing or from
        // Parse.
        if (aCodeText.StartsWith(POWER_SHARE_CODE_IDENTIFIER))
        {
            // SHDPWR / POWER_NAME / POWER_LEVEL / CODE_START_TIME / CODE_END_TIME / TIME_ZONE
            string[] lCodeData = aCodeText.Split(QR_CODE_SEPARATOR.ToCharArray());
            GenericPowerData lData = PowerUtil.GetByShieldBorderID(lCodeData[1]);
            int lLevel = int.Parse(lCodeData[2]);

            // Readble Dates
            m_Now = DateTime.Now;
            // Ticks are rebuilt as DateTime values and compared with the scanner's local time, so
            // the comparison only lines up when both clocks use the same zone.
            m_StartTimeStamp = new DateTime(long.Parse(lCodeData[3]));
            m_ExpirationTimestamp = new DateTime(long.Parse(lCodeData[4]));
            m_CurrentTimeZone = TimeZone.CurrentTimeZone.GetUtcOffset(new DateTime());
            m_CodeTimeZone = new TimeSpan(long.Parse(lCodeData[5]));
            m_Offset = new TimeSpan(0, SCAN_OFFSET_MINUTES, 0);

            string lCodeDatesMessage = "ShieldBorderID : " + lCodeData[1] + " Power Level : " + lLevel +
                      "Device Time : " + m_Now +
                      " Code Start Time : " + m_ExpirationTimestamp +
                      " Code Expiration Time : " + m_ExpirationTimestamp +
                      " Current TimeZone : " + m_CurrentTimeZone +
                      " Code TimeZone : " + m_CodeTimeZone;

            // With matching offsets the return value is ignored, because ValidateTimeZone has
            // already reported through whichever callback applies.
            if (m_CurrentTimeZone == m_CodeTimeZone)
            {
                ValidateTimeZone(lData, lLevel, lCodeDatesMessage, aSuccessCallback, aErrorCallback);
            }
            else
            {
                // With different offsets the window check still runs. TimeZoneError is reported
                // only when that check reported nothing itself, for example when the needed
                // callback is null or the time falls exactly on a window edge.
                bool LScanSuccess = ValidateTimeZone(lData, lLevel, lCodeDatesMessage, aSuccessCallback, aErrorCallback);
                if (!LScanSuccess && aErrorCallback != null)
                    aErrorCallback(EPowerSharerError.TimeZoneError);
            }
        }
        else if (aErrorCallback != null)
            aErrorCallback(EPowerSharerError.CodeNotSupported);

    }

    /// <summary>
    /// Widens the window by m_Offset on each side, then chooses success, TimeDifference (too early)
    /// or CodeExpired. It returns true only when it actually invoked a callback.
    /// </summary>
    static bool ValidateTimeZone(GenericPowerData aData, int aLevel, string aScanLogMessage, Action<GenericPowerData, int> aSuccessCallback, Action<EPowerSharerError> aErrorCallback)
    {
        // Offset our logs by 15 Mins
        m_StartTimeStamp = m_StartTimeStamp.Subtract(m_Offset);
        // These lines change the shared static fields, so a second call without DecodeQRCode in
        // between widens the window again.
        m_ExpirationTimestamp = m_ExpirationTimestamp.Add(m_Offset);

        // Both bounds are exclusive: a scan exactly at either widened edge passes none of the
        // branches and returns false.
        if (m_Now > m_StartTimeStamp && m_Now < m_ExpirationTimestamp)
        {
            if (aSuccessCallback != null)
            {
                aSuccessCallback(aData, aLevel);
                return true;
            }
         }
        else if (m_Now < m_StartTimeStamp)
        {
            if (aErrorCallback != null)
            {
                aErrorCallback(EPowerSharerError.TimeDifference);
                return true;
            }
        }
        else if (m_Now > m_ExpirationTimestamp)
        {
            if (aErrorCallback != null)
            {
                aErrorCallback(EPowerSharerError.CodeExpired);
                return true;
            }
        }
        return false;
    }
}
