using Unity.Netcode.Components;
using UnityEngine;

namespace Unity.Multiplayer.Samples.Utilities.ClientAuthority
{
    /// <summary>
    /// Used for syncing a transform with client side changes
    /// Can work with either server or owner authority
    /// </summary>
    [DisallowMultipleComponent]
    public class ClientNetworkTransform : NetworkTransform
    {
        /// <summary>
        /// Used to determine who can write to this transform. Owner client only.
        /// This imposes state to send from this transform to the server.
        /// </summary>
        /// <returns>True</returns>
        protected override bool OnIsServerAuthoritative()
        {
            // Returning false lets the owning client, not the server, write this transform; other
            // peers take on the owner's state.
            return false;
        }
    }
}
