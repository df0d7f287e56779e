using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static EnemyAI.EnemyState;

public class EnemyTests : DungeonTest
{
    private EnemyFOV FOV => Scene.Enemy.GetComponent<EnemyFOV>();
    private Collider Weapon => Scene.Enemy.GetComponentInChildren<EnemyWeapon>().GetComponent<Collider>();

    [Fact]
    public void GameStartsAndTheEnemyPatrolsSeesChasesAndStrikesThePlayer()
    {
        Scene.NetworkManager.StartHost();
        var states = new HashSet<string>();
        for (int frame = 0; frame < 1500; frame++)
        {
            PlayerLoop.Frame();
            states.Add(Scene.StateText.text);
        }
        Assert.Contains("SERVER: Player joined with ID: 0", Log);
        Assert.Subset(states, new HashSet<string> { "Patrol", "Chase", "Attack", "Idle" });
        Assert.Contains("one-shot event:/weaponHit", Log);
        Assert.True(Player.GetComponent<PlayerHealth>().currentHealth < 100);
    }

    [Fact]
    public void EnemyPatrolsToDestinationsWithinItsSearchRadius()
    {
        var farPoint = new GameObject("Far Point") { layer = DungeonScene.DestinationLayer };
        farPoint.AddComponent<SphereCollider>();
        farPoint.transform.position = new Vector3(0, 0, -30);
        StartHost();
        Vector3[] points = { new Vector3(-3, 0, 6), new Vector3(3, 0, 6), new Vector3(0, 0, 8) };
        bool reachedPoint = false;
        float lowestZ = 0;
        for (int frame = 0; frame < 1000; frame++)
        {
            PlayerLoop.Frame();
            Vector3 position = Scene.Enemy.transform.position;
            reachedPoint |= points.Any(p => Vector3.Distance(p, position) < 0.5f);
            lowestZ = Math.Min(lowestZ, position.z);
        }
        Assert.True(reachedPoint && lowestZ > -1 && EnemyState == Patrol);
    }

    [Fact]
    public void EnemyChasesTheNearestPlayerInSight()
    {
        StartHost(new Vector3(0, 0, 6));
        GameObject nearerPlayer = Scene.NetworkManager.ConnectClient().identity.gameObject;
        nearerPlayer.transform.position = new Vector3(0, 0, 4);
        PlayerLoop.Run(0.25f);
        Assert.Same(nearerPlayer.GetComponentInChildren<Collider>().transform, FOV.closestTarget);
        Assert.Equal(Chase, EnemyState);
    }

    [Fact]
    public void EnemyDoesNotSeeAPlayerBehindItOrBehindAWall()
    {
        StartHost(new Vector3(0, 0, -4));
        PlayerLoop.Run(0.25f);
        Assert.Null(FOV.closestTarget);
        var wall = new GameObject("Wall") { layer = DungeonScene.WallLayer };
        wall.AddComponent<SphereCollider>().radius = 1;
        wall.transform.position = new Vector3(0, 1, 3);
        Player.transform.position = new Vector3(0, 0, 6);
        PlayerLoop.Run(0.25f);
        Assert.Null(FOV.closestTarget);
    }

    [Fact]
    public void EnemyDoesNotChaseARagdolledOrDeadPlayer()
    {
        StartHost(new Vector3(0, 0, 6));
        foreach (var state in new[] { PlayerMovement.PlayerState.Ragdoll, PlayerMovement.PlayerState.Death })
        {
            Player.GetComponent<PlayerMovement>().CurrentState = state;
            PlayerLoop.Run(0.25f);
            Assert.NotNull(FOV.closestTarget);
            Assert.Equal(Patrol, EnemyState);
        }
    }

    [Fact]
    public void EnemyStrikesAPlayerWithinReachThenIdlesFourToEightSeconds()
    {
        StartHost(new Vector3(0, 0, 3));
        Assert.True(RunUntil(() => EnemyState == Attack));
        Assert.True(Scene.Enemy.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(1).IsName("enemySwingMelee"));
        Assert.Equal(75, Player.GetComponent<PlayerHealth>().currentHealth);
        Assert.Equal(PlayerMovement.PlayerState.Ragdoll, PlayerState);
        Assert.NotEqual(0, PlayerHips.velocity.magnitude);
        Assert.Contains("one-shot event:/weaponHit", Log);
        Assert.False(Weapon.enabled);
        PlayerLoop.Run(1);
        Assert.Equal(Idle, EnemyState);
        Player.transform.position = new Vector3(0, 0, 50);
        float idleSince = Time.time;
        RunUntil(() => EnemyState != Idle);
        Assert.InRange(Time.time - idleSince, 4f, 8.05f);
        Assert.Equal(Patrol, EnemyState);
    }

    [Fact]
    public void WeaponHitOutsideTheAttackOrOnAnotherLayerDoesNothing()
    {
        StartHost();
        EnemyAttack attack = Scene.Enemy.GetComponent<EnemyAttack>();
        attack.HandleWeaponAttack(PlayerHips.GetComponent<Collider>());
        Scene.Enemy.GetComponent<EnemyAI>().CurrentState = Attack;
        attack.HandleWeaponAttack(Player.AddComponent<SphereCollider>());
        Assert.Equal(100, Player.GetComponent<PlayerHealth>().currentHealth);
        Assert.DoesNotContain("weaponHit", Log);
    }

    [Fact]
    public void EnemyInvestigatesANoiseAndPatrolsOnArrival()
    {
        var heard = new Vector3(0, 0, -5);
        StartHost(heard);
        NoiseEmitter emitter = Player.GetComponent<NoiseEmitter>();
        Scene.Enemy.GetComponent<NavMeshAgent>().SetDestination(Vector3.zero);
        PlayerLoop.Frame();
        emitter.EmitSound(8);
        Assert.Equal(Investigate, EnemyState);
        Assert.Equal(heard, Scene.Enemy.GetComponent<EnemyNoiseListener>().lastHeardPosition);
        Assert.Equal(8, emitter.currentNoise);
        Player.transform.position = new Vector3(0, 0, 50);
        PlayerLoop.Run(0.2f);
        Assert.Equal(0, emitter.currentNoise);
        Assert.True(RunUntil(() => EnemyState == Patrol));
        Assert.True(Vector3.Distance(heard, Scene.Enemy.transform.position) < 0.5f);
    }

    [Fact]
    public void NoiseIsIgnoredFromOtherPlayersAndWhileChasingAttackingKnockedDownOrStandingUp()
    {
        StartHost(new Vector3(0, 0, 3));
        NoiseEmitter otherEmitter = Scene.NetworkManager.ConnectClient().identity.GetComponent<NoiseEmitter>();
        otherEmitter.EmitSound(50);
        Assert.Equal(0, otherEmitter.currentNoise);
        Assert.Equal(Patrol, EnemyState);
        foreach (EnemyAI.EnemyState state in new[] { Chase, Attack, Ragdoll, StandUp })
        {
            if (state == Ragdoll) Scene.Enemy.GetComponent<EnemyRagdoll>().CmdEnableRagdoll();
            Assert.True(RunUntil(() => EnemyState == state));
            Player.GetComponent<NoiseEmitter>().EmitSound(50);
            Assert.Equal(state, EnemyState);
        }
    }

    [Fact]
    public void EnemyIsKnockedOverOnceAndStandsUpAfterTheKnockoutTime()
    {
        StartHost();
        EnemyRagdoll ragdoll = Scene.Enemy.GetComponent<EnemyRagdoll>();
        Animator animator = Scene.Enemy.GetComponentInChildren<Animator>();
        ragdoll.CmdEnableRagdoll();
        float knockedAt = Time.time;
        PlayerLoop.Frame();
        Assert.Equal(Ragdoll, EnemyState);
        Assert.False(Scene.Enemy.GetComponent<NavMeshAgent>().enabled || animator.enabled || EnemyBone.isKinematic);
        PlayerLoop.Run(2);
        ragdoll.CmdEnableRagdoll();
        Assert.True(RunUntil(() => EnemyState == StandUp));
        Assert.InRange(Time.time - knockedAt, 4.95f, 5.05f);
        Assert.True(animator.enabled && Scene.Enemy.GetComponent<NavMeshAgent>().enabled);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("enemyStandUpB"));
        PlayerLoop.Run(2);
        Assert.Equal(Idle, EnemyState);
    }

    [Fact]
    public void GetUpSequenceAlignsTheEnemyToItsHipsAndMakesTheBonesKinematic()
    {
        StartHost();
        Scene.Enemy.GetComponent<EnemyRagdoll>().CmdEnableRagdoll();
        PlayerLoop.Frame();
        var hips = new Vector3(4, 1, 2);
        EnemyBone.transform.position = hips;
        Scene.Enemy.GetComponent<EnemyRagdoll>().StartGetUpSequence();
        Assert.True(Vector3.Distance(new Vector3(4, 0, 2), Scene.Enemy.transform.position) < 0.05f);
        Assert.True(Vector3.Distance(hips, EnemyBone.transform.position) < 0.001f);
        Assert.True(EnemyBone.isKinematic);
    }

    [Fact]
    public void AnimationEventsSwitchTheWeaponAndPlayFootsteps()
    {
        StartHost();
        GameObject model = Scene.Enemy.GetComponentInChildren<Animator>().gameObject;
        model.SendMessage("EnableWeaponCollider");
        Assert.True(Weapon.enabled);
        model.SendMessage("DisableWeaponCollider");
        Assert.False(Weapon.enabled);
        model.SendMessage("PlayFootstepSound");
        Assert.Contains($"one-shot event:/enemyFootsteps at {model.transform.position}", Log);
    }

    [Fact]
    public void StateTextShowsTheEnemyState()
    {
        StartHost();
        Assert.Equal("Patrol", Scene.StateText.text);
    }
}
