/*
 * Sends chat lines from the local input field to the server, which rebroadcasts them to every
 * client. On each client, the single registered instance appends them to a text box.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.Netcode;

public class ChatManager : NetworkBehaviour
{
    [SerializeField] Text ChatBox;
    public InputField InputMessage;
    public Button SendButton;

    private static ChatManager _instance;
    public static ChatManager Instance => _instance;

    void Start()
    {
        // A later duplicate destroys its own object, so only the first instance wires the send
        // button.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
            SendButton.onClick.AddListener(SendButtonClick);
        }
    }

    public void SendButtonClick()
    {
        // If the name field is empty, the local client id is used as the sender label.
        if (GameManager.Instance.Name.text == "")
            SendChatMessage(InputMessage.text, NetworkManager.Singleton.LocalClientId.ToString());
        else
            SendChatMessage(InputMessage.text, GameManager.Instance.Name.text);

        InputMessage.text = "";
    }

    private void AddMessage(string message)
    {
        ChatBox.text += message;
    }

    public void SendChatMessage(string message, string from = null)
    {
        if (string.IsNullOrWhiteSpace(message))
        {
            return;
        }

        // For sender "Bob" and message "hi" this produces a new line reading [Bob]> hi.
        string toSend = "\n[" + from + "]> " + message;
 
        SendChatMessageServerRpc(toSend);
    }

    /// <summary>
    /// Ownership is not required, so any client can send chat through this object.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    void SendChatMessageServerRpc(string message)
    {
        ReciveChatMessageClientRpc(message);
    }
 
    [ClientRpc]
    void ReciveChatMessageClientRpc(string message)
    {
        if (Instance != null)
        {
            Instance.AddMessage(message);
        }
    }
}
