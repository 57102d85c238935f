/*
 * Wires three buttons that read an address and port from input fields, configure the
 * NetworkManager's UnityTransport, start as server, client or host, and then hide this menu. The
 * three handlers are identical apart from the start call.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;


public class NetworkManagerUI : MonoBehaviour
{
    [SerializeField] private Button serverBtn;
    [SerializeField] private Button clientBtn;
    [SerializeField] private Button hostBtn;
    [SerializeField] private InputField IPinput;
    [SerializeField] private InputField PortInput;

    private void Awake()
    {
        serverBtn.onClick.AddListener(() =>
        {
            // An empty port becomes "0", which is then replaced by 7777, so a blank field uses
            // port 7777.
            if (PortInput.text == "")
                PortInput.text = "0";

            // Convert.ToUInt16 throws on text that is not a number or lies outside 0 to 65535, and
            // the handler then stops before any networking starts.
            ushort ConvertedPort = Convert.ToUInt16(PortInput.text);

            UnityTransport transport = NetworkManager.Singleton.GetComponent<UnityTransport>();
            if (IPinput.text == "")
                IPinput.text = "127.0.0.1";
            if (ConvertedPort == 0)
                ConvertedPort = 7777;

            transport.SetConnectionData(IPinput.text, ConvertedPort);

            NetworkManager.Singleton.StartServer();

            // Deactivating this object hides the menu once the network role has started.
            gameObject.SetActive(false);
        });


        clientBtn.onClick.AddListener(() =>
        {
            if (PortInput.text == "")
                PortInput.text = "0";

            ushort ConvertedPort = Convert.ToUInt16(PortInput.text);

            UnityTransport transport = NetworkManager.Singleton.GetComponent<UnityTransport>();
            if (IPinput.text == "")
                IPinput.text = "127.0.0.1";
            if (ConvertedPort == 0)
                ConvertedPort = 7777;

            transport.SetConnectionData(IPinput.text, ConvertedPort);

            NetworkManager.Singleton.StartClient();

            gameObject.SetActive(false);
        });


        hostBtn.onClick.AddListener(() =>
        {
            if (PortInput.text == "")
                PortInput.text = "0";

            ushort ConvertedPort = Convert.ToUInt16(PortInput.text);

            UnityTransport transport = NetworkManager.Singleton.GetComponent<UnityTransport>();
            if (IPinput.text == "")
                IPinput.text = "127.0.0.1";
            if (ConvertedPort == 0)
                ConvertedPort = 7777;

            transport.SetConnectionData(IPinput.text, ConvertedPort);

            NetworkManager.Singleton.StartHost();

            gameObject.SetActive(false);
        });
    }
}
