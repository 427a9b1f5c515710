/*
 * Collecting hides the mesh and turns off the collider, and plays the sound at the given pitch
 * only if SoundOn is "true".
 */
using UnityEngine;

public class scr_Coin : MonoBehaviour
{
    public GameObject Mesh;

    public void Collect(float pitch)
    {
        if (PlayerPrefs.GetString("SoundOn") == "true")
        {
            GetComponent<AudioSource>().pitch = pitch;
            GetComponent<AudioSource>().Play();
        }

        Mesh.SetActive(false);
        GetComponent<Collider>().enabled = false;
    }
}
