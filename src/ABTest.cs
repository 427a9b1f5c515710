/*
 * Puts the player in group 1 or 0 at even odds once, keeps it in PlayerPrefs, and sets the flag
 * for group 1.
 */
using UnityEngine;

public class ABTest : MonoBehaviour
{
    public bool ABTest_Game_WithCoins;

    void Awake()
    {
        int Group = PlayerPrefs.GetInt("ABTest_Game_WithCoins", Random.Range(0f, 1f) < 0.5f ? 1 : 0);
        PlayerPrefs.SetInt("ABTest_Game_WithCoins", Group);
        ABTest_Game_WithCoins = Group == 1;
    }
}
