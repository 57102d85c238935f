// Stand-in for Unity's UI, EventSystem, NetworkTransform and Transport, not Unity: called members only.
using System;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class InputField : Behaviour
    {
        public string text = "";
        public bool isFocused;
    }

    public class Slider : Behaviour
    {
        /// <summary>
        /// Unlike Unity's Slider, value here is not clamped to maxValue.
        /// </summary>
        public float maxValue, value;
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new();

        public class ButtonClickedEvent
        {
            Action listeners;
            public void AddListener(Action listener) => listeners += listener;

            public void Invoke() => Scene.Try(listeners); // (host) a click
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current;
        public bool pointerOverUI; // (host)
        public EventSystem() => current = this;
        /// <summary>
        /// Returns the flag the host sets, where Unity's EventSystem tests the pointer against UI
        /// raycasts.
        /// </summary>
        public bool IsPointerOverGameObject() => pointerOverUI;
    }
}

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { }
}

namespace Unity.Collections
{
    // the namespace only: NetVarString imports it
    class Namespace { }
}

namespace Unity.Netcode.Components
{
    public class NetworkTransform : NetworkBehaviour
    {
        (Vector3, Quaternion) committed;
        protected virtual bool OnIsServerAuthoritative() => true;
        public bool CanCommitToTransform => OnIsServerAuthoritative() ? IsServer : IsOwner;

        // where this peer can't commit, the authority's updates undo local changes
        internal void Sync(bool commit = false)
        {
            if (commit || CanCommitToTransform)
                committed = (transform.position, transform.rotation);
            else
                (transform.position, transform.rotation) = committed;
        }
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        public (string Address, ushort Port) ConnectionData;
        public void SetConnectionData(string address, ushort port) => ConnectionData = (address, port);
    }
}
