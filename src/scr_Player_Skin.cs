/*
 * On Start, passes the player transform to scr_CreateLandEffect and hides the shield. It then
 * gives the shield trail and every air trail the shield material's color as their start color.
 */
using UnityEngine;

public class scr_Player_Skin : MonoBehaviour
{
    public Material BodyMaterial;
    public GameObject Shield;
    public TrailRenderer ShieldTrail;
    public TrailRenderer[] AirTrail = new TrailRenderer[2];
    public GameObject Player;

    // Start is called before the first frame update
    void Start()
    {
        GetComponent<scr_CreateLandEffect>().PlayerTransform = Player.transform;

        Shield.SetActive(false);
        // The color is read after the shield is hidden, since the renderer's material stays
        // readable while its object is inactive.
        ShieldTrail.startColor = Shield.GetComponent<Renderer>().material.color;

        for(int i = 0; i < AirTrail.Length; i++){
            AirTrail[i].startColor = Shield.GetComponent<Renderer>().material.color;
        }
    }
}
