/*
 * An empty networked component with no behaviour of its own.
 */
using UnityEngine;
using Unity.Netcode;

public class Billboard : NetworkBehaviour
{
}
