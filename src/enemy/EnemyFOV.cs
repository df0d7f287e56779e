/*
 * Starts the inherited delayed target search coroutine when this enemy starts.
 */
using UnityEngine;

public class EnemyFOV : FOV {
    private void Start() {
        StartCoroutine(FindTargetsWithDelay());
    }
}
