// The scene that Unity would load for the game, and the words of input that play its frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Multiplayer.Samples.Utilities.ClientAuthority;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code, filling the references that loading it would, then plays each
/// input line as frames and returns a text report.
/// </summary>
public class SampleScene
{
    public NetworkManager Network;
    public UnityTransport Transport;
    public GameObject Menu;
    public Text ChatBox;
    public InputField ChatInput;
    /// <summary>
    /// Clickable buttons and typeable fields, keyed by the input word that drives them: server,
    /// client, host and send; ip, port and name.
    /// </summary>
    Dictionary<string, Button> buttons = new();
    Dictionary<string, InputField> fields = new();
    /// <summary>
    /// Length of ChatBox.text already reported, so each report shows only lines added since.
    /// </summary>
    int chatShown;

    public SampleScene()
    {
        // as entering play mode, afresh: the scene and the game's statics
        Scene.New();
        // Every non-public static field of each type in the game's assembly is set to null or its
        // default, so state left by an earlier scene, such as a previous test's, does not carry
        // over.
        foreach (var field in typeof(GameManager).Assembly.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.NonPublic)))
            field.SetValue(null, null);

        Network = Make<NetworkManager>();
        Transport = Network.gameObject.AddComponent<UnityTransport>();
        Menu = new GameObject();
        var menu = Menu.AddComponent<NetworkManagerUI>();
        Serialize(menu, "serverBtn", buttons["server"] = Make<Button>(Menu));
        Serialize(menu, "clientBtn", buttons["client"] = Make<Button>(Menu));
        Serialize(menu, "hostBtn", buttons["host"] = Make<Button>(Menu));
        Serialize(menu, "IPinput", fields["ip"] = Make<InputField>(Menu));
        Serialize(menu, "PortInput", fields["port"] = Make<InputField>(Menu));
        Make<GameManager>().Name = fields["name"] = Make<InputField>();
        var chat = Make<ChatManager>();
        chat.InputMessage = ChatInput = Make<InputField>();
        ChatInput.gameObject.tag = "ChatInput";
        chat.SendButton = buttons["send"] = Make<Button>();
        Serialize(chat, "ChatBox", ChatBox = Make<Text>());
        Make<EventSystem>();

        // A ground sphere of radius 10000 centred 10000 below the origin, so its top lies at y =
        // 0; it stays on layer 0.
        Make<Collider>(null, 0, -10000).radius = 10000;
        Make<SpawnPoint>(null, 20).Team = TeamColours.Red;
        Make<SpawnPoint>(null, -20).Team = TeamColours.Blue;
        foreach (var spawn in Scene.Each<SpawnPoint>())
            spawn.gameObject.tag = "Spawn";
        // The obstacle alone is on layer 8, the layer that CameraCollideLayers (1 << 8) selects
        // below.
        var obstacle = Make<Collider>(null, 21, 1.75f, -3);
        obstacle.radius = 1;
        obstacle.gameObject.layer = 8;

        var rocket = new GameObject(prefab: true);
        rocket.AddComponent<NetworkObject>();
        rocket.AddComponent<ImpactExplode>();
        rocket.AddComponent<Rigidbody>();
        rocket.AddComponent<Collider>().radius = 0.1f;

        var player = new GameObject(prefab: true);
        player.AddComponent<NetworkObject>();
        var controller = player.AddComponent<PlayerController>();
        var launcher = player.AddComponent<RocketLauncher>();
        player.AddComponent<ClientNetworkTransform>();
        controller.rb = player.AddComponent<Rigidbody>();
        player.AddComponent<Collider>();
        controller.animator = player.AddComponent<Animator>();
        controller.HealthGUI = Make<Slider>(player);
        controller.TorsoMaterial = new Material();
        // Follow point and pivot sit 1.5 above the player's origin, and the camera 7.5 behind the
        // pivot in the pivot's local space.
        controller.CameraFollowTansform = Make<Transform>(player, 0, 1.5f);
        controller.CameraObjectPivot = Make<Transform>(player, 0, 1.5f);
        controller.CameraObject = Make<Transform>(controller.CameraObjectPivot.gameObject, 0, 0, -7.5f);
        controller.CameraCollideLayers = 1 << 8;
        // The camera is both the launcher's cam and the sole entry of Disable.
        controller.Disable = new Behaviour[] { launcher.cam = controller.CameraObject.gameObject.AddComponent<Camera>() };
        launcher.FirePoint = Make<Transform>(player, 0, 1.5f, 1);
        launcher.RocketPrefab = rocket;
        launcher.propulsionForce = 10;
        Network.PlayerPrefab = player;
        Scene.Frame();
    }

    /// <summary>
    /// First throws InvalidOperationException when no player has that owner.
    /// </summary>
    public static PlayerController Player(ulong owner) => Scene.Each<PlayerController>().First(p => p.NetworkObject.OwnerClientId == owner);

    /// <summary>
    /// Adds a GameObject under parent, or at the scene root, at the local position, and returns its
    /// existing T, as with the Transform every object gets, else a new T;
    /// Make&lt;Transform&gt;(player, 0, 1.5f) gives that child's own transform.
    /// </summary>
    static T Make<T>(GameObject parent = null, float x = 0, float y = 0, float z = 0) where T : Component, new()
    {
        var made = new GameObject(parent);
        made.transform.localPosition = new Vector3(x, y, z);
        return made.GetComponent<T>() ?? made.AddComponent<T>();
    }

    // as loading the scene fills a private [SerializeField]
    static void Serialize(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    // [N] WORD...: N frames, or one, with what the words click, type and hold; then the report
    public string Play(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        // Keys and axes last only for this line's frames; each word is taken by the first rule
        // below that matches it.
        Input.held.Clear();
        Input.axes.Clear();
        for (int i = 0; i < words.Length; i++)
        {
            // "mouse=400,242" splits into mouse, 400 and 242; a word with no = or , gives a single
            // entry.
            string[] pair = words[i].Split('=', ',');
            // say takes the rest of the line as the message, so "name=Bob say hello there" sets
            // the name, then sends "hello there".
            if (words[i] == "say")
            {
                ChatInput.text = string.Join(' ', words[(i + 1)..]);
                buttons["send"].onClick.Invoke();
                break;
            }
            else if (int.TryParse(words[i], out int count))
                frames = count;
            else if (words[i] == "join")
                Network.ConnectRemoteClient();
            else if (buttons.TryGetValue(words[i], out var button))
                button.onClick.Invoke();
            else if (fields.TryGetValue(pair[0], out var field))
                field.text = pair[1];
            else if (pair[0] == "leave")
                Network.DisconnectClient(ulong.Parse(pair[1]));
            else if (pair[0] == "mouse")
                Input.mousePosition = new Vector3(float.Parse(pair[1]), float.Parse(pair[2]), 0);
            else if (pair.Length > 1)
                Input.axes[pair[0].Replace("Mouse", "Mouse ")] = float.Parse(pair[1]);
            else
                Input.held.Add(words[i]);
        }
        // ui and focus are pseudo-keys: they put the pointer over UI and focus the chat input for
        // this line's frames.
        EventSystem.current.pointerOverUI = Input.held.Contains("ui");
        ChatInput.isFocused = Input.held.Contains("focus");
        for (; frames > 0; frames--)
            Scene.Frame();

        // the player objects, the local player and the chat's new lines
        string report = "";
        // Health prints with up to two decimals, e.g. 72.22; only the local player adds its team,
        // shirt, walking and zoom line.
        foreach (var p in Scene.Each<PlayerController>())
            report += $"player {p.NetworkObject.OwnerClientId} at {p.transform.position} health {p.Health.Value:0.##}\n" + (p.IsLocalPlayer
                ? $"local team {p.PlayerTeam} shirt {p.TorsoMaterial.color} walking {p.animator.GetBool("Walking")} zoom {p.CameraZoom}\n" : "");
        // Slicing from chatShown skips text already reported; empty pieces are dropped.
        foreach (string message in ChatBox.text[chatShown..].Split('\n', StringSplitOptions.RemoveEmptyEntries))
            report += $"chat {message}\n";
        chatShown = ChatBox.text.Length;
        return report;
    }
}
