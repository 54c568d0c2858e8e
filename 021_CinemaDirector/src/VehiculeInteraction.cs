using BelmeZa;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gere l'interaction avec le vehicule tel que le changement local de l'animation de base sur le clic.
/// On gère ici qu'UNE animation à la fois, et son opposé pour la remettre dans l'état de base.
/// Les éléments de changement d'état tel que les effets de particules sont gérés ici.
/// </summary>
public class VehiculeInteraction : MonoBehaviour
{
    #region Variables Export
    [Tooltip("List des sons provoqués par le premier clic et le second clic")] public List<string> m_SoundOnClick = new List<string>();
    [Tooltip("Liste des FX à activer lors de l'animation")] public List<GameObject> m_FXToActivate = new List<GameObject>();
    [Tooltip("Temps d'attente pour que les FX apparaissent après l'animation")] public float m_FXDelay;
    [Tooltip("Durée des FX")] public float m_FXDuration = 1f;
    #endregion

    #region Variables privées

    private Animator mAnimator;
    private const string VEHICLE_ANIM_NAME = "Interact";
    private const string VEHICLE_DEFAULT_STATE_TAG = "Default";
    private const string VEHICLE_TRANSITION_STATE_TAG = "Transitioning";

    private bool m_IsFXActive = false;
    private bool m_IsAnimPlaying = false;
    #endregion

    /// <summary>
    /// Ce flag permet de jouer un FX sur deux
    /// </summary>
    private bool m_PlayFX;
    /// <summary>
    /// Point d'indexage vers le son à partir de la liste des sons à jouer
    /// </summary>
    private int m_SoundIndex;

    /// <summary>
    /// Chargement de notre référence vers l'animator
    /// </summary>
    private void Awake()
    {
        mAnimator = GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// Utilisation de M_SoundIndex pour jouer le son de l'animation en cours. puis incrémente (Cycling) sur la liste
    /// </summary>
    private void PlaySound()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound(m_SoundOnClick[m_SoundIndex], 1f, 0f, 0f);

        // Cycles through the list: with 2 sounds the index goes 0, 1, 0. An empty list makes the
        // play call and the modulo fail.
        m_SoundIndex = (m_SoundIndex + 1) % m_SoundOnClick.Count;
    }

    /// <summary>
    /// Permet d'activer les FXs 
    /// </summary>
    /// <param name="aActivate">Indique si les FX doivent être activés ou désactivés</param>
    public void ActivateFX(bool aActivate)
    {
        // Early return keeps repeated calls with the same value from touching every FX object
        // again.
        if (m_IsFXActive == aActivate)
        {
            return;
        }

        m_IsFXActive = aActivate;

        for (int fxIndex = 0; fxIndex < m_FXToActivate.Count; ++fxIndex)
        {
            m_FXToActivate[fxIndex].SetActive(aActivate);
        }
    }

    /// <summary>
    /// Determines whether, given these parameters, an animator is running a state with the requested tag.
    /// </summary>
    /// <param name="animator">The animator we are querying.</param>
    /// <param name="layerIndex">The layer we're targeting.</param>
    /// <param name="aTag">The tag we're looking for.</param>
    /// <returns>Whether or not the animator's currently-running state has the requested tag.</returns>
    public static bool RunningStateIsTag(Animator animator, int layerIndex, string aTag)
    {
        // During a transition the target state's tag counts; otherwise the current state's.
        if (animator.IsInTransition(layerIndex) && animator.GetNextAnimatorStateInfo(layerIndex).IsTag(aTag))
        {
            return true;
        }
        else
        {
            return !animator.IsInTransition(layerIndex) && animator.GetCurrentAnimatorStateInfo(layerIndex).IsTag(aTag);
        }
    }

    /// <summary>
    /// Permet de démarrer les FX en parallèle de l'animation
    /// </summary>
    public void StartAnim()
    {
        // Clicks while an animation runs are ignored until the coroutine clears the flag.
        if (!m_IsAnimPlaying)
        {
            bool playFx = true;

            // Ce flag permet de jouer un FX sur deux avec l'armure de Macy
            // Sans ce système, la séquence visuelle ne correspond pas aux assets présents dans le dossier Sample
            if(MonoSingleton<GarageManager>.Instance.CurrentVehiculeData.KnightType == EKnightType.Macy)
            {
                // Alternating flag: FX play on every second start for this knight type.
                m_PlayFX = !m_PlayFX;
                playFx = m_PlayFX;
            }

            // Ce flag permet de différencier les armures Clay et Aaron du reste des armures.
            // Dans la séquence visuelle de Clay et Aaron, l'animation doit être remise à son état initiale après avoir été joué.
            bool resetAnimAtEnd = MonoSingleton<GarageManager>.Instance.CurrentVehiculeData.KnightType == EKnightType.Clay || MonoSingleton<GarageManager>.Instance.CurrentVehiculeData.KnightType == EKnightType.Aaron;

            StartCoroutine(StartAnim(resetAnimAtEnd, playFx));
        }
    }

    /// <summary>
    /// Démarrage de l'animation et des FXs
    /// </summary>
    private IEnumerator StartAnim(bool aResetAnimAtEnd, bool aPlayFX)
    {
        m_IsAnimPlaying = true;

        // Activation de l'animation interact on click
        mAnimator.SetBool(VEHICLE_ANIM_NAME, !mAnimator.GetBool(VEHICLE_ANIM_NAME));

        PlaySound();

        // On attend le délai configuré avant d'activer les FX
        yield return new WaitForSeconds(m_FXDelay);

        if (aPlayFX)
        {
            ActivateFX(true);
        }

        yield return new WaitForSeconds(m_FXDuration);
        ActivateFX(false);

        // Cette animation ne peut pas être looped, donc on lance l'animation "opposée" à la première pour revenir à l'état initial.
        if (aResetAnimAtEnd)
        {
            mAnimator.SetBool(VEHICLE_ANIM_NAME, !mAnimator.GetBool(VEHICLE_ANIM_NAME));
        }

        m_IsAnimPlaying = false;
    }

    /// <summary>
    /// Reviens à l'état initial de l'animation en s’assurant que l'animation n'est pas en transition
    /// </summary>
    public IEnumerator RevertToInitialStateAnim()
    {
        // Waits for the current animator state to finish one full play before checking the
        // boolean.
        while (mAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f)
        {
            yield return null;
        }

        if (mAnimator.GetBool(VEHICLE_ANIM_NAME))
        {
            // Runs the coroutine inline so the toggle back to the default state completes before
            // the final wait.
            yield return StartAnim(MonoSingleton<GarageManager>.Instance.CurrentVehiculeData.KnightType == EKnightType.Clay, MonoSingleton<GarageManager>.Instance.CurrentVehiculeData.KnightType != EKnightType.Macy);
        }

        // Vérification if not in transition et if current state == Idle
        while (mAnimator.IsInTransition(0) || (!mAnimator.GetCurrentAnimatorStateInfo(0).IsTag(VEHICLE_DEFAULT_STATE_TAG) || mAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f))
        {
            yield return null;
        }
    }

    /// <summary>
    /// Sert à attendre jusqu'à être revenu dans le state par défaut de l'animator.
    /// On veut vraiment exécuter cette méthode quand c'est le cas, pas lorsqu'on est en transition.
    /// </summary>
    public IEnumerator WaitForCurrentStateAnim()
    {
        while (mAnimator.IsInTransition(0) || mAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f)
        {
            yield return null;
        }
    }
}
