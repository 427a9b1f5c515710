/*
 * Plays one of three clips through the object's AudioSource, but only when the SoundOn preference
 * is "true".
 */
using UnityEngine;

public class scr_PlayerSoundPlay : MonoBehaviour
{
    public AudioClip SoundLongJump;
    public AudioClip SoundShortJump;
    public AudioClip SoundHit;


    public enum Sounds { LongJump, ShortJump, Hit }

    public void Play(Sounds sound)
    {
        if (PlayerPrefs.GetString("SoundOn") == "true")
        {
            // Each play gets a random pitch between 0.8 and 1.3, so repeated sounds vary. All
            // three clips share this single source, so a new play replaces whatever clip is
            // sounding.
            gameObject.GetComponent<AudioSource>().pitch = Random.Range(0.8f, 1.3f);
            switch (sound)
            {
                case Sounds.LongJump:
                    gameObject.GetComponent<AudioSource>().clip = SoundLongJump;
                    gameObject.GetComponent<AudioSource>().Play();
                    break;
                case Sounds.ShortJump:
                    gameObject.GetComponent<AudioSource>().clip = SoundShortJump;
                    gameObject.GetComponent<AudioSource>().Play();
                    break;
                case Sounds.Hit:
                    gameObject.GetComponent<AudioSource>().clip = SoundHit;
                    gameObject.GetComponent<AudioSource>().Play();
                    break;
            }
        }
    }
}
