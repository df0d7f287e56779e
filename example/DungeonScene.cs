/*
 * Builds the dungeon in code: ground, camera, audio, a network manager holding the player prefab,
 * two rooms under a handler, patrol points, an enemy with its state text, and two networked items.
 * Create makes each parentless object inactive and records it in _roots, and Add attaches a
 * component and writes its named fields. Build activates the roots only as its last step. The
 * player prefab and the inventory's test item are removed from _roots, so they stay inactive as
 * templates. The layer constants serve both as object layers and, shifted into bit masks, as the
 * masks handed to the enemy's components.
 */
using System.Collections.Generic;
using Cinemachine;
using FMODUnity;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.AI;

//The dungeon scene, built as Unity would load it: each object's serialized fields are set before it turns active
public class DungeonScene
{
    /// <summary>
    /// Each mask below is 1 shifted by a layer number: WallLayer 7 gives 128, DestinationLayer 6
    /// gives 64 and PlayerLayer 9 gives 512.
    /// </summary>
    public const int GroundLayer = 3, DestinationLayer = 6, WallLayer = 7, EnemyBoneLayer = 8, PlayerLayer = 9;

    public CustomNetworkManager NetworkManager;
    public GameObject PlayerPrefab, Enemy, TestItem, LargeObject;
    public RoomHandler[] Rooms;
    public DungeonHandler DungeonHandler;
    public TMP_Text StateText;

    /// <summary>
    /// Holds parentless objects only. Whatever is still in it when Build ends is switched on, and
    /// anything taken out stays inactive.
    /// </summary>
    private readonly List<GameObject> _roots = new List<GameObject>();

    public static DungeonScene Load()
    {
        var scene = new DungeonScene();
        scene.Build();
        return scene;
    }

    private void Build()
    {
        // A radius of 1000 centred at y = -1000 puts the sphere's top at y = 0, the height the
        // rest of the scene stands on.
        Add<SphereCollider>(Create("Ground", new Vector3(0, -1000, 0), layer: GroundLayer), ("radius", 1000f));
        Add<Camera>(Create("Main Camera", new Vector3(0, 10, -10)));

        GameObject audio = Create("AudioManager", Vector3.zero);
        Add<AudioManager>(audio);
        FMODEvents events = Add<FMODEvents>(audio);
        foreach (string sound in new[] { "dungeonAmbience", "playerFootsteps", "enemyFootsteps", "enemyNoiseHeard", "enemyChaseStarted", "itemPickUp", "weaponHit" })
            Serializer.Set(events, sound, new EventReference { Path = "event:/" + sound });

        GameObject inventoryTestItem = Create("TestItem", Vector3.zero);
        // Stays inactive because it is only handed to the Inventory as testItemPrefab. It shares
        // its name with the scene item built later.
        _roots.Remove(inventoryTestItem);
        PlayerPrefab = CreatePlayerPrefab(inventoryTestItem);

        GameObject manager = Create("NetworkManager", Vector3.zero);
        // Field names are strings given to Serializer.Set, so each must match the component's
        // field exactly. playerPrefab needs the prefab built just above.
        NetworkManager = Add<CustomNetworkManager>(manager, ("lobbyScene", "Lobby"), ("gameScene", "Game"), ("mainMenuScene", "MainMenu"), ("playerPrefab", PlayerPrefab));
        Add<SteamScript>(manager);

        Rooms = new[] { CreateRoom("Room A"), CreateRoom("Room B") };
        DungeonHandler = Add<DungeonHandler>(Create("DungeonHandler", Vector3.zero), ("rooms", Rooms));

        foreach (Vector3 point in new[] { new Vector3(-3, 0, 6), new Vector3(3, 0, 6), new Vector3(0, 0, 8) })
            Add<SphereCollider>(Create("Patrol Point", point, layer: DestinationLayer), ("isTrigger", true));

        Enemy = CreateEnemy();
        StateText = Add<TMP_Text>(Create("EnemyStateText", Vector3.zero));
        // Enemy must already exist, because the text component is wired to its EnemyAI.
        Add<EnemyStateText>(StateText.gameObject, ("_enemyAI", Enemy.GetComponent<EnemyAI>()), ("_text", StateText));

        TestItem = Create("TestItem", new Vector3(8, 1, -8));
        Add<NetworkIdentity>(TestItem);
        Add<SmallObject>(TestItem, ("IdentifierName", "TestItem"));
        Add<Rigidbody>(TestItem);
        Add<SphereCollider>(TestItem);

        LargeObject = Create("LargeObject", new Vector3(-8, 1.5f, -8));
        Add<NetworkIdentity>(LargeObject);
        Add<NavMeshObstacle>(LargeObject);
        Add<LargeObject>(LargeObject);
        Add<Rigidbody>(LargeObject);
        Add<SphereCollider>(LargeObject, ("radius", 1f));

        foreach (GameObject root in _roots) root.SetActive(true);
    }

    private GameObject CreatePlayerPrefab(GameObject inventoryTestItem)
    {
        GameObject player = Create("Player", new Vector3(0, 0, 12));
        // Taken out of the roots so the prefab stays inactive; players come from the network
        // manager's copies of it.
        _roots.Remove(player);
        Add<NetworkIdentity>(player);
        Add<PlayerMovement>(player);
        Add<PlayerHealth>(player);
        Add<PlayerSceneHandler>(player);
        Add<Inventory>(player, ("testItemPrefab", inventoryTestItem));
        Add<NoiseEmitter>(player);

        Transform orientation = Create("Orientation", Vector3.zero, player.transform).transform;
        // Child positions are local: 3 up and 5 back from the player, which puts the camera at (0,
        // 3, 7) for the prefab at (0, 0, 12).
        GameObject camera = Create("Camera", new Vector3(0, 3, -5), player.transform);
        Add<CameraMovement>(camera, ("playerOrientation", orientation), ("canRotate", true), ("canZoom", true), ("zoomSpeed", 2f), ("rotationSpeed", 90f));
        Add<CameraWallDetection>(camera, ("player", player.transform), ("wallLayer", (LayerMask)(1 << WallLayer)));
        GameObject virtualCamera = Create("Virtual Camera", Vector3.zero, camera.transform);
        Add<CinemachineVirtualCamera>(virtualCamera, ("enabled", false));
        Add<CinemachineFramingTransposer>(virtualCamera);

        // Only the hips are on PlayerLayer, while the player root stays on layer 0, so masks of 1
        // << PlayerLayer reach the player through this collider alone.
        GameObject hips = Create("Hips", Vector3.up, player.transform, PlayerLayer);
        Add<SphereCollider>(hips);
        // Starts kinematic, which PlayerRagdoll treats as ragdoll off. The player has no Animator,
        // so PlayerRagdoll's animator switch finds none.
        Add<PlayerRagdoll>(player, ("ragdollRigidbodies", new[] { Add<Rigidbody>(hips, ("isKinematic", true)) }));
        return player;
    }

    private RoomHandler CreateRoom(string name)
    {
        GameObject room = Create(name, Vector3.zero);
        Add<Renderer>(Create("Floor", Vector3.zero, room.transform));
        return Add<RoomHandler>(room);
    }

    private GameObject CreateEnemy()
    {
        GameObject enemy = Create("Enemy", Vector3.zero);
        GameObject model = Create("Model", Vector3.zero, enemy.transform);
        Add<Animator>(model);
        // EnemyBoneLayer is in none of the masks built here, so the enemy's sight and attack masks
        // skip its own hips.
        GameObject hips = Create("Hips", Vector3.up, model.transform, EnemyBoneLayer);
        Add<SphereCollider>(hips, ("radius", 0.3f));
        GameObject weapon = Create("Weapon", new Vector3(0, 1, 1), model.transform);
        Add<SphereCollider>(weapon, ("isTrigger", true), ("enabled", false));

        Add<NetworkIdentity>(enemy);
        Add<NavMeshAgent>(enemy);
        Add<EnemyAI>(enemy, ("patrolSpeed", 2f), ("chaseSpeed", 4f), ("destinationLayerMask", (LayerMask)(1 << DestinationLayer)),
            ("isWalkingStates", new List<EnemyAI.EnemyState> { EnemyAI.EnemyState.Patrol, EnemyAI.EnemyState.Chase, EnemyAI.EnemyState.Investigate }),
            ("isAttackingStates", new List<EnemyAI.EnemyState> { EnemyAI.EnemyState.Attack }),
            ("isStandingUpStates", new List<EnemyAI.EnemyState> { EnemyAI.EnemyState.StandUp }));
        Add<EnemyRagdoll>(enemy, ("ragdollRigidbodies", new[] { Add<Rigidbody>(hips, ("isKinematic", true)) }));
        Add<EnemyFOV>(enemy, ("targetMask", (LayerMask)(1 << PlayerLayer)), ("obstacleMask", (LayerMask)(1 << WallLayer)));
        EnemyAttack attack = Add<EnemyAttack>(enemy, ("attackDamage", 25), ("attackForce", 10f), ("playerRigidbodiesLayerMask", (LayerMask)(1 << PlayerLayer)));
        Add<EnemyNoiseListener>(enemy);
        Add<SphereCollider>(enemy);
        Add<EnemyAnimationEvents>(model);
        Add<EnemyWeapon>(weapon, ("_enemyAttack", attack));
        return enemy;
    }

    private GameObject Create(string name, Vector3 localPosition, Transform parent = null, int layer = 0)
    {
        var gameObject = new GameObject(name) { layer = layer };
        if (parent)
        {
            gameObject.transform.SetParent(parent);
        }
        else
        {
            gameObject.SetActive(false);
            _roots.Add(gameObject);
        }
        // Set after parenting, so for a child the position counts from its parent.
        gameObject.transform.localPosition = localPosition;
        return gameObject;
    }

    /// <summary>
    /// Adds the component, then writes each (name, value) pair in order. new() restricts T to
    /// components with a parameterless constructor.
    /// </summary>
    private static T Add<T>(GameObject gameObject, params (string name, object value)[] fields) where T : Component, new()
    {
        T component = gameObject.AddComponent<T>();
        foreach (var (name, value) in fields)
            Serializer.Set(component, name, value);
        return component;
    }
}
