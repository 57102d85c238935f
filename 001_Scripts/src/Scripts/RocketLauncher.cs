/*
 * When the local, spawned player presses Fire1, sends the camera ray through the mouse and whether
 * the pointer is over UI to the server. The server spawns a rocket at FirePoint and launches it
 * toward the point the ray hits.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Unity.Netcode;

public class RocketLauncher : NetworkBehaviour
{
    public GameObject RocketPrefab;
    public float propulsionForce;
    private GameObject Rocket;
    public Camera cam;
    public Transform FirePoint;

    void Update()
    {
        if (Input.GetButtonDown("Fire1") && IsLocalPlayer == true && NetworkObject.IsSpawned == true)
        {
            RocketServerRpc(cam.ScreenPointToRay(Input.mousePosition), EventSystem.current.IsPointerOverGameObject());
        }
    }

    [ServerRpc(RequireOwnership = false)]
    void RocketServerRpc(Ray ray, bool overUI)
    {
        RaycastHit hit;
        // If nothing is hit, the rocket aims at a point 1000 units along the ray.
        Vector3 P1 = ray.origin + ray.direction * 1000;

        // Clicks made over UI fire nothing.
        if (overUI == false)
        {
            // Shoot a beam with the ray and sore ithe hit at p1
            if (Physics.Raycast(ray, out hit))
            {
                P1 = hit.point;
            }

            Rocket = Instantiate(RocketPrefab, FirePoint.transform.TransformPoint(0, 0, 0), FirePoint.rotation);

            Rocket.GetComponent<NetworkObject>().Spawn();
            // After spawning, the rocket turns to face P1 and is pushed along its forward
            // direction by propulsionForce as an impulse.
            Rocket.transform.LookAt(P1);
            Rocket.GetComponent<Rigidbody>().AddForce(Rocket.transform.forward * propulsionForce, ForceMode.Impulse);
        }
    }
}
