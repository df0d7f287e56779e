/*
 * Abstract base for throwable networked objects; any client can set isInMotion on the server's
 * instance through the command.
 */
using Mirror;
using UnityEngine;

public abstract class Object : NetworkBehaviour
{
    [Header("Object Settings")]
    public bool isInMotion;

    public abstract void ThrowObject();

    [Command(requiresAuthority = false)]
    protected void CmdChangeIsInMotion(bool newValue)
    {
        isInMotion = newValue;
    }
}
