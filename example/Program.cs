/*
 * Builds a fresh scene, runs one frame, prints a status line, then reads one command per line from
 * standard input. The first word picks the action and an optional integer second word is its
 * argument; a blank or unknown line prints the command list and advances no frame.
 */
using System;
using UnityEngine;

// The host: plays the player's commands, one a line, and prints the state after each.
Scene scene = new Scene();
scene.Run(1);
Console.WriteLine(Status());
for (string line; (line = Console.ReadLine()) != null;)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // The argument falls back to 1 when it is missing or not an integer, so "revive" watches the
    // video and "revive 0" closes it early.
    int n = words.Length > 1 && int.TryParse(words[1], out int number) ? number : 1;
    // One frame follows every recognised command at the end of the loop, so "run 5" asks for four
    // frames here and five run in all.
    Action press = (words.Length > 0 ? words[0] : "") switch
    {
        "start" => scene.Level.StartLevel,
        "next" => scene.Level.ProgressUp,
        "restart" => scene.Level.Restart,
        "revive" => () => { IronSource.ClosedEarly = n == 0; scene.Level.Revive(); },
        "reset" => scene.Level.Reset,
        "skin" => () => scene.SkinSelecter.SelectSkin(n),
        "sound" => scene.Music.SwitchSound,
        "drag" => () => scene.Drag(n),
        "run" => () => scene.Run(n - 1),
        _ => null
    };
    if (press == null)
    {
        Console.WriteLine("start, drag N, run N, next, restart, revive [0], reset, skin N, sound");
        continue;
    }
    press();
    scene.Run(1);
    Console.WriteLine(Status());
}

string Status() =>
    $"level {scene.Level.LevelNumber} (progress {scene.Level.ProgressLvL}) {scene.Level.LevelState} x {scene.Player.transform.position.x:0.0} " +
    $"rotation {scene.PlayerLogic.RotationX:0} lives {scene.PlayerLogic.Life} followers {GameObject.FindGameObjectsWithTag("Follower").Length} " +
    $"reward {scene.Level.RewardCount} coins {scene.MetaGame.coins} distance {scene.Level.ProgressDistance:0.0} fps {scene.Fps.text}";
