using UnityEngine;

public class scr_CreateLandEffect : MonoBehaviour
{
    public GameObject LandEffect;
    public Transform PlayerTransform;

    // Called by the end event of the jump clips.
    public void CreateLandEffect()
    {
        GameObject Effect = Instantiate(LandEffect);
        Effect.transform.position = transform.position;
        PlayerTransform.GetComponent<scr_PlayerLogic>().JumpEnd();
    }
}
