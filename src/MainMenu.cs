/*
 * Handles the menu volume settings. Start loads the saved music and effect volumes into the
 * sliders, labels and audio. Each slider handler rounds its value, then shows, stores and applies
 * it. Effect volume goes to AudioListener.volume, which scales all audio.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    AudioSource themeSong;
    public Slider musicSlider;
    public TMP_Text musicValue;
    public Slider effectSlider;
    public TMP_Text effectValue;

    public void Start()
    {
        themeSong = GetComponent<AudioSource>();
        musicSlider.value = PlayerPrefs.GetFloat("musicvolume", 0.5f);
        musicValue.text = PlayerPrefs.GetFloat("musicvolume", 0.5f).ToString();
        themeSong.volume = PlayerPrefs.GetFloat("musicvolume", 0.5f);
        effectSlider.value = PlayerPrefs.GetFloat("effectvolume", 0.5f);
        effectValue.text = PlayerPrefs.GetFloat("effectvolume", 0.5f).ToString();
        AudioListener.volume = PlayerPrefs.GetFloat("effectvolume", 0.5f);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

     public void MusicSlider(float value)
    {
       // Rounds to one decimal using Math.Round's default to-even rule, so 0.46 becomes 0.5 and
       // 0.25 becomes 0.2.
       float roundvalue =  (float)System.Math.Round(value, 1);
        musicValue.text = roundvalue.ToString();
        PlayerPrefs.SetFloat("musicvolume", roundvalue);
        // Reads the value back from PlayerPrefs, so the AudioSource gets the stored, rounded
        // value.
        themeSong.volume = PlayerPrefs.GetFloat("musicvolume", 0.5f);
    }

    public void EffectSlider(float value)
    {
        float roundvalue = (float)System.Math.Round(value, 1);
        effectValue.text = roundvalue.ToString();
        PlayerPrefs.SetFloat("effectvolume", roundvalue);
        AudioListener.volume = PlayerPrefs.GetFloat("effectvolume", 0.5f);
    }
}
