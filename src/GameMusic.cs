/*
 * Applies the saved music volume, or 0.5 if none is stored, to this object's AudioSource.
 */
using UnityEngine;

public class GameMusic : MonoBehaviour
{
    private void Awake()
    {
        GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("musicvolume", 0.5f);
    }
}
