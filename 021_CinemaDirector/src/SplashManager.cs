/*
 * Shows a splash screen and then moves on to the 02-Shields scene. Start builds a one-pixel
 * solid-colour background texture, loads the logo from Resources and works out the logo's
 * rectangle once from the screen size. OnGUI redraws both every frame from that cached state,
 * while a coroutine waits two seconds and then loads the scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SplashManager : MonoBehaviour {
    private Texture2D backgroundTexture;
    private Texture2D vuforiaLogoTexture;

    private const float TEXT_WIDTH      = 942f;
    private const float TEXT_HEIGHT     = 90f;
    
    private const float text_margin_left_ratio  = 0.5f;
    private const float text_width_ratio        = 0.4f;
    private const float text_margin_bottom_ratio = 0.29f;

    private Rect text_rect;

    // Use this for initialization
    void Start () {
		Screen.orientation = ScreenOrientation.LandscapeLeft;
        // A 1x1 texture is enough because OnGUI stretches it over the whole screen; Apply is
        // needed so the SetPixel change is uploaded before drawing.
        backgroundTexture = new Texture2D(1, 1);
        backgroundTexture.SetPixel(0, 0, new Vector4(0x17 / 255f, 0x60 / 255f, 0x6B / 255f, 1f));
        backgroundTexture.Apply();

        vuforiaLogoTexture = (Texture2D)Resources.Load("SplashScreen/vuforia_logo");
        float text_width = Screen.width * text_width_ratio;
        // Height follows width through the 942:90 aspect ratio, e.g. a 1920x1080 screen gives
        // width 768 and height 768 / 942 * 90 ≈ 73.4.
        float text_height = (text_width / TEXT_WIDTH) * TEXT_HEIGHT;
        float text_margin_left = Screen.width * text_margin_left_ratio;
        float text_margin_bottom = Screen.height * text_margin_bottom_ratio;
        // GUI coordinates start at the top, so the bottom margin is subtracted from the height;
        // with 1920x1080 the top is 1080 - 313.2 - 73.4 ≈ 693.4 and the left edge is 960.
        text_rect = new Rect(text_margin_left,
            Screen.height - text_margin_bottom - text_height,
            text_width,
            text_height
            );
     
                         
        StartCoroutine(LoadShield(2f));        
	}

    void OnGUI()
    {
        GUI.DrawTexture(new Rect(0,0, Screen.width, Screen.height), backgroundTexture);
        
        GUI.DrawTexture(text_rect, vuforiaLogoTexture);
    }
    
    

    IEnumerator LoadShield(float secs) {
        
        yield return new WaitForSeconds(2f);

        // Loading the scene by name replaces this one, so the splash GUI stops drawing.
        SceneManager.LoadScene("02-Shields");
    }
}
