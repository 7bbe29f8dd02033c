/*
 * Checks the audio of the GameLevel scene: the constructor loads it before every test, Play.Do
 * scripts advance time and input, and Play.Playing, EngineHost.PlayingClips and the AudioSource
 * children of AudioManager.Instance show what sounds. Covered are the opening fade with its four
 * ambience loops, survival of those loops across a respawn, shutdown on leaving for the menu,
 * growth and reuse of the source pool, faded stops, ignored ids and the mixer values in the quiet
 * zone.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Level start, AudioManager and the ambience zone.</summary>
public class AudioTests
{
    public AudioTests() => Play.Scene("GameLevel");

    /// <summary>
    /// The true argument includes inactive children, so idle sources count toward the pool size.
    /// </summary>
    static AudioSource[] Pool => AudioManager.Instance.GetComponentsInChildren<AudioSource>(true);

    [Fact]
    public void LevelFadesInAndStartsItsAmbienceOnceEvenAfterAReload()
    {
        Assert.True(Play.Named("StartFade").GetComponent<Image>().color.a > 0.9f);
        Play.Do("wait 2");
        Assert.Null(Play.Named("StartFade"));
        SoundID[] loops = { SoundID.Amb_Skrip, SoundID.Amb_Volna_Loop, SoundID.Amb_MusicGame1, SoundID.Amb_SwayingRope };
        Assert.All(loops, id => Assert.Equal(1, Play.Playing(id)));

        CheckpointManager.Instance.RespawnPlayer();
        // Forty seconds give the random ambience one-shots time to be assigned to a pool source,
        // which the Contains check below needs.
        Play.Do("wait 40");
        Assert.All(loops, id => Assert.Equal(1, Play.Playing(id)));
        string[] pool = { "Amb_WaterDrop", "Amb_ObjectFall", "Amb_Seagulls", "Amb_DeckCreak" };
        Assert.Contains(Pool, s => s.clip != null && pool.Contains(s.clip.name));
    }

    [Fact]
    public void GoingToTheMenuStopsEverythingAndRemovesTheManager()
    {
        Play.Do("press escape", "click ExitToMenuButton");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(AudioManager.Instance == null);
        Assert.Empty(EngineHost.PlayingClips());
    }

    [Fact]
    public void PoolGrowsWhenBusyAndReusesIdleSources()
    {
        Play.Do("wait 0.5");
        int size = Pool.Length, busy = Pool.Count(s => s.isPlaying);
        for (int i = 0; i < size; i++) AudioManager.Instance.PlaySound(SoundID.Box_Hit);
        // Idle sources take the first requests and new ones the rest: with size 6 and busy 4, two
        // idle sources are reused and four are added, giving 10.
        Assert.Equal(size + busy, Pool.Length);
        Play.Do("wait 1.5");
        AudioManager.Instance.PlaySound(SoundID.Box_Hit);
        Assert.Equal(size + busy, Pool.Length);
    }

    [Fact]
    public void LoopingSoundIsNotDoubledButOneShotsAre()
    {
        AudioManager.Instance.PlaySound(SoundID.Amb_Skrip);
        AudioManager.Instance.PlaySoundAtPosition(SoundID.Amb_Skrip, Vector3.zero);
        AudioManager.Instance.PlaySound(SoundID.Rat_Hit);
        AudioManager.Instance.PlaySound(SoundID.Rat_Hit);
        Assert.Equal(1, Play.Playing(SoundID.Amb_Skrip));
        Assert.Equal(2, Play.Playing(SoundID.Rat_Hit));
    }

    [Fact]
    public void StopSoundWithFadeEndsAfterHalfASecond()
    {
        AudioManager.Instance.StopSound(SoundID.Amb_Skrip, true);
        Play.Do("wait 0.3");
        // The faded stop is expected to last more than 0.3 seconds and at most 0.6.
        Assert.Equal(1, Play.Playing(SoundID.Amb_Skrip));
        Play.Do("wait 0.3");
        Assert.Equal(0, Play.Playing(SoundID.Amb_Skrip));
    }

    [Fact]
    public void UnknownSoundIdPlaysNothing()
    {
        int before = EngineHost.PlayingClips().Count;
        AudioManager.Instance.PlaySound((SoundID)999);
        AudioManager.Instance.StopSound(SoundID.None);
        Assert.Equal(before, EngineHost.PlayingClips().Count);
    }

    [Fact]
    public void EnteringTheQuietZoneSetsItsVolumeAndKeepsTheSliderSetting()
    {
        Play.Scene("MainMenu");
        Play.Do("click SettingsButton", "slider AmbientSlider 0", "click SettingsBackButton", "click PlayButton", "hold d 8");
        Assert.True(Assets.Mixer.GetFloat("AmbientZoneVol", out float zone));
        Assert.Equal(-40f, zone);
        Assert.True(Assets.Mixer.GetFloat("AmbientVol", out float ambient));
        Assert.Equal(-80f, ambient);
    }
}
