/*
 * Sorts the screen's aspect ratio into an EDeviceAspectRatio bucket once and caches it. The aspect
 * comes from Camera.main, else Camera.current, else the first non-null entry in Camera.allCameras.
 * GetDeviceAspectRatioValue maps the cached bucket back to its constant width-over-height value.
 */
using UnityEngine;

public class DeviceUtil {

	public const float ASPECT_RATIO_4_3_VALUE = 1.3333f;
	public const float ASPECT_RATIO_3_2_VALUE = 1.5f;
    public const float ASPECT_RATIO_16_10_VALUE = 1.6f;


    /// <summary>
    /// Threshold for the widest bucket: any aspect at or above 1.7, such as 16:9 at about 1.778,
    /// lands here.
    /// </summary>
    public const float ASPECT_RATIO_16_9_VALUE = 1.7f;


    /// <summary>
    /// None means not yet computed; after the first call this holds the result for the rest of the
    /// run, even if the screen later changes.
    /// </summary>
    private static EDeviceAspectRatio m_DeviceAspectRatio = EDeviceAspectRatio.None;
    public static EDeviceAspectRatio GetDeviceAspectRatio ()
    {
        if (m_DeviceAspectRatio == EDeviceAspectRatio.None)
        {
            // Default kept when no camera is found (aspect stays 0) or the aspect is below 1.3333,
            // for example a portrait 0.5625.
            EDeviceAspectRatio aAspectRatio = EDeviceAspectRatio.Ratio_4_3;
            float aAspectRatioValue = 0;
            if(Camera.main != null)
            {
                aAspectRatioValue = Camera.main.aspect;
            }
            else if (Camera.current != null)
            {
                aAspectRatioValue = Camera.current.aspect;
            }
            else
            {
                int aCamLength = Camera.allCamerasCount;
                for (int i = 0; i < aCamLength; i++)
                {
                    if(Camera.allCameras [i] != null)
                    {
                        aAspectRatioValue = Camera.allCameras [i].aspect;
                        break;
                    }
                }
            }


            // Checked from widest down, so each value takes the first threshold it reaches:
            // exactly 1.6 gives Ratio_16_10, while 1.55 gives Ratio_3_2.
            if (aAspectRatioValue >= ASPECT_RATIO_16_9_VALUE)
            {
                aAspectRatio = EDeviceAspectRatio.Ratio_16_9;
            } else if (aAspectRatioValue >= ASPECT_RATIO_16_10_VALUE)
            {
                aAspectRatio = EDeviceAspectRatio.Ratio_16_10;
            } else if (aAspectRatioValue >= ASPECT_RATIO_3_2_VALUE)
            {
                aAspectRatio = EDeviceAspectRatio.Ratio_3_2;
            } else if (aAspectRatioValue >= ASPECT_RATIO_4_3_VALUE)
            {
                aAspectRatio = EDeviceAspectRatio.Ratio_4_3;
            }

            m_DeviceAspectRatio = aAspectRatio;
        }

        return m_DeviceAspectRatio;
    }

    public static float GetDeviceAspectRatioValue()
    {
        switch (GetDeviceAspectRatio())
        {
            case EDeviceAspectRatio.Ratio_4_3:
                return ASPECT_RATIO_4_3_VALUE;
            case EDeviceAspectRatio.Ratio_3_2:
                return ASPECT_RATIO_3_2_VALUE;
            case EDeviceAspectRatio.Ratio_16_10:
                return ASPECT_RATIO_16_10_VALUE;
            case EDeviceAspectRatio.Ratio_16_9:
                return ASPECT_RATIO_16_9_VALUE;

            case EDeviceAspectRatio.None:
                break;

        }

        // Reached for None or any enum value without a case above.
        return 0f;
    }
}
