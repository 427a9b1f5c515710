/*
 * Hands its transform to the scene's scr_LevelController at Start; Finish only shows the effect
 * object.
 */
using UnityEngine;

public class scr_Finish : MonoBehaviour
{
    public GameObject FinishEffect;

    void Start()
    {
        FindObjectOfType<scr_LevelController>().CalculateDistanceLevel(transform);
    }

    public void Finish()
    {
        FinishEffect.SetActive(true);
    }
}
