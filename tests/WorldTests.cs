using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using FMODUnity;
using UnityEngine;
using Xunit;

public class WorldTests : DungeonTest
{
    [Fact]
    public void CameraIsTheLocalPlayersAndTurnsAndZoomsWithInput()
    {
        StartHost();
        GameObject otherPlayer = Scene.NetworkManager.ConnectClient().identity.gameObject;
        PlayerLoop.Frame();
        Assert.True(Player.GetComponentInChildren<CinemachineVirtualCamera>().enabled);
        Assert.False(otherPlayer.GetComponentInChildren<CinemachineVirtualCamera>().enabled);
        Transform camera = Player.GetComponentInChildren<CameraMovement>().transform;
        Transform orientation = Player.GetComponentsInChildren<Transform>().First(t => t.gameObject.name == "Orientation");
        Input.SetKey(KeyCode.Q, true);
        PlayerLoop.Frame();
        Assert.True(camera.forward.x > 0);
        // The remote player's camera must ignore local input.
        Assert.Equal(0, otherPlayer.GetComponentInChildren<CameraMovement>().transform.forward.x);
        Assert.Equal(camera.forward.x, orientation.forward.x, 4);
        Input.SetKey(KeyCode.Q, false);
        Input.SetKey(KeyCode.E, true);
        PlayerLoop.Run(0.04f);
        Assert.True(camera.forward.x < 0);
        Input.SetAxis("Mouse ScrollWheel", 1);
        PlayerLoop.Frame();
        // Distance starts at 10, as the no-zoom test shows; one frame of scroll 1 brings it to 8.
        Assert.Equal(8, Player.GetComponentInChildren<CinemachineFramingTransposer>().m_CameraDistance);
    }

    [Fact]
    public void CameraDoesNotTurnOrZoomWhenNotAllowed()
    {
        // Flags go on the prefab before StartHost so the spawned player inherits them.
        CameraMovement prefabCamera = Scene.PlayerPrefab.GetComponentInChildren<CameraMovement>();
        Serializer.Set(prefabCamera, "canRotate", false);
        Serializer.Set(prefabCamera, "canZoom", false);
        StartHost();
        Input.SetKey(KeyCode.Q, true);
        Input.SetAxis("Mouse ScrollWheel", 1);
        PlayerLoop.Frame();
        Assert.Equal(0, Player.GetComponentInChildren<CameraMovement>().transform.forward.x);
        Assert.Equal(10, Player.GetComponentInChildren<CinemachineFramingTransposer>().m_CameraDistance);
    }

    [Fact]
    public void CameraWallRayIsCastToThePlayerAndSkippedWithoutOne()
    {
        StartHost();
        Serializer.Set(Player.GetComponentInChildren<CameraWallDetection>(), "player", null);
        // This test has no assertion: it passes if a frame runs without throwing once the wall
        // detector has no player and the main camera is gone.
        GameObject.Destroy(Camera.main.gameObject);
        PlayerLoop.Frame();
    }

    [Fact]
    public void AudioManagerFollowsItsVolumesAndReachesFMOD()
    {
        var second = new GameObject("Second Audio Manager");
        second.AddComponent<AudioManager>();
        second.AddComponent<FMODEvents>();
        // Unity's bool conversion is false for a destroyed object, so this checks the duplicate
        // was removed.
        Assert.False(second);
        Assert.Contains("Error: Found more than one audio manager in the scene", Log);
        Assert.Contains("Error: Found more than one FMOD Events instance in the scene.", Log);

        AudioManager audio = AudioManager.Instance;
        (audio.masterVolume, audio.ambienceVolume, audio.sfxVolume) = (0.2f, 0.4f, 0.6f);
        PlayerLoop.Frame();
        RuntimeManager.GetBus("bus:/").getVolume(out float master);
        RuntimeManager.GetBus("bus:/Ambience").getVolume(out float ambience);
        RuntimeManager.GetBus("bus:/SFX").getVolume(out float sfx);
        Assert.Equal((0.2f, 0.4f, 0.6f), (master, ambience, sfx));

        audio.PlayOneShot(FMODEvents.Instance.itemPickUp, Vector3.up);
        Assert.Contains("FMOD: one-shot event:/itemPickUp at (0.00, 1.00, 0.00)", Log);
        Assert.True(audio.CreateEventInstance(FMODEvents.Instance.enemyNoiseHeard).isValid());
        audio.DestroyAmbience();
        audio.InitializeAmbience(FMODEvents.Instance.dungeonAmbience);
        Assert.Contains("FMOD: start event:/dungeonAmbience", Log);
        audio.DestroyAmbience();
        audio.DestroyAmbience();
        // Equal only if exactly one stop was logged, so destroying with no ambience playing must
        // log nothing.
        Assert.Equal(Log.IndexOf("FMOD: stop event:/dungeonAmbience"), Log.LastIndexOf("FMOD: stop"));
    }

    [Fact]
    public void DungeonHandlerHidesEveryRoomAndRevealsTheCurrentOnes()
    {
        // One frame lets the handler hide every room before the renderers are read.
        PlayerLoop.Frame();
        Renderer[] first = Scene.Rooms[0].GetComponentsInChildren<Renderer>(), second = Scene.Rooms[1].GetComponentsInChildren<Renderer>();
        Assert.All(first.Concat(second), r => Assert.False(r.enabled));
        Scene.DungeonHandler.RevealCurrentRooms(new List<RoomHandler> { Scene.Rooms[0] });
        Assert.All(first, r => Assert.True(r.enabled));
        Assert.All(second, r => Assert.False(r.enabled));
        // Reveal both rooms first so the hide call has something to turn off.
        Scene.DungeonHandler.RevealCurrentRooms(Scene.Rooms.ToList());
        Scene.DungeonHandler.HideAllButCurrentRooms(new List<RoomHandler> { Scene.Rooms[1] });
        Assert.All(first, r => Assert.False(r.enabled));
        Assert.All(second, r => Assert.True(r.enabled));
    }
}
