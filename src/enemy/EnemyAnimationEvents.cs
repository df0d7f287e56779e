/*
 * Relays calls from the animated enemy model to other enemy components: weapon collider toggles
 * are passed to EnemyAttack, and footstep calls play the enemy footstep sound at this object's
 * position.
 */
using UnityEngine;

public class EnemyAnimationEvents : MonoBehaviour {
    private EnemyWeapon _enemyWeapon;
    private EnemyRagdoll _enemyRagdoll;
    private EnemyAI _enemyAI;
    private EnemyAttack _enemyAttack;
    private Animator _anim;

    private void Awake() {
        // GetComponentInParent searches this object first and then its parents, so these
        // components can live on the enemy root above the animated model.
        _enemyRagdoll = GetComponentInParent<EnemyRagdoll>();
        _enemyAI = GetComponentInParent<EnemyAI>();
        _enemyAttack = GetComponentInParent<EnemyAttack>();
        _anim = GetComponent<Animator>();
    }

    private void GetUpAnimationFinished() {
    }

    private void AttackAnimationComplete() {
    }
    
    // Disable Weapon Collider at end of Enemy melee swing
    public void DisableWeaponCollider()
    {
        _enemyAttack.DisableWeaponCollider();
    }
    
    // Enable Weapon Collider during Enemy melee swing
    public void EnableWeaponCollider()
    {
        _enemyAttack.EnableWeaponCollider();
    }
    
    private void PlayFootstepSound() {
        AudioManager.Instance.PlayOneShot(FMODEvents.Instance.enemyFootsteps, transform.position);
    }
}
