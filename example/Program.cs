/*
 * Hosts the dungeon for args[0] seconds (default 30), stepping frames and printing the enemy state
 * text whenever it changes.
 */
using System;
using UnityEngine;

float seconds = args.Length > 0 ? float.Parse(args[0]) : 30f;
DungeonScene scene = DungeonScene.Load();
scene.NetworkManager.StartHost();
string stateText = null;
while (Time.time < seconds)
{
    PlayerLoop.Frame();
    if (scene.StateText.text != stateText)
    {
        stateText = scene.StateText.text;
        Console.WriteLine($"[{Time.time:F2} s] Enemy state: {stateText}");
    }
}
