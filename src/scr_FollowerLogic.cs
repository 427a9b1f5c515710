/*
 * Places follower Number at the player's position plus Number times FollowerDifPos, turned to
 * LastRotation[Number], or to the last entry when Number is past the end.
 */
using UnityEngine;

public class scr_FollowerLogic : MonoBehaviour
{
    public int Number;
    public GameObject player;
    public GameObject Mesh;

    void FixedUpdate()
    {
        scr_PlayerLogic PlayerLogic = player.GetComponent<scr_PlayerLogic>();
        Quaternion Rotation = PlayerLogic.LastRotation[Mathf.Min(Number, PlayerLogic.LastRotation.Length - 1)];
        transform.SetPositionAndRotation(player.transform.position + (PlayerLogic.FollowerDifPos * Number), Rotation);
    }
}
