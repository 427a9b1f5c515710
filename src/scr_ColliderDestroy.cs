/*
 * Destroys the whole GameObject this script is on, not just the script.
 */
using UnityEngine;

public class scr_ColliderDestroy : MonoBehaviour
{
    public void Destroy()
    {
        Destroy(gameObject);
    }
}
