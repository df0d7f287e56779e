/*
 * Holds only the player's network-synced state, which starts at Idle.
 */
using Mirror;

public class PlayerMovement : NetworkBehaviour
{
    public enum PlayerState
    {
        Idle,
        Ragdoll,
        Death
    }

    [SyncVar] public PlayerState CurrentState = PlayerState.Idle;
}
