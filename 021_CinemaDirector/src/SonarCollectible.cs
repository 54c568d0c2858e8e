/*
 * Hidden collectible stud on the world map. A sonar hit reveals it in a colour taken from
 * SonarManager. When the Fortrex touches a revealed stud, a short celebration plays, the stud is
 * collected and it resets to hidden. m_Collecting blocks reveals and repeat collection while the
 * collect coroutine runs.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

public class SonarCollectible : MonoBehaviour
{
    public MeshRenderer m_Stud;
    public BlueprintTokenCelebration m_FXCollect;
    public GameObject m_FXHolowgram;
    public GameObject m_FXReveal;

    private bool m_Collecting;
    private bool m_StudVisible;
    private ESFX m_LootSound = ESFX.Loot;
    private Color m_StudColor = Color.red;

    private void Start()
    {
        ResetCollectible();
    }

    public void RevealCollectible()
    {
        if (m_Collecting)
        {
            return;
        }

        // Colour and visibility are set only on the first reveal; later pings just replay the
        // reveal effect and sound.
        if(!m_StudVisible)
        {
            m_StudVisible = true;
            m_StudColor = MonoSingleton<WorldMapManager>.Instance.SonarManager.GetStudColor();
            m_Stud.material.SetColor("_EmissionColor2", m_StudColor);
            m_Stud.gameObject.SetActive(true);
            SetHolowgramVisible(true);
        }

        StartCoroutine(ActivateRevealFX());
        MonoSingleton<GameAudioManager>.Instance.Play2DSound("SonarPingBack_SFX");
    }

    private IEnumerator ActivateRevealFX()
    {
        m_FXReveal.gameObject.SetActive(true);

        yield return new WaitForSeconds(2.0f);

        m_FXReveal.gameObject.SetActive(false);
    }

    public void SetHolowgramVisible(bool aVisible)
    {
        // Once the stud is revealed, the hologram stays on whatever value is passed.
        m_FXHolowgram.SetActive(aVisible || m_StudVisible);
    }

    private void OnTriggerEnter(Collider aCol)
    {
        if (m_StudVisible && !m_Collecting && aCol.GetComponent<FortrexController>() != null)
        {
            m_Collecting = true;

            StartCoroutine(Collect());
        }
    }

    private IEnumerator Collect()
    {
        m_FXCollect.gameObject.SetActive(true);
        m_FXCollect.Init(m_StudColor, transform);
        AudioManager.Instance.PlaySound(m_LootSound.ToString());
        // The stud counts with SonarManager only after this 1.5 second delay; the reset then
        // clears m_StudVisible, so the stud needs a new sonar reveal.
        yield return new WaitForSeconds(1.5f);

        MonoSingleton<WorldMapManager>.Instance.SonarManager.CollectStud();

        ResetCollectible();

        m_Collecting = false;
    }

    private void ResetCollectible()
    {
        m_StudVisible = false;
        m_Stud.gameObject.SetActive(false);
        m_FXCollect.gameObject.SetActive(false);
        m_FXHolowgram.SetActive(false);
        m_FXReveal.SetActive(false);
    }
}
