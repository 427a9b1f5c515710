/*
 * Runs the level loop for the game. Start sets up ads, moves every entry of Levels aside, loads
 * saved progress from PlayerPrefs and builds the current level. BuildLevel swaps the previous
 * level instance for a copy of Levels[LevelNumber], resets the player and recolors tagged objects
 * by ProgressLvL. Past the last entry it wraps LevelNumber to MinNumberRepeat and goes through
 * Restart. ProgressUp pays coins, advances and saves both counters, then rebuilds after a short
 * delay. While LevelState is Start, FixedUpdate tracks the x distance left to the end point given
 * to CalculateDistanceLevel, and restarts count toward showing an interstitial ad.
 */
using UnityEngine;

public class scr_LevelController : MonoBehaviour
{
    public GameObject[] Levels = new GameObject[100];
    public GameObject Player;
    public float ProgressDistance = 9999;
    public int ProgressLvL = 1;
    public GameObject SkinSelecterUI;
    private GameObject PreviousLevel;
    public int LevelNumber;
    public int MinNumberRepeat;
    public Enum_LevelState LevelState;
    public Vector3 ProgressStartPosition;
    public Vector3 ProgressEndPositionPosition;
    public float ProgressStartDistance;
    public int RewardCount;
    public Material[] ColliderMaterials = new Material[1];
    public Material[] TubeMaterials = new Material[1];
    public Material[] BackgroundMaterials = new Material[1];
    private int ColorScheme;
    private int Interstitial_ScreenCount;
    private int Interstitial_ScreenCountToShow = 3;

    public enum Enum_LevelState { NotStart, Start, Complete, Restart }

    void InitAds(){
        // The SDK is initialized with the Android key before the manager's own Init and
        // interstitial preload; Start then requests an interstitial load directly as well.
        IronSource.Agent.init(VelmeRix.IronSourceManager.IRONSOURCE_ANDROID_KEY);
        VelmeRix.IronSourceManager.Instance.Init();
        VelmeRix.IronSourceManager.Instance.PreloadInterstitial();
    }

    void Start()
    {
        InitAds();

        IronSource.Agent.loadInterstitial();

        ProgressStartPosition = Player.transform.position;

        ProgressDistance = 9999;

        LevelState = Enum_LevelState.NotStart;

        for (int i = 0; i < Levels.Length; i++)
        {
            // Moves each source level object to x = -100; BuildLevel works on instantiated copies
            // placed at the origin.
            Levels[i].transform.SetPositionAndRotation(new Vector3(-100,0,0), new Quaternion(0,180,0,0));
        }

        // ProgressLvL defaults to 1 on a fresh install, while LevelNumber defaults to 0, the first
        // slot of Levels.
        ProgressLvL = PlayerPrefs.GetInt("ProgressLvL", 1);

        LevelNumber = PlayerPrefs.GetInt("LevelNumber");

        BuildLevel();
    }

    void FixedUpdate()
    {
        if (LevelState == Enum_LevelState.Start)
        {
            Progress();
        }
    }

    public void Reset()
    {
        ProgressLvL = 1;
        LevelNumber = 0;

        PlayerPrefs.SetInt("ProgressLvL", ProgressLvL);
        PlayerPrefs.SetInt("LevelNumber", LevelNumber);

        SkinSelecterUI.GetComponent<scr_UI_SkinSelecter>().Reset();

        // Re-running Start repeats ad setup and rebuilds from the zeroed counters.
        Start();
    }

    public void StartLevel()
    {
        LevelState = Enum_LevelState.Start;
    }

    public void ProgressUp()
    {
        GetComponent<scr_MetaGame>().GiveCoins(RewardCount);
        ProgressLvL++;
        PlayerPrefs.SetInt("ProgressLvL", ProgressLvL);
        LevelNumber++;
        PlayerPrefs.SetInt("LevelNumber", LevelNumber);
        // Invoke looks BuildLevel up by name, so renaming that method breaks this delay of 0.25
        // seconds.
        Invoke("BuildLevel", 0.25f);
    }

    public void BuildLevel()
    {
        LevelState = Enum_LevelState.NotStart;

        // With 100 slots, LevelNumber 0 to 99 builds a level, and 100 takes the wrap branch.
        if (LevelNumber < Levels.Length)
        {
            Destroy(PreviousLevel);
            PreviousLevel = Instantiate(Levels[LevelNumber]);
            PreviousLevel.transform.SetPositionAndRotation(new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0));
            Player.GetComponent<scr_PlayerLogic>().Reset();

            Colorize();
            RewardCount = 0;

            // When the test flag turns coins off, every object tagged Coin is destroyed, including
            // those in the level just instantiated. Destroy is deferred to the end of the frame,
            // so each re-query returns the same objects and the index stays in range.
            if (GetComponent<ABTest>().ABTest_Game_WithCoins == false){
                for(int i = 0; i < GameObject.FindGameObjectsWithTag("Coin").Length; i++){
                    Destroy(GameObject.FindGameObjectsWithTag("Coin")[i]);
                }
            }
        }
        else
        {
            // The wrapped index is saved, and Restart calls BuildLevel again with it; this rebuild
            // also counts toward an interstitial.
            LevelNumber = MinNumberRepeat;
            PlayerPrefs.SetInt("LevelNumber", LevelNumber);
            Restart();
        }
    }

    public void CalculateDistanceLevel(Transform EndPointTransform)
    {
        ProgressEndPositionPosition = EndPointTransform.position;

        // Only x is measured: a start at x 0 and an end at x 50 give 50.
        ProgressStartDistance = ProgressEndPositionPosition.x - ProgressStartPosition.x;
    }

    void Progress()
    {
        if (ProgressLvL >= 0)
        {
            // Shrinks as the player moves toward +x and goes negative past the end point.
            ProgressDistance = ProgressEndPositionPosition.x - Player.transform.position.x;
        }
    }

    public void RestartLevel()
    {
        // Only changes state, which stops Progress updates; rebuilding happens through Restart.
        LevelState = Enum_LevelState.Restart;
    }

    public void Restart()
    {
        Player.GetComponent<scr_PlayerLogic>().Reset();

        BuildLevel();

        InsterstitialCountUp();
    }

    void Colorize()
    {
        int TubeColor = 0;
        int ColliderColor = 0;
        int BackgroundColor = 0;
        ColorScheme = 0;

        // Later checks override earlier ones. ProgressLvL 6 gives 2, 12 gives 3, 10 gives 4 and 7
        // gives 0.
        if(ProgressLvL % 2 == 0){
            ColorScheme = 1;
        }

        if (ProgressLvL % 3 == 0)
        {
            ColorScheme = 2;
        }

        if (ProgressLvL % 4 == 0)
        {
            ColorScheme = 3;
        }

        if (ProgressLvL % 5 == 0)
        {
            ColorScheme = 4;
        }

        // The highest indices used are tube 3, collider 4 and background 2, so those arrays need
        // at least 4, 5 and 3 materials.
        switch (ColorScheme)
        {
            case 0:
                TubeColor = 0;
                ColliderColor = 1;
                BackgroundColor = 0;
                break;
            case 1:
                TubeColor = 1;
                ColliderColor = 0;
                BackgroundColor = 0;
                break;
            case 2:
                TubeColor = 2;
                ColliderColor = 2;
                BackgroundColor = 1;
                break;
            case 3:
                TubeColor = 3;
                ColliderColor = 3;
                BackgroundColor = 2;
                break;
            case 4:
                TubeColor = 3;
                ColliderColor = 4;
                BackgroundColor = 2;
                break;
        }

        // Tag searches find only active objects, so inactive parts of the level keep their old
        // materials.
        GameObject[] Tubes = GameObject.FindGameObjectsWithTag("Tube");
        foreach(GameObject Obj in Tubes)
        {
            Obj.GetComponent<Renderer>().material = TubeMaterials[TubeColor];
        }

        GameObject[] Colliders = GameObject.FindGameObjectsWithTag("Collider");
        foreach (GameObject Obj in Colliders)
        {
            Obj.GetComponent<Renderer>().material = ColliderMaterials[ColliderColor];
        }

        GameObject[] Backgrounds = GameObject.FindGameObjectsWithTag("Background");
        foreach (GameObject Obj in Backgrounds)
        {
            Obj.GetComponent<Renderer>().material = BackgroundMaterials[BackgroundColor];
        }
    }

    public void Revive()
    {
        // Without an available rewarded video nothing happens. A completed video revives the
        // player, resumes Start and clears the interstitial count. A failed one marks the level
        // for restart.
        if (IronSource.Agent.isRewardedVideoAvailable()){
            VelmeRix.IronSourceManager.Instance.ShowVideoForReward((isSuccess) => {
                if (isSuccess){
                    Player.GetComponent<scr_PlayerLogic>().Revive();
                    LevelState = Enum_LevelState.Start;
                    InterstitialCountReset();
                }else{
                    RestartLevel();
                }
            },() => {});
        }
    }

    public void InsterstitialCountUp()
    {
        // Restarts count only once ProgressLvL is above 3. With the threshold 3, counts 1 and 2
        // pass, and 3 resets the count and shows an ad.
        if (ProgressLvL > 3){
            Interstitial_ScreenCount++;
        }

        if (Interstitial_ScreenCount >= Interstitial_ScreenCountToShow)
        {
            InterstitialCountReset();
            InterstitialShow();
        }

        // The preload runs one step before the threshold, at count 2. After a show the count is 0,
        // so no load is requested then.
        if (Interstitial_ScreenCount >= (Interstitial_ScreenCountToShow - 1))
        {
            IronSource.Agent.loadInterstitial();
        }
    }

    public void InterstitialCountReset()
    {
        Interstitial_ScreenCount = 0;
    }

    void InterstitialShow()
    {
        // If no interstitial is ready, the count has already been reset, so this chance is
        // skipped.
        if (IronSource.Agent.isInterstitialReady())
        {
            VelmeRix.IronSourceManager.Instance.ShowInterstitial((isSuccess) => { });
        }
    }
}
