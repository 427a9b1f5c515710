/*
 * While isFollow is set, moves this object onto Player's position each physics step, with no
 * smoothing.
 */
using UnityEngine;

public class scr_CameraFollow : MonoBehaviour
{
    public GameObject Player;
    public bool isFollow;

    void FixedUpdate()
    {
        if (isFollow)
        {
            transform.position = Player.transform.position;
        }
    }
}
