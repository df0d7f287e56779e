/*
 * Lets the local player make a noise. The server finds NoiseListener components within a sphere
 * whose radius equals the noise amount and passes them the emitter's position. The local copy
 * clears currentNoise after 0.2 seconds.
 */
using Mirror;
using System.Collections;
using UnityEngine;

public class NoiseEmitter : NetworkBehaviour
{
    public float currentNoise;

    private const float NOISE_HOLD_DURATION = 0.2f;

    public void EmitSound(float noiseAmount)
    {
        if (!isLocalPlayer) return;

        CmdEmitSound(noiseAmount);
        StartCoroutine(HoldCurrentNoise(NOISE_HOLD_DURATION));
    }

    [Command]
    private void CmdEmitSound(float noiseAmount)
    {
        currentNoise = noiseAmount;
        // Because the radius is the noise amount, a noise of 0 reaches only colliders at the
        // emitter's position.
        Collider[] colliders = Physics.OverlapSphere(transform.position, currentNoise);
        foreach (Collider hit in colliders)
        {
            if (hit.TryGetComponent(out NoiseListener noiseListener))
            {
                noiseListener.DetectNoise(transform.position);
            }
        }
    }

    private IEnumerator HoldCurrentNoise(float delay)
    {
        yield return new WaitForSeconds(delay);
        currentNoise = 0;
    }
}
