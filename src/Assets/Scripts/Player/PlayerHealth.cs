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
        if (currentHealth <= 0)
        {
            _playerMovement.CurrentState = PlayerMovement.PlayerState.Death;
        }
    }
}
