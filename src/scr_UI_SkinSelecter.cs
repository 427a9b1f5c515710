/*
 * Keeps skin ownership and the chosen skin in PlayerPrefs and applies the choice to the player.
 * Start copies saved ownership into the meta-game's owned flags and applies the saved skin.
 * SelectSkin buys an unowned skin when the coins cover its price, then saves and applies it. Reset
 * clears every skin past the first and selects skin 0.
 */
using UnityEngine;

public class scr_UI_SkinSelecter : MonoBehaviour
{
    public GameObject Player;
    public GameObject MetaGame;
    public GameObject[] Skins;

    void Start()
    {
        scr_MetaGame MetaGameScript = MetaGame.GetComponent<scr_MetaGame>();
        for (int i = 0; i < Skins.Length; i++)
        {
            // Skin 0 is always owned. Any other skin is owned only when its saved flag is 1; for
            // example, "SkinButtons_Owned1" = 1 marks skin 1 as owned.
            MetaGameScript.SkinButtons_Owned[i] = i == 0 || PlayerPrefs.GetInt("SkinButtons_Owned" + i) == 1;
        }

        Player.GetComponent<scr_PlayerLogic>().SetSkin(Skins[PlayerPrefs.GetInt("SelectedSkin")]);
    }

    public void SelectSkin(int Number)
    {
        if (Number < 0 || Number >= Skins.Length)
        {
            return;
        }

        scr_MetaGame MetaGameScript = MetaGame.GetComponent<scr_MetaGame>();
        if (MetaGameScript.SkinButtons_Owned[Number] == false)
        {
            // Too few coins leaves the selection unchanged: 10 coins against a price of 20 keeps
            // skin 0.
            if (MetaGameScript.coins < MetaGameScript.SkinButtons_Price[Number])
            {
                return;
            }

            MetaGameScript.GiveCoins(-MetaGameScript.SkinButtons_Price[Number]);
            MetaGameScript.SkinButtons_Owned[Number] = true;
            PlayerPrefs.SetInt("SkinButtons_Owned" + Number, 1);
        }

        // An owned skin skips the payment, so reselecting it costs nothing.
        PlayerPrefs.SetInt("SelectedSkin", Number);
        Player.GetComponent<scr_PlayerLogic>().SetSkin(Skins[Number]);
    }

    public void Reset()
    {
        for (int i = 1; i < Skins.Length; i++)
        {
            MetaGame.GetComponent<scr_MetaGame>().SkinButtons_Owned[i] = false;
            PlayerPrefs.SetInt("SkinButtons_Owned" + i, 0);
        }

        SelectSkin(0);
    }
}
