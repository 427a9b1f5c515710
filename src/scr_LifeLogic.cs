/*
 * Deactivates its own GameObject when setHide is called.
 */
using UnityEngine;

public class scr_LifeLogic : MonoBehaviour
{
    public void setHide()
    {
        this.gameObject.SetActive(false);
    }
}
