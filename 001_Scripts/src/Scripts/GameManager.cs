/*
 * Keeps one registered instance that holds the player-name input field, which ChatManager reads as
 * the chat sender. That instance also subscribes to the NetworkManager's connect and disconnect
 * callbacks and posts a chat line for each event.
 */
using UnityEngine;
using UnityEngine.Networking.Types;
using UnityEngine.UI;
using Unity.Netcode;

public class GameManager : NetworkBehaviour
{
    private static GameManager _instance;
    public static GameManager Instance => _instance;

    [SerializeField] public InputField Name;


    void Start()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
            NetworkManager.Singleton.OnClientConnectedCallback += id => OnPlayerConnected((NetworkID)id);
            NetworkManager.Singleton.OnClientDisconnectCallback += id => OnPlayerDisconnected((NetworkID)id);
        }
    }

    void OnPlayerConnected(NetworkID player)
    {
        ChatManager.Instance.SendChatMessage("Player " + player.ToString() + " Connected", "Server");
    }

    void OnPlayerDisconnected(NetworkID player)
    {
        // The brackets are built into both sender and text, so the line appears as [[ Server]>
        // Player ... Disconnected. ]
        ChatManager.Instance.SendChatMessage("Player " + player.ToString() + " Disconnected. ]", "[ Server");
    }
}
