using System;
using System.IO;
using Mirror;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class DungeonTest
{
    private readonly StringWriter _log = new StringWriter();
    protected readonly DungeonScene Scene;

    protected DungeonTest()
    {
        Console.SetOut(_log);
        PlayerLoop.Reset();
        Scene = DungeonScene.Load();
    }

    protected string Log => _log.ToString();
    protected EnemyAI.EnemyState EnemyState => Scene.Enemy.GetComponent<EnemyAI>().CurrentState;
    protected Rigidbody EnemyBone => Scene.Enemy.GetComponentInChildren<Rigidbody>();
    protected GameObject Player => NetworkClient.localPlayer.gameObject;
    protected Rigidbody PlayerHips => Player.GetComponentInChildren<Rigidbody>();
    protected PlayerMovement.PlayerState PlayerState => Player.GetComponent<PlayerMovement>().CurrentState;

    protected void StartHost() => StartHost(new Vector3(0, 0, 50));

    protected void StartHost(Vector3 playerPosition)
    {
        Scene.NetworkManager.StartHost();
        Player.transform.position = playerPosition;
        PlayerLoop.Frame();
    }

    protected static bool RunUntil(Func<bool> condition)
    {
        for (float end = Time.time + 10; !condition(); PlayerLoop.Frame())
            if (Time.time >= end) return false;
        return true;
    }
}
