using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class MagiciansHatPower : Power
{
    // -- Constantes
    private const float             DISSAPEAR_DELAY = 0.3f;
    private const string            APPEAR_SFX = "MagiciansHat_Appear";

    private float                   m_BaseDuration;        // Duration store for this power  
    private MagiciansHatData        m_PowerData;             // Power's data    
   
    private Material                m_IconMat;
    private GameObject              m_Firework;            // reference to fireworks
    private GameObject              m_BlurObj;           // reference to blur object
    private GameObject              m_VisualParent;       // hatAndTopHolder game object reference
    private GameObject              m_Flare;              // Flare reference
    private AudioObject             m_MusicSFX;              // appearance SFX
    private FXStartColor            m_FXColors;           // FxColors reference
    private PlayingFX               m_ShieldFX;
    private SimpleFollow            m_FollowScript;
    private GenericPowerData        m_FourthPowerData;
    private WaitForSeconds          m_WaitaSecond;
    private List<FXColor>           m_ColorList;

    public override void Cast()
    {
        // retrive the data and store it 
        m_PowerData = mPowerData.SpecificData as MagiciansHatData;

        m_BaseDuration = m_PowerData.Duration;
        m_FourthPowerData = m_PowerData.m_FourthPower;
        // Records the chosen power right away; ManagePowerDone later sets it back to the hat's own
        // ID.
        MonoSingleton<PowerActivationManager>.Instance.LastUsedPower = m_FourthPowerData.PowerID;

        // Writes into the shared data asset: the hat lasts as long as the chosen power plus its
        // own base duration. ManagePowerDone restores the base value.
        m_PowerData.Duration = PowerUtil.GetDuration(m_FourthPowerData.SpecificData.Duration, m_FourthPowerData.PowerColor) + m_BaseDuration;

        // Tell the character we want to cast the power
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);    
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_WaitaSecond = new WaitForSeconds(1f);
        m_ColorList = new List<FXColor>();
        // play appear sound
        m_MusicSFX = GameAudioManager.Instance.Play3DSoundWithParent(APPEAR_SFX, mCaster.transform, 1.0f, 0.0f);

        if (m_MusicSFX != null)
        {
            m_MusicSFX.SetPlayingCompleteCallback(
            delegate (IAudioObject aAudioObject)
            {
                m_MusicSFX = null;
            }
         );
        }
        m_ShieldFX = PlayPowerFX(m_PowerData.m_SlotMachineShield, mCaster.Position, Vector3.zero, -1f, -1f, false);
        FXReference fxRef = m_ShieldFX.GetComponent<FXReference>();

        // store references for easiest use
        m_IconMat = fxRef.GetSpecificChild(0).GetComponent<MeshRenderer>().materials[0];
        m_BlurObj = fxRef.GetSpecificChild(1);
        m_VisualParent = fxRef.GetSpecificChild(2);
        m_Firework = fxRef.GetSpecificChild(3);
        m_Flare = fxRef.GetSpecificChild(4);
        m_FollowScript = fxRef.GetComponent<SimpleFollow>();
        m_FXColors = m_Firework.GetComponent<FXStartColor>();
        CreateFXColorList();

        // set Icon for SD Image of Power
        m_IconMat.SetTexture ("_MainTex", mPowerData.m_TextureIcon_SD.target as Texture);

        // desactivate Fireworks and blur FX
        m_Firework.SetActive(false);
        m_BlurObj.SetActive(false);

        m_FollowScript.m_Target = mCaster.transform;
        // start the visuals loop
        StartCoroutine("WaitAndStopSpinning");
    }

    private void CreateFXColorList()
    {
        FXColor temp;
        // Fills three color slots, indices 0 to 2, with the chosen power's color; any other color
        // leaves the default.
        for (int i = 0; i < 3; i++)
        {
            temp = new FXColor();
            temp.m_Index = (FX_COLOR_INDEX)i;
            switch (m_FourthPowerData.PowerColor)
            {
                case EPowerColor.RED:
                    temp.m_Color = Color.red;
                    break;
                case EPowerColor.GREEN:
                    temp.m_Color = Color.green;
                    break;
                case EPowerColor.BLUE:
                    temp.m_Color = Color.blue;
                    break;
                case EPowerColor.WHITE:
                    temp.m_Color = Color.white;
                    break;
                case EPowerColor.YELLOW:
                    temp.m_Color = Color.yellow;
                    break;
            }
            m_ColorList.Add(temp);
        }
        m_FXColors.SetColor(m_ColorList);
    }

    /// <summary>
    /// Sequence: flare for one second, blur for m_DelayBeforeStop, reveal, then one more second
    /// before casting the chosen power.
    /// </summary>
    private IEnumerator WaitAndStopSpinning()
    {
        // wait before removing flare
        yield return m_WaitaSecond;
        m_Flare.SetActive(false);
        // activate blur FXs and slow down the icon spinning
        m_BlurObj.SetActive(true);

        // wait a little bit more before settingthe icon
        yield return new WaitForSeconds(m_PowerData.m_DelayBeforeStop);
        m_IconMat.SetTexture("_MainTex", m_PowerData.m_FourthPower.m_TextureIcon_SD.target as Texture);

        // Flip singPost
        FLipForbidden();

        // stop blur FXs
        m_BlurObj.SetActive(false);

        // activate fireworks
        m_Firework.SetActive(true);

        // wait a second before triggering the power
        yield return m_WaitaSecond;

        // enable lastPower and Add Power Script on Knight
        MonoSingleton<PowerActivationManager>.Instance.IsLastPowerActive = true;
        // The chosen power is added as its own component on the caster and cast through its normal
        // Cast flow.
        Power lastPower = mCaster.gameObject.AddComponent(m_PowerData.m_FourthPower.m_PowerScriptClass) as Power;
        lastPower.SetCaster(mCaster);
        lastPower.SetPowerData(m_PowerData.m_FourthPower);
        lastPower.Cast();

        // reactivate the flare
        m_Flare.SetActive(true);

        // wait a little, then flip the Singpost again while the whole is invisible (to avoid flickering) then disappear
        yield return new WaitForSeconds(DISSAPEAR_DELAY);
        // Second flip restores the orientation of the first; both check the same flag, so the item
        // ends as it started.
        FLipForbidden();
        if (m_ShieldFX != null)
        {
            // remove the FX from the gameplay
            m_ShieldFX.AddToPool();
            m_ShieldFX = null;
        }
    }

    private void FLipForbidden()
    {
        // if the Power is forbidden, flip the whole item around its post
        if (m_PowerData.m_FourthPower.m_IsForbiddenPower)
        {
            m_VisualParent.transform.Rotate(m_VisualParent.transform.right, 180.0f, Space.Self);
        }
    }

    public override void UpdateLastPower(EPower aPower)
    {
        MonoSingleton<PowerActivationManager>.Instance.IsLastPowerActive = false;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
        StopAllCoroutines();
      
        if(m_ColorList != null)
        {
           m_ColorList.Clear();
        }

        if(m_PowerData)
        {
            m_PowerData.Duration = m_BaseDuration;
        }

        // Remove FX (cancel)
        if (m_ShieldFX != null)
        {
            // remove the FX from the gameplay
            m_ShieldFX.AddToPool();
        }

        // Remove SFX
        if (m_MusicSFX != null)
        {
            // A cancel cuts the sound at once; a normal end stops it over one second.
            m_MusicSFX.Stop(a_IsPowerCanceled ? 0f : 1.0f);
        }

        if(mPowerData != null)
        {
            MonoSingleton<PowerActivationManager>.Instance.LastUsedPower = mPowerData.PowerID;
        }
	}
}
