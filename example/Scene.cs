/*
 * Builds the object graph the game scripts read and drives it frame by frame. The constructor
 * calls Engine.Clear, hangs templates for the follower, land effect, two skins and two levels
 * under an inactive Prefabs root, and then creates the player, camera rig, level controller with
 * its materials and meta-game, skin selector, music and FPS objects. It sets the references each
 * script reads along the way. Run and Drag then advance frames, and Drag also moves the Input
 * mouse.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The scene Unity would load: placeholders wired to the game's scripts; and the host's frames and drags.
public class Scene
{
    public GameObject Player, CameraRoot, Camera, LevelController;
    public scr_PlayerLogic PlayerLogic;
    public scr_LevelController Level;
    public scr_MetaGame MetaGame;
    public scr_UI_SkinSelecter SkinSelecter;
    public scr_MusicController Music;
    public Text Fps;
    GameObject Prefabs;

    public Scene()
    {
        Engine.Clear();
        Prefabs = Make("Prefabs");
        // In Unity an inactive parent leaves its children inactive in the hierarchy, so the
        // templates take no part until copied; the follower template is not among the five
        // followers the tests count.
        Prefabs.SetActive(false);
        GameObject Follower = Make("Follower", Prefabs, "Follower");
        scr_FollowerLogic FollowerLogic = Follower.AddComponent<scr_FollowerLogic>();
        // The follower's mesh sits one unit above it. The tests check each trailing mesh at the
        // player's position plus FollowerDifPos times its number, plus a recorded rotation applied
        // to this (0, 1, 0) offset.
        FollowerLogic.Mesh = Make("Mesh", Follower, "Untagged", 0, 1);
        FollowerLogic.Mesh.AddComponent<Renderer>();
        GameObject LandEffect = Make("LandEffect", Prefabs, "LandEffect");
        // The shield colours are (0, 1, 1) and (1, 0, 1); after skin 1 is selected, the tests
        // expect (1, 0, 1) on its trails.
        GameObject[] Skins = { Skin("Skin0", new Color(0, 1, 1), LandEffect), Skin("Skin1", new Color(1, 0, 1), LandEffect) };

        Player = Make("Player");
        PlayerLogic = Player.AddComponent<scr_PlayerLogic>();
        PlayerLogic.InputScript = Player.AddComponent<scr_PlayerInput>();
        scr_PlayerSoundPlay Sound = Player.AddComponent<scr_PlayerSoundPlay>();
        Sound.SoundLongJump = new AudioClip { name = "LongJump" };
        Sound.SoundShortJump = new AudioClip { name = "ShortJump" };
        Sound.SoundHit = new AudioClip { name = "Hit" };
        Player.AddComponent<AudioSource>();
        PlayerLogic.Follower = Follower;
        // The player starts with a copy of the first skin; the skin selector's Start then calls
        // SetSkin with the saved choice.
        PlayerLogic.Mesh = Object.Instantiate(Skins[0]);
        PlayerLogic.Mesh.transform.SetParent(Player.transform);
        PlayerLogic.Mesh.GetComponent<scr_Player_Skin>().Player = Player;

        CameraRoot = Make("CameraRoot");
        CameraRoot.AddComponent<scr_CameraFollow>().Player = Player;
        Camera = Make("Camera", CameraRoot, "Untagged", -5, 2);
        Camera.AddComponent<scr_CameraShake>();
        // None of the camera's clips has an end event; the tests read the active clip name to tell
        // a long, short or no-coins jump apart.
        Camera.AddComponent<Animation>().clips.AddRange(new[] { Clip("anim_CameraFieldOfView", 1, null), Clip("anim_CameraFieldOfView_NoCoins", 1, null), Clip("anim_CameraFieldOfView_Short", 0.5f, null) });
        PlayerLogic.CameraRoot = CameraRoot;
        PlayerLogic.Camera = Camera;
        // The tests treat this object being active in the hierarchy as the player being mid-jump.
        PlayerLogic.Particle_JumpCameraEffect = Make("JumpCameraEffect", Camera);

        LevelController = Make("LevelController");
        PlayerLogic.LevelController = LevelController;
        Level = LevelController.AddComponent<scr_LevelController>();
        Level.Player = Player;
        // Each level is a list of (tag, x) items. The finish x shows up in the tests as the
        // level's start distance: 170 for the first level and 120 for the second.
        Level.Levels = new[]
        {
            LevelPrefab(("Coin", 10), ("Coin", 12), ("Collider", 20), ("Collider", 24), ("Life", 30), ("Jumper", 50), ("Collider", 70),
                ("SpeedChanger", 100), ("SpeedChanger", 110), ("Collider", 120), ("Jumper_Short", 130), ("Coin", 140), ("Finish", 170)),
            LevelPrefab(("Collider", 20), ("Life", 25), ("Coin", 30), ("SpeedChanger", 35), ("Jumper", 40), ("Jumper_Short", 90), ("Finish", 120))
        };
        Level.MinNumberRepeat = 1;
        // There are four tube, five collider and three background materials. The tests map
        // progress levels 1 to 5 onto them, and progress 4 and 5 both get Tube3 and Background2.
        Level.TubeMaterials = Materials("Tube", 4);
        Level.ColliderMaterials = Materials("Collider", 5);
        Level.BackgroundMaterials = Materials("Background", 3);
        LevelController.AddComponent<ABTest>();
        MetaGame = LevelController.AddComponent<scr_MetaGame>();
        MetaGame.CoinsText = Make("CoinsText");
        MetaGame.CoinsText.AddComponent<Text>();
        // Prices and owned flags are read by skin index, so both arrays need one entry per skin in
        // Skins.
        MetaGame.SkinButtons_Price = new[] { 0, 20 };
        MetaGame.SkinButtons_Owned = new bool[2];

        Level.SkinSelecterUI = Make("SkinSelecter");
        SkinSelecter = Level.SkinSelecterUI.AddComponent<scr_UI_SkinSelecter>();
        SkinSelecter.Player = Player;
        // The selector gets the LevelController object, not the component, and looks up
        // scr_MetaGame on it with GetComponent.
        SkinSelecter.MetaGame = LevelController;
        SkinSelecter.Skins = Skins;

        GameObject MusicObject = Make("Music");
        Music = MusicObject.AddComponent<scr_MusicController>();
        // The music starts playing here. The tests find it stopped once the game runs with no
        // SoundOn save, and playing again after SwitchSound.
        MusicObject.AddComponent<AudioSource>().Play();
        GameObject FpsObject = Make("FPS");
        Fps = FpsObject.AddComponent<Text>();
        FpsObject.AddComponent<scr_ShowFPS>().fpsText = Fps;
    }

    /// <summary>
    /// The tag is set at creation, and x and y are relative to the parent; with no parent the
    /// object stays at the root. For example, the camera at (-5, 2) sits five units behind and two
    /// above CameraRoot, and the tests compare against that rest position to detect shake.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, string tag = "Untagged", float x = 0, float y = 0)
    {
        GameObject Obj = new GameObject(name) { tag = tag };
        Obj.transform.SetParent(parent?.transform);
        Obj.transform.localPosition = new Vector3(x, y, 0);
        return Obj;
    }

    static Material[] Materials(string name, int count) => Enumerable.Range(0, count).Select(i => new Material { name = name + i }).ToArray();

    /// <summary>
    /// An end event, when given, is placed at the clip's length so it fires as the clip finishes.
    /// The jump clips call CreateLandEffect at 1 and at 0.5.
    /// </summary>
    static AnimationClip Clip(string name, float length, string endEvent)
    {
        AnimationClip Clip = new AnimationClip { name = name, length = length };
        if (endEvent != null)
        {
            Clip.events.Add((length, endEvent));
        }
        return Clip;
    }

    GameObject Skin(string name, Color ShieldColor, GameObject LandEffect)
    {
        GameObject Skin = Make(name, Prefabs, "Untagged", 0, 1);
        scr_Player_Skin PlayerSkin = Skin.AddComponent<scr_Player_Skin>();
        PlayerSkin.BodyMaterial = new Material { name = name };
        PlayerSkin.Shield = Make("Shield", Skin);
        PlayerSkin.Shield.AddComponent<Renderer>().material = new Material { color = ShieldColor };
        PlayerSkin.ShieldTrail = Make("ShieldTrail", Skin).AddComponent<TrailRenderer>();
        PlayerSkin.AirTrail = new[] { Make("AirTrail", Skin).AddComponent<TrailRenderer>(), Make("AirTrail", Skin).AddComponent<TrailRenderer>() };
        Skin.AddComponent<scr_CreateLandEffect>().LandEffect = LandEffect;
        Skin.AddComponent<Collider>().radius = 0.4f;
        Skin.AddComponent<Animation>().clips.AddRange(new[] { Clip("anim_PlayerJump", 1, "CreateLandEffect"), Clip("anim_PlayerJump_Short", 0.5f, "CreateLandEffect") });
        return Skin;
    }

    // A tube with items along its top; the finish is a ring round it.
    GameObject LevelPrefab(params (string tag, float x)[] Items)
    {
        GameObject Level = Make("Level", Prefabs);
        Make("Tube", Level, "Tube").AddComponent<Renderer>();
        Make("Background", Level, "Background").AddComponent<Renderer>();
        // With SpeedRotate 90, the tests see a quarter turn about x after 50 frames, which is
        // about one second at the 50 to 51 frames per second the FPS test reads.
        Make("Rotator", Level, "Untagged", 35, -1).AddComponent<scr_Rotator>().SpeedRotate = 90;
        foreach ((string tag, float x) in Items)
        {
            // The finish sits on the tube's axis as a ring of radius 1.5. Every other item sits
            // one unit up on the surface with radius 0.4.
            GameObject Item = Make(tag, Level, tag, x, tag == "Finish" ? 0 : 1);
            Item.AddComponent<Collider>().radius = tag == "Finish" ? 1.5f : 0.4f;
            switch (tag)
            {
                case "Collider":
                    // The renderer lets a colour-scheme material be put on each collider, and the
                    // tests read that material's name back.
                    Item.AddComponent<Renderer>();
                    Item.AddComponent<scr_ColliderDestroy>();
                    break;
                case "Life":
                    Item.AddComponent<scr_LifeLogic>();
                    break;
                case "Coin":
                    Item.AddComponent<AudioSource>().clip = new AudioClip { name = "Coin" };
                    Item.AddComponent<scr_Coin>().Mesh = Make("Mesh", Item);
                    break;
                case "Finish":
                    Item.AddComponent<scr_Finish>().FinishEffect = Make("FinishEffect", Item);
                    // The finish effect stays hidden until the finish is reached; the tests find
                    // it active once the level is complete.
                    Item.GetComponent<scr_Finish>().FinishEffect.SetActive(false);
                    break;
            }
        }
        return Level;
    }

    public void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
        }
    }

    // The player's drag: press, move by the pixels, let go; a frame each.
    public void Drag(int pixels)
    {
        // Press and release each take a frame of their own, so a drag always lasts three frames.
        // The mouse position is never reset, so successive drags add up.
        Input.mouseButton = true;
        Engine.Frame();
        Input.mousePosition += new Vector3(pixels, 0, 0);
        Engine.Frame();
        Input.mouseButton = false;
        Engine.Frame();
    }
}
