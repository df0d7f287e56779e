using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    //Volume is made from 0 to 1
    [Header("Volume")]
    [Range(0,1)] public float masterVolume = 1.0f;
    [Range(0,1)] public float ambienceVolume = 1.0f;
    [Range(0,1)] public float sfxVolume = 1.0f;
    
    //Each one of these is a bus that is being used in the game to be referenceble in editing
    private Bus masterBus;
    private Bus ambienceBus;
    private Bus sfxBus;
    
    //An instance is an event that is actually being played
    private EventInstance _ambienceEventInstance;
    public static AudioManager Instance { get; private set; }
    
    private void Awake()
    {
        //We want only one and the same audio manager to manage the whole game. No need to create a new one for each scene
        if (Instance != null)
        {
            //Remove the object
            Destroy(gameObject);
            Debug.LogError("Found more than one audio manager in the scene");
            return;
        }
        Instance = this;
        
        //We don't want to remove the audio manager between scene changes
        DontDestroyOnLoad(gameObject);
        
        //Each one of these is a bus that is being used in the game to be referenceble in editing
        masterBus = RuntimeManager.GetBus("bus:/");
        ambienceBus = RuntimeManager.GetBus("bus:/Ambience");
        sfxBus = RuntimeManager.GetBus("bus:/SFX");
    }
    
    private void Update()
    {
        //We want this to be updating every frame, so that if we change the volume in the editor it will be updated in real time
        masterBus.setVolume(masterVolume);
        ambienceBus.setVolume(ambienceVolume);
        sfxBus.setVolume(sfxVolume);
    }
    
    //There is prebuilt functions that reference to the FMOD object, but in case we need to change the FMOD object globally we can do it here instead of updating all the references in the project
    public void PlayOneShot(EventReference sound, Vector3 worldPos)
    {
        RuntimeManager.PlayOneShot(sound, worldPos);
    }

    public EventInstance CreateEventInstance(EventReference eventReference)
    {
        return RuntimeManager.CreateInstance(eventReference);
    }
    public void InitializeAmbience(EventReference ambienceEventReference)
    {
        _ambienceEventInstance = CreateEventInstance(ambienceEventReference);
        _ambienceEventInstance.start();
    }
    public void DestroyAmbience()
    {
        if (!_ambienceEventInstance.isValid())
        {
            return;
        }
	    //If we want a fade out just type FMOD.Studio.STOP_MODE.ALLOWFADEOUT
        _ambienceEventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        _ambienceEventInstance.release();
        _ambienceEventInstance.clearHandle();
    }
}
