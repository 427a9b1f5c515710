/*
 * Keeps the AudioSource enabled only while the SoundOn preference is the string "true". Awake
 * disables it, Update polls the preference every frame, and SwitchSound flips the stored value.
 */
using UnityEngine;

public class scr_MusicController : MonoBehaviour
{
    private void Awake()
    {
        gameObject.GetComponent<AudioSource>().enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (PlayerPrefs.GetString("SoundOn") == "true")
        {
            gameObject.GetComponent<AudioSource>().enabled = true;
        }
        else
        {
            gameObject.GetComponent<AudioSource>().enabled = false;
        }
            
    }

    public void SwitchSound()
    {
        // Any other value, including an unset one, counts as off, so the first switch turns sound
        // on.
        if (PlayerPrefs.GetString("SoundOn") == "true")
        {
            PlayerPrefs.SetString("SoundOn", "false");
        }
        else
        {
            PlayerPrefs.SetString("SoundOn", "true");
        }
    }
}
