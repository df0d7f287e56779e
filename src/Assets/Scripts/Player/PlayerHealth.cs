/*
 * Health is synced over the network and set to maxHealth in Awake. TakeDamage subtracts with no
 * lower bound, and any result of zero or less sets the PlayerMovement state to Death.
 */
using Mirror;
using UnityEngine;

public class PlayerHealth : NetworkBehaviour
{
    [SerializeField] private int maxHealth = 100;
    [SyncVar] public int currentHealth;

    private PlayerMovement _playerMovement;

    private void Awake()
    {
        currentHealth = maxHealth;
        _playerMovement = GetComponent<PlayerMovement>();
    }

    public void TakeDamage(int damage)
    {
        currentHealth -= damage;
        Debug.Log($"Player took {damage} damage, {currentHealth} health left");
        if (currentHealth <= 0)
        {
            _playerMovement.CurrentState = PlayerMovement.PlayerState.Death;
        }
    }
}
