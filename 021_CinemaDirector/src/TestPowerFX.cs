/*
 * Previews a power sequence by hand: keypad plus plays the Animation clip ClipName, and keypad
 * minus stops it and resets the listed effects. The remaining methods look up an entry by Key and
 * turn FX objects on or off, start or stop particle systems, or play a state or set a trigger on
 * an Animator.
 */
using UnityEngine;
using System.Collections.Generic;


[RequireComponent(typeof(Animation))]
public class TestPowerFX : MonoBehaviour 
{
    [System.Serializable]
    public class FXEntry
    {
        public string Key;
        public GameObject FX;
    }

    [System.Serializable]
    public class ParticleEntry
    {
        public string Key;
        public ParticleSystem[] ParticleSystem;
    }

    [System.Serializable]
    public class AnimEntry
    {
        public string Key;
        public string State;
        public string Trigger;
        public Animator Animator;
    }

    public string ClipName = "PowerSequence";
    public List<FXEntry> FXs = new List<FXEntry>();
    public List<ParticleEntry> ParticleSystems = new List<ParticleEntry>();
    public List<AnimEntry> Anims = new List<AnimEntry>();

    private Animation m_Animation = null;
    /// <summary>
    /// Set to true in Start so the first KillSequence passes its guard and puts everything in the
    /// stopped state.
    /// </summary>
    private bool m_Running = false;

    void Start () 
    {
        m_Animation = GetComponent<Animation>();
        m_Running = true;
        KillSequence();
	}
	
	void Update () 
    {
        if (Input.GetKeyDown(KeyCode.KeypadPlus))
            PlaySequence();
        else if (Input.GetKeyDown(KeyCode.KeypadMinus))
            KillSequence();
    }

    /// <summary>
    /// Deactivates every FX object, including ones a PlayFX turned on, and rebinds Animators that
    /// are not initialized; particle systems and Animator enabled flags are left as they are.
    /// </summary>
    void KillSequence()
    {
        if (!m_Running)
            return;
        m_Animation.Stop();
        m_Running = false;

        for (int i = 0; i < FXs.Count; i++)
            FXs[i].FX.SetActive(false);


        for (int i = 0; i < Anims.Count; i++)
        {
            if (!Anims[i].Animator.isInitialized)
                Anims[i].Animator.Rebind();
        }

    }

    /// <summary>
    /// m_Running stays true after the clip ends, so another play needs a KillSequence first.
    /// </summary>
    void PlaySequence()
    {
        if (m_Running)
            return;
        m_Animation.Play(ClipName);
        m_Running = true;
    }

    /// <summary>
    /// Lookups use the first entry whose Key matches, so later duplicates are ignored, and an
    /// unknown key does nothing.
    /// </summary>
    void PlayFX(string aKey)
    {
        FXEntry found = FXs.Find(a => a.Key == aKey);
        if (found != null)
            found.FX.SetActive(true);
    }

    void StopFX(string aKey)
    {
        FXEntry found = FXs.Find(a => a.Key == aKey);
        if (found != null)
            found.FX.SetActive(false);
    }

    void StartParticle(string aKey)
    {
        ParticleEntry found = ParticleSystems.Find(a => a.Key == aKey);
        if (found != null)
            for (int i = 0; i < found.ParticleSystem.Length; i++)
                found.ParticleSystem[i].Play();
    }

    void StopParticle(string aKey)
    {
        ParticleEntry found = ParticleSystems.Find(a => a.Key == aKey);
        if (found != null)
            for (int i = 0; i < found.ParticleSystem.Length; i++)
                found.ParticleSystem[i].Stop();
    }

    /// <summary>
    /// Enables the Animator before playing so a disabled one still responds.
    /// </summary>
    void PlayAnim(string aKey)
    {
        AnimEntry found = Anims.Find(a => a.Key == aKey);
        if (found != null)
        {
            found.Animator.enabled = true;
            found.Animator.Play(found.State);
        }
    }

    void TriggerAnim(string aKey)
    {
        AnimEntry found = Anims.Find(a => a.Key == aKey);
        if (found != null)
        {
            found.Animator.enabled = true;
            found.Animator.SetTrigger(found.Trigger);
        }
    }
}
