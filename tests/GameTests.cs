/*
 * Plays the game through Scene frames and checks movement, damage, pickups, jumps, rewards, level
 * progress, ads, skins, sound and frame rate. PlayerPrefs, IronSource.ClosedEarly, console output
 * and the engine's objects are static and shared, so the tests run one at a time. Each test starts
 * by wiping the saves, turning on the coins A/B group and capturing console output, so ad and
 * vibration messages can be asserted. NewGame then builds a scene and runs two frames. RunUntil
 * gives up after 1000 frames and then fails its assertion.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using State = scr_LevelController.Enum_LevelState;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh install in the A/B group with coins; PlayerPrefs set before NewGame are the saves.
public class GameTests
{
    Scene Scene;
    StringWriter Output = new StringWriter();
    scr_PlayerLogic Player => Scene.PlayerLogic;
    scr_LevelController Level => Scene.Level;
    float X => Scene.Player.transform.position.x;
    string Sound => Scene.Player.GetComponent<AudioSource>().clip?.name;
    scr_Player_Skin Skin => Player.Mesh.GetComponent<scr_Player_Skin>();
    bool Jumping => Player.Particle_JumpCameraEffect.activeInHierarchy;
    string Clips => Player.Mesh.GetComponent<Animation>().clip.name + " " + Scene.Camera.GetComponent<Animation>().clip.name + " " + Sound;

    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("ABTest_Game_WithCoins", 1);
        IronSource.ClosedEarly = false;
        Console.SetOut(Output);
    }

    void NewGame(bool start = false, int lives = 5)
    {
        Scene = new Scene();
        Player.LifeOnStart = lives;
        Scene.Run(2);
        if (start) Level.StartLevel();
    }

    void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++) Scene.Run(1);
        Assert.True(done());
    }

    void RunTo(float x) => RunUntil(() => X >= x);
    void RunTo(State State) => RunUntil(() => Level.LevelState == State);
    static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);

    [Fact]
    public void NewStartRestoresTheSavedLevel()
    {
        PlayerPrefs.SetInt("ProgressLvL", 7);
        PlayerPrefs.SetInt("LevelNumber", 1);
        NewGame();
        // Level number 1 is the second level, whose finish at 120 becomes the start distance; the
        // default five lives give five followers.
        Assert.Equal((7, 1, State.NotStart, 120f, 0f, 5, 5), (Level.ProgressLvL, Level.LevelNumber, Level.LevelState, Level.ProgressStartDistance, X, Player.Life, Tagged("Follower").Length));
    }

    [Fact]
    public void RunMovesOnWithCameraAndFollowersTrailing()
    {
        NewGame(true);
        Scene.Drag(270);
        Assert.Equal(2.7f, X, 3);
        Assert.Equal(X, Scene.CameraRoot.transform.position.x);
        Assert.NotEqual(Player.LastRotation[1], Player.LastRotation[5]);
        foreach (scr_FollowerLogic f in Tagged("Follower").Select(f => f.GetComponent<scr_FollowerLogic>()))
            Assert.True((f.Mesh.transform.position - Scene.Player.transform.position - Player.FollowerDifPos * f.Number - Player.LastRotation[f.Number] * new Vector3(0, 1, 0)).magnitude < 0.001f);
    }

    [Fact]
    public void DragTurnsRoundTheTubeAndInvertControllTurnsBack()
    {
        NewGame(true);
        Scene.Drag(270);
        Assert.True(Player.MeshRotate > 0);
        Scene.Run(10);
        // After the drag settles, the rotation is 315. The same drag with InvertControll brings it
        // to 360 and turns the mesh the other way.
        Assert.Equal(315, Player.RotationX);
        Player.InputScript.InvertControll = true;
        Scene.Drag(270);
        Assert.Equal(360, Player.RotationX);
        Assert.True(Player.MeshRotate < 0);
    }

    [Fact]
    public void ObstacleCostsALifeAndRaisesTheShield()
    {
        NewGame(true);
        RunUntil(() => Player.Life == 4);
        // The first collider, at x 20, costs a life and a follower and is destroyed, leaving three
        // of the four. The shield goes up and the camera is moved off its (-5, 2) rest.
        Assert.Equal((4, 3, true), (Tagged("Follower").Length, Tagged("Collider").Length, Skin.Shield.activeInHierarchy));
        Assert.Contains("vibrate", Output.ToString());
        Assert.NotEqual(new Vector3(-5, 2, 0), Scene.Camera.transform.localPosition);
        RunTo(25);
        // The collider at 24 is destroyed while the shield is up, without costing a life.
        Assert.Equal((4, 2), (Player.Life, Tagged("Collider").Length));
        RunUntil(() => !Skin.Shield.activeInHierarchy);
    }

    [Fact]
    public void LifePickupAddsAFollowerWithTheNextNumber()
    {
        NewGame(true);
        RunTo(31);
        // The hit at 20 removed a follower; the life pickup at 30 restores the fifth life and a
        // follower, so the numbers run 1 to 5 again.
        Assert.Equal((0, 5), (Tagged("Life").Length, Player.Life));
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Tagged("Follower").Select(f => f.GetComponent<scr_FollowerLogic>().Number).OrderBy(n => n));
    }

    [Fact]
    public void SpeedChangersSwitchTheShieldOnAndOff()
    {
        NewGame(true);
        RunTo(100);
        float x = X;
        Scene.Run(1);
        // The speed changer at 100 raises the shield, and the next frame moves the player 0.7
        // along x; the one at 110 drops the shield.
        Assert.Equal((true, x + 0.7f), (Skin.Shield.activeInHierarchy, X));
        RunTo(110);
        Assert.False(Skin.Shield.activeInHierarchy);
    }

    [Fact]
    public void JumpsPassObstaclesAndLandOnTheClipsEndEvent()
    {
        PlayerPrefs.SetString("SoundOn", "true");
        NewGame(true);
        RunUntil(() => Jumping);
        Assert.Equal("anim_PlayerJump anim_CameraFieldOfView LongJump", Clips);
        RunUntil(() => !Jumping);
        // The long jump at 50 clears the collider at 70: no life is lost, the colliders at 70 and
        // 120 remain, and the clip's end event leaves one land effect.
        Assert.Equal((5, 2, 1), (Player.Life, Tagged("Collider").Length, Tagged("LandEffect").Length));
        RunUntil(() => Jumping);
        Assert.Equal("anim_PlayerJump_Short anim_CameraFieldOfView_Short ShortJump", Clips);
        RunUntil(() => !Jumping);
    }

    [Fact]
    public void RotatorTurnsRoundX()
    {
        NewGame();
        Transform Rotator = MonoBehaviour.FindObjectOfType<scr_Rotator>().transform;
        Quaternion Start = Rotator.rotation;
        Scene.Run(50);
        // After 50 frames, the rotator's up vector points where its forward vector started: a
        // quarter turn about x.
        Assert.True((Rotator.rotation * new Vector3(0, 1, 0) - Start * new Vector3(0, 0, 1)).magnitude < 0.001f);
    }

    [Fact]
    public void CoinsAddToTheRewardWithAPitchRisingWithinASecond()
    {
        PlayerPrefs.SetString("SoundOn", "true");
        NewGame(true);
        RunTo(141);
        Assert.Equal(3, Level.RewardCount);
        // The coins at 10 and 12 come within a second of each other, so the second plays at pitch
        // 1.1; the one at 140 is back at 1.
        Assert.Equal(new[] { 1f, 1.1f, 1f }, Tagged("Coin").Select(c => MathF.Round(c.GetComponent<AudioSource>().pitch, 3)));
    }

    [Fact]
    public void WithoutCoinsTheFinishRewardsTheLivesLeft()
    {
        PlayerPrefs.SetInt("ABTest_Game_WithCoins", 0);
        NewGame(true);
        Assert.Empty(Tagged("Coin"));
        RunUntil(() => Jumping);
        Assert.Contains("_NoCoins", Clips);
        RunTo(State.Complete);
        // Without coins, the level has no coin items, the no-coins camera clip plays, and the
        // finish pays 10 per life left.
        Assert.Equal(10 * Player.Life, Level.RewardCount);
    }

    [Fact]
    public void DistanceCountsDownToTheFinishAndNextLevelPaysTheReward()
    {
        NewGame(true);
        RunTo(160);
        Assert.Equal(Level.ProgressStartDistance - X, Level.ProgressDistance, 3);
        RunTo(State.Complete);
        Assert.Equal((false, true), (Scene.CameraRoot.GetComponent<scr_CameraFollow>().isFollow, MonoBehaviour.FindObjectOfType<scr_Finish>().FinishEffect.activeInHierarchy));
        Assert.Contains("vibrate: pattern 30", Output.ToString());
        Level.ProgressUp();
        Scene.Run(12);
        // Twelve frames after ProgressUp the state is still Complete, but 3 coins, progress 2 and
        // level 1 are already saved. Three frames later the level is back at x 0 with the second
        // level's 120 and no reward. A further ProgressUp from that last level keeps level 1.
        Assert.Equal((State.Complete, 3, 2, 1), (Level.LevelState, PlayerPrefs.GetInt("coins"), PlayerPrefs.GetInt("ProgressLvL"), PlayerPrefs.GetInt("LevelNumber")));
        Scene.Run(3);
        Assert.Equal((State.NotStart, 0f, 120f, 0), (Level.LevelState, X, Level.ProgressStartDistance, Level.RewardCount));
        Level.ProgressUp();
        Scene.Run(14);
        Assert.Equal((1, 1), (Level.LevelNumber, PlayerPrefs.GetInt("LevelNumber")));
    }

    [Theory]
    [InlineData(1, "Tube0 Collider1 Background0")]
    [InlineData(2, "Tube1 Collider0 Background0")]
    [InlineData(3, "Tube2 Collider2 Background1")]
    [InlineData(4, "Tube3 Collider3 Background2")]
    [InlineData(5, "Tube3 Collider4 Background2")]
    public void ColourSchemeFollowsTheProgressLevel(int Progress, string Materials)
    {
        PlayerPrefs.SetInt("ProgressLvL", Progress);
        NewGame();
        // Progress 2 uses Collider0, and progress 4 and 5 share the last tube and background.
        Assert.Equal(Materials, string.Join(" ", new[] { "Tube", "Collider", "Background" }.Select(t => Tagged(t)[0].GetComponent<Renderer>().material.name)));
    }

    [Fact]
    public void EveryThirdRestartFromLevelFourShowsAnInterstitial()
    {
        PlayerPrefs.SetInt("ProgressLvL", 3);
        NewGame();
        // Three restarts at progress 3 show no ad. At progress 4 the first two restarts show none
        // either, and each returns to x 0 with five lives and followers; the third restart shows
        // the interstitial.
        for (int i = 0; i < 3; i++) Level.Restart();
        PlayerPrefs.SetInt("ProgressLvL", 4);
        NewGame(true);
        Scene.Run(30);
        Level.Restart();
        Level.Restart();
        Scene.Run(1);
        Assert.Equal((State.NotStart, 0f, 5, 5, false), (Level.LevelState, X, Player.Life, Tagged("Follower").Length, Output.ToString().Contains("interstitial")));
        Level.Restart();
        Assert.Contains("interstitial", Output.ToString());
    }

    [Fact]
    public void ReviveReturnsToTheLastJumpWhenTheVideoIsWatched()
    {
        PlayerPrefs.SetInt("ProgressLvL", 4);
        NewGame(false, 1);
        // These two restarts make the restart at 565 the third, yet the test asserts that it shows
        // no interstitial.
        Level.Restart();
        Level.Restart();
        Level.StartLevel();
        Scene.Drag(540);
        RunTo(40);
        Scene.Drag(-540);
        RunTo(State.Restart);
        Assert.False(Player.Mesh.activeInHierarchy);
        Level.Revive();
        Scene.Run(1);
        Assert.Equal((State.Start, 1, 1, true), (Level.LevelState, Player.Life, Tagged("Follower").Length, Player.Mesh.activeInHierarchy));
        // A watched video revives into Start with one life and one follower, back near the jumper
        // at 50.
        Assert.InRange(X, 49, 51);
        Level.Restart();
        Assert.DoesNotContain("interstitial", Output.ToString());
        Scene.Run(50);
        Level.StartLevel();
        RunTo(State.Restart);
        Level.Revive();
        // With no jump passed yet, the revive puts the player back at x 0.
        Assert.Equal(0f, X);
        IronSource.ClosedEarly = true;
        RunTo(State.Restart);
        Level.Revive();
        // A video closed early grants no revive: the state stays Restart with no lives.
        Assert.Equal((State.Restart, 0), (Level.LevelState, Player.Life));
    }

    [Fact]
    public void ResetGoesBackToTheFirstLevelAndSkin()
    {
        PlayerPrefs.SetInt("ProgressLvL", 5);
        PlayerPrefs.SetInt("LevelNumber", 1);
        PlayerPrefs.SetInt("SkinButtons_Owned1", 1);
        PlayerPrefs.SetInt("SelectedSkin", 1);
        NewGame(true);
        Scene.Run(10);
        Level.Reset();
        Scene.Run(2);
        // Reset returns to progress 1 and the first level, whose finish is at 170, at x 0. It also
        // switches to skin 0, and skin 1 is no longer owned in the meta-game.
        Assert.Equal((1, 0, 1, 0, false, "Skin0", 0f, 170f), (Level.ProgressLvL, Level.LevelNumber, PlayerPrefs.GetInt("ProgressLvL"),
            PlayerPrefs.GetInt("LevelNumber"), Scene.MetaGame.SkinButtons_Owned[1], Skin.BodyMaterial.name, X, Level.ProgressStartDistance));
    }

    [Fact]
    public void SkinsAreBoughtWithTheLoadedCoinsAndKeptForTheNextStart()
    {
        PlayerPrefs.SetInt("coins", 10);
        NewGame();
        Assert.Equal("10", Scene.MetaGame.CoinsText.GetComponent<UnityEngine.UI.Text>().text);
        Scene.SkinSelecter.SelectSkin(1);
        // Skin 1 costs 20 against 10 coins, and indices 2 and -1 are out of range, so none of
        // these calls changes the coins or the skin.
        Scene.SkinSelecter.SelectSkin(2);
        Scene.SkinSelecter.SelectSkin(-1);
        Assert.Equal((10, "Skin0"), (Scene.MetaGame.coins, Skin.BodyMaterial.name));
        Scene.MetaGame.GiveCoins(20);
        Scene.SkinSelecter.SelectSkin(1);
        Scene.SkinSelecter.SelectSkin(0);
        // Skin 1 was bought for 20 of the 30 coins, so switching back to skin 0 and then to skin 1
        // again costs nothing more.
        Scene.SkinSelecter.SelectSkin(1);
        Scene.Run(1);
        // A frame later, the follower mesh has the skin's body material and the trails have its
        // shield colour.
        Material Body = Tagged("Follower")[0].GetComponent<scr_FollowerLogic>().Mesh.GetComponent<Renderer>().material;
        Assert.Equal((10, "Skin1", "Skin1", new Color(1, 0, 1), new Color(1, 0, 1)), (Scene.MetaGame.coins, Skin.BodyMaterial.name, Body.name, Skin.ShieldTrail.startColor, Skin.AirTrail[1].startColor));
        NewGame();
        Assert.Equal("Skin1", Skin.BodyMaterial.name);
    }

    [Fact]
    public void SoundButtonSwitchesMusicAndPlayerSounds()
    {
        NewGame(true);
        AudioSource Music = Scene.Music.GetComponent<AudioSource>();
        // With no SoundOn save the music stays stopped until SwitchSound starts it.
        Assert.False(Music.isPlaying);
        Scene.Music.SwitchSound();
        RunUntil(() => Player.Life == 4);
        Assert.Equal((true, "Hit"), (Music.isPlaying, Sound));
        Assert.InRange(Scene.Player.GetComponent<AudioSource>().pitch, 0.8f, 1.3f);
        Scene.Music.SwitchSound();
        RunUntil(() => Jumping);
        // With sound off, the jump leaves the player's clip at Hit and the music stopped.
        Assert.Equal((false, "Hit"), (Music.isPlaying, Sound));
    }

    [Fact]
    public void FpsTextShowsTheFrameRate()
    {
        NewGame();
        Scene.Run(200);
        Assert.InRange(int.Parse(Scene.Fps.text), 50, 51);
    }
}
