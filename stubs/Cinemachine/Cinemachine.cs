// Stand-in for Cinemachine 2, written for this project: no renderer; the body is the only stage.
using UnityEngine;

namespace Cinemachine;

public static class CinemachineCore
{
    public enum Stage { Body }
}

public class CinemachineVirtualCamera : MonoBehaviour
{
    public CinemachineComponentBase GetCinemachineComponent(CinemachineCore.Stage stage) => GetComponent<CinemachineComponentBase>();
}

public abstract class CinemachineComponentBase : MonoBehaviour { }

public class CinemachineFramingTransposer : CinemachineComponentBase
{
    public float m_CameraDistance = 10;
}
