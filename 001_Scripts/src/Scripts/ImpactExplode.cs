/*
 * When a spawned object first collides, pushes every rigidbody within BlastRadius of the contact
 * point unless it is tagged DontExplode. On the server it also damages any players in range, then
 * asks the server to despawn the object.
 */
using UnityEngine;
using Unity.Netcode;

public class ImpactExplode : NetworkBehaviour
{
    public float BlastRadius = 10;
    public float ExplodeForce = 100;

    private Collider[] hitColliders;

    private void OnCollisionEnter(Collision col)
    {
        if (!NetworkObject.IsSpawned) return;
        Explode(col.contacts[0].point);
    }

    private void Explode(Vector3 explosionPoint)
    {
        if (!NetworkObject.IsSpawned) return;

        hitColliders = Physics.OverlapSphere(explosionPoint, BlastRadius);   

        foreach (Collider hit in hitColliders) 
        {
            if (hit.GetComponent<Rigidbody>() != null && hit.gameObject.tag != "DontExplode")
            {
                // Kinematic bodies ignore forces, so kinematic mode is switched off before the
                // push.
                hit.GetComponent<Rigidbody>().isKinematic = false;
                hit.GetComponent<Rigidbody>().AddExplosionForce(ExplodeForce, explosionPoint, BlastRadius, 1, ForceMode.Impulse);
            }

            if (hit.GetComponent<PlayerController>() != null && IsServer)
            {
                // Damage falls with distance: at 5 units it is 150 / 5 + 1 = 31, and at 1.5 units
                // it is 101.
                hit.GetComponent<PlayerController>().Damage(150 / Vector3.Distance(explosionPoint, hit.gameObject.transform.position) + 1);
            }
        }

        DestroyServerRpc();
    }


    [ServerRpc(RequireOwnership = false)]
    public void DestroyServerRpc()
    {
        // Prevents a second despawn when several collisions arrive before the object is gone.
        if (!NetworkObject.IsSpawned) return;

        gameObject.GetComponent<NetworkObject>().Despawn();
    }

}
