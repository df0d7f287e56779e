using Cinemachine;
using UnityEngine;

//Detects if there is a wall between the camera and the player
[RequireComponent(typeof(CameraMovement))]
public class CameraWallDetection : MonoBehaviour
{
    [Header("Wall Detection Settings")]
    [SerializeField] private Transform player;
    [SerializeField] private LayerMask wallLayer;
    
    private CameraMovement _cameraMovement;

    private void Awake()
    {
        _cameraMovement = GetComponent<CameraMovement>();
    }

    void Update()
    {
        //If there is no player of which we can relate to, we don't need to check for any walls
        if (!player)
        {
            return;
        }

        // The ray goes from the main camera to the player, and its length stops at the player, so
        // walls behind the player are not hit.
        Vector3 raycastDirection = player.position - Camera.main.transform.position;
        float raycastDistance = raycastDirection.magnitude;
        RaycastHit hit;

        Physics.Raycast(Camera.main.transform.position, raycastDirection.normalized, out hit, raycastDistance, wallLayer);
    }
}
