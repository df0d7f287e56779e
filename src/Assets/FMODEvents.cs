/*
 * Holds FMOD event references for ambience, player, enemy and item sounds, set in the inspector
 * and read through the static Instance that Awake assigns.
 */
using UnityEngine;
using FMODUnity; //Allows us to play FMOD events within our script

public class FMODEvents : MonoBehaviour
{
    [field: Header("Dungeon Ambience")]
    [field: SerializeField] public EventReference dungeonAmbience { get; private set; }
    
    [field: Header("Player SFX")]
    [field: SerializeField] public EventReference playerFootsteps { get; private set; }
    
    [field: Header("Enemy SFX")]
    [field: SerializeField] public EventReference enemyFootsteps { get; private set; }
    [field: SerializeField] public EventReference enemyNoiseHeard { get; private set; }
    [field: SerializeField] public EventReference enemyChaseStarted { get; private set; }

    [field: Header("Item SFX")]
    [field: SerializeField] public EventReference itemPickUp { get; private set; }
    [field: SerializeField] public EventReference weaponHit { get; private set; }

    public static FMODEvents Instance { get; private set; }

    private void Awake()
    {
        // A later copy logs an error and destroys its own object, so the first instance stays in
        // Instance.
        if (Instance != null)
        {
            Debug.LogError("Found more than one FMOD Events instance in the scene.");
            Destroy(gameObject);
            return;
        }
        
        Instance = this;

    }
}
