using UnityEngine;
using Mirror;

public class EnemyAttack : NetworkBehaviour {
     [Header("Enemy Attack Settings")]
     [SerializeField] private int attackDamage;
     [SerializeField] private float attackForce;
     [SerializeField] private LayerMask playerRigidbodiesLayerMask;

     private EnemyAI _enemyAI;
     private EnemyWeapon _enemyWeapon;

     private void Awake() {
          _enemyAI = GetComponent<EnemyAI>();
          _enemyWeapon = GetComponentInChildren<EnemyWeapon>();
     }

     public void HandleWeaponAttack(Collider other) {
          if (_enemyAI.CurrentState != EnemyAI.EnemyState.Attack) return;

          Debug.Log("Handle weapon attack");
          
          // If collider hits playerRigidbodiesLayerMask (currently just player)
          if ((playerRigidbodiesLayerMask.value & (1 << other.gameObject.layer)) != 0) {
               // Get World Space Position of Collider and apply damage and ragdoll
               PlayerRagdoll playerRagdoll = other.gameObject.GetComponentInParent<PlayerRagdoll>();
               PlayerHealth playerHealth = other.gameObject.GetComponentInParent<PlayerHealth>();
               
               
               // Apply Damage
               if (playerRagdoll && playerHealth) {
                    AudioManager.Instance.PlayOneShot(FMODEvents.Instance.weaponHit, other.transform.position);
                    
                    playerHealth.TakeDamage(attackDamage);

                    // Apply Ragdoll
                    playerRagdoll.CmdEnableRagdoll();

                    // Add force at impact point to make ragdolls feel more dynamic
                    Vector3 hitForce = (other.ClosestPoint(transform.position) - transform.position).normalized;
                    other.gameObject.GetComponent<Rigidbody>().AddForce(hitForce * attackForce, ForceMode.Impulse);
                    
                    // Disable weapon collider
                    DisableWeaponCollider();
               }
          }
     }

     // Disable Weapon Collider at end of Enemy melee swing
     public void DisableWeaponCollider()
     {
          if (_enemyWeapon)
          {
               Debug.Log("Disabling weapon collider");
               _enemyWeapon.GetComponent<Collider>().enabled = false;
          }
     }
     
     // Enable Weapon Collider during Enemy melee swing
     public void EnableWeaponCollider()
     {
          if (_enemyWeapon)
          {
               Debug.Log("Enabling weapon collider");
               _enemyWeapon.GetComponent<Collider>().enabled = true;
          }
     }
}
