/*
 * GameTest builds a new Host for each test, with PlayerPrefs pointed at a new temporary file that
 * does not exist yet. It gives helpers to find objects and run Play script lines. Tests run one at
 * a time because they share static state such as Engine, Controls and PlayerPrefs.path. MenuTests
 * checks the volume sliders and the Quit button.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh game on the start's scenes, with its own settings file.</summary>
public abstract class GameTest
{
    protected Host host;

    protected GameTest()
    {
        // GetTempFileName creates the file, and deleting it lets each test start with no saved
        // settings.
        PlayerPrefs.path = Path.GetTempFileName();
        File.Delete(PlayerPrefs.path);
        host = new Host();
    }

    /// <summary>
    /// First throws when no object of the type, or none with that name, exists.
    /// </summary>
    protected static T Find<T>(string name = null) where T : Component =>
        Object.FindObjectsOfType<T>().First(c => name == null || c.gameObject.name == name);

    protected static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();

    protected void Play(params string[] lines)
    {
        foreach (string line in lines) host.Do(line);
    }

    /// <summary>
    /// Engine.Objects reaches objects by name, such as spawned clones, without a component type.
    /// </summary>
    protected static GameObject[] Named(string name) => Engine.Objects.Where(g => g.name == name).ToArray();

    protected static PlayerController Own() => All<PlayerController>().Single(p => p.GetComponent<Photon.Pun.PhotonView>().IsMine);

    /// <summary>
    /// The first wait lets the master server connect before the farm room is created.
    /// </summary>
    protected void EnterFarm() => Play("wait 0.1", "type farm", "click Create", "wait 0.2");
}

public class MenuTests : GameTest
{
    [Fact]
    public void VolumeSettingsAreRoundedSavedAndKeptAfterARestart()
    {
        Assert.Equal(0.5f, Find<Slider>("Music").value);
        Assert.Equal("0.5", Find<TMP_Text>("EffectsValue").text);

        // Values are rounded to one decimal: 0.73 gives 0.7 and 0.26 gives 0.3. Music goes to the
        // menu's AudioSource, and effects go to AudioListener.volume.
        host.Do("slide Music 0.73");
        host.Do("slide Effects 0.26");
        Assert.Equal("0.7", Find<TMP_Text>("MusicValue").text);
        Assert.Equal("0.3", Find<TMP_Text>("EffectsValue").text);
        Assert.Equal(0.7f, Find<MainMenu>().GetComponent<AudioSource>().volume);
        Assert.Equal(0.3f, AudioListener.volume);

        // A new Host on the same PlayerPrefs.path acts as a restart, so the saved values reload
        // and also reach the farm's music.
        host = new Host();
        Assert.Equal(0.7f, Find<Slider>("Music").value);
        Assert.Equal(0.3f, Find<Slider>("Effects").value);
        EnterFarm();
        Assert.Equal(0.7f, Find<GameMusic>().GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        host.Do("click Quit");
        // Quitting shows as the Engine.quit flag.
        Assert.True(Engine.quit);
    }
}
