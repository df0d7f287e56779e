using Cinemachine;
using Mirror;
using UnityEngine;

//This script should be active only on the players
public class CameraMovement : NetworkBehaviour
{
    [SerializeField] private Transform playerOrientation;
    
    [Header("Camera Settings")]
    [SerializeField] private bool canRotate;
    [SerializeField] private bool canZoom;
    [SerializeField] private float zoomSpeed;
    [SerializeField] private float rotationSpeed;
    
    //Camera
    private CinemachineVirtualCamera _virtualCamera;
    private CinemachineComponentBase _componentBase;

    private void Awake()
    {
        //We get the virtual camera from the child
        _virtualCamera = GetComponentInChildren<CinemachineVirtualCamera>();
        //We get these settings from the virtual camera gameobject
        _componentBase = _virtualCamera.GetCinemachineComponent(CinemachineCore.Stage.Body);
    }

    private void Start()
    {
        //If any object with this script is not our local authority player, we won't instantiate the camera for them - we can't see someone elses camera movements around
        if (!isLocalPlayer)
        {
            return;
        }

        if (_virtualCamera != null)
        {
            // Only the local player's virtual camera is switched on; this script never enables it
            // for other players' copies.
            _virtualCamera.enabled = true;
        }
    }

    private void Update()
    {
        // Remote player objects never read input, so only the local player can zoom or rotate.
        if (!isLocalPlayer)
            return;
        if (canZoom)
            HandleCameraZoom();
        if (canRotate)
            HandleCameraRotation();
    }
    
    private void HandleCameraRotation()
    {
        //Q and E are rotating the camera around
        if (Input.GetKey(KeyCode.Q))
        {
            RotateCamera(Vector3.up);
        }
        else if (Input.GetKey(KeyCode.E))
        {
            RotateCamera(Vector3.down);
        }
    }
    
    //We rotate both the camera and the playerorientation together, so that the player can move to same direction as the camera
    private void RotateCamera(Vector3 direction)
    {
        // rotationSpeed is degrees per second, e.g. 90 at a 0.02 s frame turns 1.8 degrees.
        transform.Rotate(direction * (rotationSpeed * Time.deltaTime));
        // Only the horizontal heading follows the camera; the orientation keeps its own y
        // component.
        playerOrientation.forward = new Vector3(transform.forward.x, playerOrientation.forward.y, transform.forward.z);
    }
    
    //Zooming in and out of the game
    private void HandleCameraZoom()
    {
        // If the Body stage is not a Framing Transposer, scrolling does nothing.
        if (_componentBase is CinemachineFramingTransposer framingTransposer)
        {
            //Check out https://docs.unity3d.com/Packages/com.unity.cinemachine@2.8/api/Cinemachine.CinemachineFramingTransposer.html to see components of the Framing Transposer
            framingTransposer.m_CameraDistance += (Input.GetAxis("Mouse ScrollWheel") * -zoomSpeed);
        }
    }
}
