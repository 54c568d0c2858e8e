/*
 * Tests the audio manager: loading sound banks under categories, playing sounds and music, and
 * per-category volume, pause and stop. CreateManager sets the category names on an inactive object
 * and activates it afterwards, so the manager starts with its categories known. Bank loads
 * complete over engine frames, so each test steps the loop before playing anything. Volume changes
 * also need a step before the audio source reflects them.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using Xunit;

public class Part004Tests : IDisposable
{
    static readonly RData SfxBank = new RData("Audio", "SfxBank", typeof(GameObject));

    public void Dispose() { EngineLoop.Reset(); }

    static AudioToolkitManager CreateManager()
    {
        var go = new GameObject("AudioManager");
        go.SetActive(false);
        var manager = go.AddComponent<AudioToolkitManager>();
        manager.m_Categories = new List<string> { "NONE", "SFX", "MUSIC" };
        go.SetActive(true);
        return manager;
    }

    /// <summary>
    /// Reads the volume actually set on the AudioSource, which is reached only through the concrete
    /// AudioObject.
    /// </summary>
    static float HeardVolume(IAudioObject aSound) { return ((AudioObject)aSound).GetComponent<AudioSource>().volume; }

    [Fact]
    public void BanksLoadAndCategoriesReachTheirSounds()
    {
        var manager = CreateManager();
        // The manager is the singleton instance, so AudioManager.Instance in the rest of the test
        // is this same object.
        Assert.Same(manager, MonoSingleton<AudioManager>.Instance);
        SoundBankInfo loaded = null;
        manager.LoadSoundBank(new SoundBankInfo(SfxBank, "SFX"), info => loaded = info);
        // Two steps let the bank finish loading and call back with its info.
        EngineLoop.Step(2);
        Assert.NotNull(loaded);
        Assert.True(AudioManager.Instance.IsSoundBankLoaded(SfxBank));
        Assert.NotNull(manager.GetComponentInChildren<AudioController>());

        IAudioObject beep = AudioManager.Instance.PlaySound("Beep");
        IAudioObject blip = AudioManager.Instance.PlaySound("Blip", 0.5f);
        Assert.True(beep.IsPlaying());
        // 0.5 was asked for and 0.25 is heard, so a further factor of 0.5 applies to Blip on top
        // of the call's volume.
        Assert.Equal(0.25f, HeardVolume(blip));

        AudioManager.Instance.SetCategoryVolume("SFX", 0.5f);
        EngineLoop.Step();
        // After one step, Beep's source volume has followed the new SFX volume of 0.5.
        Assert.Equal(0.5f, HeardVolume(beep));
        Assert.Equal(0.5f, AudioManager.Instance.GetCategoryVolume("SFX"));

        AudioManager.Instance.PauseCategory("SFX");
        Assert.True(beep.IsPaused());
        Assert.False(beep.IsPlaying());
        AudioManager.Instance.UnPauseCategory("SFX");
        Assert.True(beep.IsPlaying());

        IAudioObject stopped = null;
        // The completion callback fires inside StopSound, before StopSound returns true.
        beep.SetPlayingCompleteCallback(sound => stopped = sound);
        Assert.True(AudioManager.Instance.StopSound("Beep"));
        Assert.Same(beep, stopped);
        Assert.False(beep.IsPlaying());

        AudioManager.Instance.StopCategory("SFX");
        // The stopped objects are gone after the next step, leaving none in the scene.
        EngineLoop.Step();
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<AudioObject>());

        AudioManager.Instance.UnloadSoundBank(SfxBank);
        Assert.False(AudioManager.Instance.IsSoundBankLoaded(SfxBank));
    }

    [Fact]
    public void MusicFadesAndBankRules()
    {
        var manager = CreateManager();
        AudioManager.Instance.SetCategoryVolume("MUSIC", 0.4f);
        AudioManager.Instance.LoadSoundBank(new SoundBankInfo(SfxBank, "MUSIC"));
        EngineLoop.Step(2);

        // A bank loaded after its category's volume was set plays at that volume.
        IAudioObject music = AudioManager.Instance.PlayMusic("Beep");
        Assert.Equal(0.4f, HeardVolume(music));

        // Pausing with a fade counts as paused at once but keeps playing until the fade ends.
        Assert.True(AudioManager.Instance.PauseMusic(0.1f));
        Assert.True(AudioManager.Instance.IsMusicPaused);
        Assert.False(music.IsPaused(false));
        Assert.True(music.IsPlaying());
        // Six steps cover the 0.1 s fade, after which the music is paused for real.
        EngineLoop.Step(6);
        Assert.True(music.IsPaused(false));
        Assert.False(music.IsPlaying());

        // A new music replaces the one playing.
        IAudioObject next = AudioManager.Instance.PlayMusic("Blip");
        Assert.False(music.IsPlaying());
        // Stopping with a fade returns true and lets the next music play on until the fade ends.
        Assert.True(AudioManager.Instance.StopMusic(0.1f));
        Assert.True(next.IsPlaying());
        EngineLoop.Step(6);
        Assert.False(next.IsPlaying());
        // Nothing is left playing, so a second StopMusic returns false.
        Assert.False(AudioManager.Instance.StopMusic());

        // A bank is refused under another category than the one it was registered with, and an
        // unknown category is not changed.
        AudioManager.Instance.UnloadSoundBank(SfxBank);
        AudioManager.Instance.LoadSoundBank(new SoundBankInfo(SfxBank, "SFX"));
        AudioManager.Instance.SetCategoryVolume("VO", 0.1f);
        EngineLoop.Step(2);
        // After two steps the refused bank is still unloaded, the unknown VO reads 0, and with no
        // bank loaded PlaySound gives null.
        Assert.False(AudioManager.Instance.IsSoundBankLoaded(SfxBank));
        Assert.Equal(0f, AudioManager.Instance.GetCategoryVolume("VO"));
        Assert.Null(AudioManager.Instance.PlaySound("Beep"));
    }
}
