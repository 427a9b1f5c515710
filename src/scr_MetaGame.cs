/*
 * Keeps the coin balance: Start loads it from PlayerPrefs, GiveCoins adds to it and saves it, and
 * both write it into a UI Text.
 */
using UnityEngine;

public class scr_MetaGame : MonoBehaviour
{
    public GameObject CoinsText;
    public int coins;

    public GameObject[] SkinButtons;
    public int[] SkinButtons_Price;
    public bool[] SkinButtons_Owned;

    void Start(){
        coins = PlayerPrefs.GetInt("coins");
        SetCoinsText();
    }

    public void GiveCoins(int value){
        coins += value;
        PlayerPrefs.SetInt("coins", coins);
        SetCoinsText();
    }

    void SetCoinsText(){
        CoinsText.GetComponent<UnityEngine.UI.Text>().text = coins.ToString();
    }
}
