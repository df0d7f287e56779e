// Stand-in for Cinemachine 2, written for this project: no renderer.
using System.Linq;
using UnityEngine;

namespace Cinemachine;

public static class CinemachineCore
{
    public enum Stage { Body }
}

public class CinemachineVirtualCamera : MonoBehaviour
{
    public CinemachineComponentBase GetCinemachineComponent(CinemachineCore.Stage stage) =>
        gameObject.components.OfType<CinemachineComponentBase>().FirstOrDefault(c => c.Stage == stage);
}

public abstract class CinemachineComponentBase : MonoBehaviour
{
    public abstract CinemachineCore.Stage Stage { get; }
}

public class CinemachineFramingTransposer : CinemachineComponentBase
{
    public float m_CameraDistance = 10;
    public override CinemachineCore.Stage Stage => CinemachineCore.Stage.Body;
}
