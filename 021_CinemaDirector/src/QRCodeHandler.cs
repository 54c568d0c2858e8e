/*
 * Renders text as QR code textures, and reads QR codes from camera frames on a background thread.
 * GenerateCode gets a black-and-white pixel array from ZXing through Encode, recolors it and
 * returns the texture through a callback. StartCodeReader starts a thread that decodes the latest
 * grayscale frame given to UpdateCodeReaderSource every 500 ms, until StopCodeReader clears
 * m_Active; the detection callback runs on that thread. AnalyseLighting samples frame alpha to
 * show a lighting tip and switch the flash torch, and ClosePopup stops that until the next
 * StartCodeReader.
 */
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using ZXing;

public static class QRCodeHandler
{
    /// <summary>
    /// Set by ClosePopup so that AnalyseLighting does not reopen the tip; cleared when the reader
    /// starts.
    /// </summary>
    private static bool m_SecureClose = false;
    const float MINIMUM_BRIGHTNESS = 0.33f;

    public static void GenerateCode(string aTextToEncode, Color aBGColor, Color aFGColor, Action<Texture2D> aCallback, int aTextureWidth = 256, int aTextureHeight = 256, int aMargin = 1)
    {
        Color32[] lTextureData = Encode(aTextToEncode, aTextureWidth, aTextureHeight, aMargin);
        if (lTextureData.Length > 0)
        {
            Texture2D lQRCodeTexture;
            lQRCodeTexture = new Texture2D(aTextureWidth, aTextureHeight);
            for (int i = 0; i < lTextureData.Length; ++i)
            {
                // Encode writes only 0 or 255 to each channel, so this test picks out the dark
                // modules, which get the foreground color.
                if (lTextureData[i].r < 0.5f)
                {
                    lTextureData[i] = aFGColor;
                }
                else
                {
                    lTextureData[i] = aBGColor;
                }
            }
            lQRCodeTexture.SetPixels32(lTextureData);
            lQRCodeTexture.Apply();
            aCallback(lQRCodeTexture);
        }
        else
        {
            aCallback(null);
        }
    }

    private static Color32[] Encode(string aTextToEncode, int aTextureWidth, int aTextureHeight, int aMargin)
    {
        BarcodeWriter lQRWriter;
        lQRWriter = new BarcodeWriter
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new ZXing.QrCode.QrCodeEncodingOptions
            {
                Height = aTextureHeight,
                Width = aTextureWidth,
                Margin = aMargin,
            }
        };

        // Rows run bottom-up, as a texture's pixels do.
        ZXing.Common.BitMatrix lMatrix = lQRWriter.Encode(aTextToEncode);
        // Pixel i maps to column i % Width and row Height - 1 - i / Width: with a width of 256,
        // pixel 257 reads matrix cell (1, 254).
        Color32[] lPixels = new Color32[lMatrix.Width * lMatrix.Height];
        for (int i = 0; i < lPixels.Length; ++i)
        {
            bool lIsDark = lMatrix[i % lMatrix.Width, lMatrix.Height - 1 - i / lMatrix.Width];
            lPixels[i] = lIsDark ? new Color32(0, 0, 0, 255) : new Color32(255, 255, 255, 255);
        }
        return lPixels;
    }

    private static BarcodeReader m_BarcodeReader;
    private static Thread m_ReaderThread;

    private static Action<string> m_QRCodeDetectedCallback;

    private static byte[] m_ReaderSource;
    private static int m_ReaderSourceWidth;
    private static int m_ReaderSourceHeight;
    private static bool m_Active = false;
    static int m_ReaderThreadInterval = 500; // in milisecond
    static float m_DebugNexDisplayTimer = 4;

    public static bool IsCodeReaderActive
    {
        get { return m_Active; }
    }

    public static void StartCodeReader(Action<string> aQRCodeDetectedCallback = null)
    {
        // A second start while the reader is running is ignored, and the existing thread and
        // callback are kept.
        if (m_Active)
        {
            return;
        }

        m_BarcodeReader = new BarcodeReader { AutoRotate = false, TryInverted = true };
        m_ReaderSource = null;
        m_Active = true;
        m_SecureClose = false;
        // Passing null keeps the callback from an earlier start.
        if (aQRCodeDetectedCallback != null)
        {
            m_QRCodeDetectedCallback = aQRCodeDetectedCallback;
        }
        // A background thread, as the engine ends the game's threads when the app quits: a reader left running (the scan
        // screen still open) would otherwise keep the process alive.
        m_ReaderThread = new Thread(DecodeQR) { IsBackground = true };
        m_ReaderThread.Start();
    }

    public static void StopCodeReader()
    {
        if (!m_Active)
        {
            return;
        }

        // The thread sees the cleared flag only after its current sleep, so it may run one more
        // decode before it exits.
        CameraDevice.Instance.SetFlashTorchMode(false);

        m_Active = false;
    }

    /// <summary>
    /// Only the array reference is stored. Decode reads it as Gray8, so it must hold one byte per
    /// pixel, width × height bytes.
    /// </summary>
    public static void UpdateCodeReaderSource(byte[] aSource, int aReaderSourceWidth, int aReaderSourceHeight)
    {
        m_ReaderSource = aSource;
        m_ReaderSourceHeight = aReaderSourceHeight;
        m_ReaderSourceWidth = aReaderSourceWidth;
    }

    private static void DecodeQR()
    {
        while (m_Active)
        {
            // To add more chance to pass debug displays without any break
            bool lAddMorceChance = false;
            // With a 500 ms interval the timer drops by 0.5 on each pass: starting from 4 it
            // reaches zero on the eighth pass, then restarts at 2.
            m_DebugNexDisplayTimer -= m_ReaderThreadInterval / 1000f;
            if(m_DebugNexDisplayTimer <= 0)
            {
                lAddMorceChance = true;
                m_DebugNexDisplayTimer = 2;
            }

            try
            {
                // Until a frame with a positive size arrives, the thread only sleeps.
                if (m_ReaderSource != null && m_ReaderSourceWidth > 0 && m_ReaderSourceHeight > 0)
                {
                    var lResult = m_BarcodeReader.Decode(m_ReaderSource, m_ReaderSourceWidth, m_ReaderSourceHeight, RGBLuminanceSource.BitmapFormat.Gray8);
                    if (lResult != null && m_QRCodeDetectedCallback != null)
                    {
                        // The callback runs on the reader thread, not the main thread, and fires
                        // on every pass that decodes a code until the reader is stopped.
                        CameraDevice.Instance.SetFlashTorchMode(false);
                        m_QRCodeDetectedCallback(lResult.Text);
                    }
                }

                Thread.Sleep(m_ReaderThreadInterval);
            }
            catch
            {
            }
        }
        // Cleared on exit, so the field is null once the loop has ended.
        m_ReaderThread = null;
    }

    public static void AnalyseLighting(Texture2D aTexture)
    {
        if(m_SecureClose)
        {
            return;
        }

        float lAverageAlpha = 0f;
        bool lActivePopup = true;

        // A missing texture counts as fully dark, so the tip shows and the torch turns on.
        if (aTexture == null)
        {
            OutputResult(lAverageAlpha, lActivePopup);
            return;
        }

        float lAlphaSum = 0f;
        int lDividor = 0;

        // Samples every 16th pixel in each direction, so a 256×256 frame gives 16 × 16 = 256
        // samples. GetPixel requires a readable texture.
        for (int i = 0; i < aTexture.height; i += 16)
        {
            for (int j = 0; j < aTexture.width; j += 16)
            {
                lAlphaSum += aTexture.GetPixel(j, i).a;
                lDividor++;
            }
        }

        lAverageAlpha = lAlphaSum / lDividor;

        // Brightness is judged from the alpha channel; an average below 0.33 shows the tip and
        // turns the torch on.
        lActivePopup = lAverageAlpha < MINIMUM_BRIGHTNESS;

        OutputResult(lAverageAlpha, lActivePopup);
    }

    private static void OutputResult(float aAverageAlpha, bool aActivePopup)
    {
        DebugUtil.FeedDebugDisplayBrightnessDuringScan(aAverageAlpha);
        RenderAlphaText(aActivePopup);
        CameraDevice.Instance.SetFlashTorchMode(aActivePopup);
    }

    public static void ClosePopup()
    {
        RenderAlphaText(false);
        CameraDevice.Instance.SetFlashTorchMode(false);
        // Set last, so later AnalyseLighting calls return at once until StartCodeReader clears it.
        m_SecureClose = true;
    }

    private static void RenderAlphaText(bool aActive)
    {
        ShieldScannerUI lUI = BelmeZa.ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.ShieldScanUI).m_Screen) as ShieldScannerUI;
        if (lUI != null)
        {
            // The tip text is replaced by the brightness text only when the brightness text has
            // content.
            lUI.m_LightingTipsText.text = lUI.m_BrightnessText.Text != string.Empty ? lUI.m_BrightnessText.Text : lUI.m_LightingTipsText.text;
            if (aActive == true)
            {
                lUI.m_LightAnimator.Play("ShieldScanTipIn");
            }
            else if(!lUI.m_LightAnimator.GetCurrentAnimatorStateInfo(0).IsName("Empty"))
            {
                // The out animation plays only when layer 0 is not already in the Empty state, so
                // a hidden tip is not animated out again.
                lUI.m_LightAnimator.Play("ShieldScanTipOut");
            }
        }
    }
}
