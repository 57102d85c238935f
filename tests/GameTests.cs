/*
 * Plays fresh example scenes through input lines and checks the reports, chat box, transport
 * settings, health and physics state the stubs expose. Each test object builds its own SampleScene
 * in a field initialiser. Tests needing a second scene, or direct state such as health or
 * kinematic bodies, set it between lines.
 */
using System.IO;
using System.Linq;
using Unity.Multiplayer.Tools;
using Unity.Netcode;
using UnityEngine;
using Xunit;

// Each test plays a fresh example scene.
public class GameTests
{
    SampleScene scene = new();

    /// <summary>
    /// Aggregate discards each earlier report, so only the last line's report comes back.
    /// </summary>
    string Play(params string[] lines) => lines.Aggregate("", (_, line) => scene.Play(line));

    [Fact]
    public void MenuStartsTheNetworkAtTheTypedOrDefaultAddress()
    {
        Assert.Equal("", Play("port=abc host"));
        Assert.True(scene.Menu.activeSelf);
        Assert.Contains("local", Play("port= host"));
        Assert.Equal(("127.0.0.1", (ushort)7777), scene.Transport.ConnectionData);
        Assert.False(scene.Menu.activeSelf);
        // A new scene, since this one already runs a host; the client gets id 1.
        scene = new SampleScene();
        Assert.Matches("^player 1 .*\nlocal", Play("ip=127.0.0.2 port=9000 client"));
        Assert.Equal(("127.0.0.2", (ushort)9000), scene.Transport.ConnectionData);
    }

    [Fact]
    public void SendButtonAddsTheMessageUnderTheNameOrTheClientId()
    {
        // A bare say sends an empty message, which adds no line, and each send clears the input.
        Play("host", "name=Bob say hello there", "name= say hi", "say");
        Assert.EndsWith("> Player 0 Connected\n[Bob]> hello there\n[0]> hi", scene.ChatBox.text);
        Assert.Equal("", scene.ChatInput.text);
    }

    [Fact]
    public void JoiningAndLeavingAreAnnouncedInTheChat()
    {
        Assert.EndsWith("chat [Server]> Player 1 Connected\n", Play("host", "join"));
        Assert.EndsWith("chat [[ Server]> Player 1 Disconnected. ]\n", Play("leave=1"));
    }

    [Fact]
    public void PlayersSpawnAndRespawnAtTheirTeamsSpawnPoint()
    {
        Assert.Matches("^player 0 at \\(0.00, -0.00, 0.00\\) health 100\n.*\nplayer 1 ", Play("host", "join"));
        Assert.True(SampleScene.Player(0).GetComponent<RocketLauncher>().cam.enabled);
        Assert.False(SampleScene.Player(1).GetComponent<RocketLauncher>().cam.enabled);
        // Alpha9 and Alpha0 change the local player's team and respawn it; player 1 keeps Default,
        // and with focus the keys are ignored.
        Assert.StartsWith("player 0 at (21.00, 0.25, 1.00) health 100\nlocal team Red shirt Color { r = 1, g = 0, b = 0 }", Play("Alpha9"));
        Assert.Equal(TeamColours.Default, SampleScene.Player(1).PlayerTeam);
        Assert.StartsWith("player 0 at (-19.00, 0.25, 1.00) health 100\nlocal team Blue shirt Color { r = 0, g = 0, b = 1 }", Play("Alpha0"));
        Assert.Contains("local team Blue", Play("focus Alpha9"));
        SampleScene.Player(0).Health.Value = 50;
        // Ten frames walking forward, then H, bring the player back to its spawn with full health.
        Assert.StartsWith("player 0 at (-19.00, 0.25, 1.00) health 100", Play("10 Vertical=1", "H"));
    }

    [Fact]
    public void AxesMoveTheOwnersPlayerAlongTheCameraThoughTheHostIsTheServer()
    {
        // Only the host's own player moves, 1.26 along z over ten frames, while the joined player
        // stays at the origin.
        Assert.Matches("^player 0 at \\(0.00, -0.00, 1.26\\) health 100\nlocal .* walking True .*\nplayer 1 at \\(0.00, 0.00, 0.00\\)",
            Play("host", "join", "10 Vertical=1"));
        Assert.Contains("walking False", Play(""));
    }

    [Fact]
    public void CameraZoomsOrbitsAndStaysInFrontOfObstacles()
    {
        Play("host Alpha9", "30");
        // in front of the obstacle's near side, at z = -2
        Assert.InRange(SampleScene.Player(0).CameraObject.position.z, -2, 1);
        // Scrolling saturates the zoom at 0 one way and -15 the other.
        Assert.EndsWith("zoom 0\n", Play("5 MouseScrollWheel=1"));
        Assert.EndsWith("zoom -15\n", Play("5 MouseScrollWheel=-1"));
        // Holding Mouse1 locks the cursor; the next line, with held keys cleared, unlocks it.
        Play("Mouse1");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Play("");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void RocketExplodesWhereItLandsAndHurtsThePlayersInTheBlast()
    {
        Play("host", "join");
        Rigidbody loose = Body("Untagged"), fixedBody = Body("DontExplode");
        SampleScene.Player(0).Health.Value = 1;
        // y 242 lies 58 pixels below the 300 middle, tilting the ray down by 58/300 of tan 30°,
        // about 0.11 per metre.
        Play("mouse=400,242 Fire1");
        Assert.Single(Scene.Each<ImpactExplode>());
        Play("40");
        Assert.Empty(Scene.Each<ImpactExplode>());
        // aimed 6 m ahead, it lands 5.4 to 6 m from both players; the host had 1 health and respawned
        Assert.InRange(SampleScene.Player(1).Health.Value, 100 - (150 / 5.4f + 1), 100 - (150 / 6f + 1));
        Assert.Equal(100, SampleScene.Player(0).Health.Value);
        // Both bodies began kinematic; the untagged one is now loose and pushed to negative z,
        // while the DontExplode one stays fixed.
        Assert.True(!loose.isKinematic && loose.velocity.z < 0);
        Assert.True(fixedBody.isKinematic && fixedBody.velocity == Vector3.zero);
        Play("ui Fire1");
        Assert.Empty(Scene.Each<ImpactExplode>());
        // The empty line releases Fire1, since GetButtonDown needs it absent the frame before; y
        // 600 is the screen's top, so the rocket points up.
        Play("", "mouse=400,600 Fire1");
        Assert.True(Scene.Each<ImpactExplode>()[0].transform.forward.y > 0);
    }

    static Rigidbody Body(string tag)
    {
        var body = new GameObject { tag = tag }.AddComponent<Rigidbody>();
        body.gameObject.AddComponent<Collider>();
        body.isKinematic = true;
        return body;
    }

    [Fact]
    public void NetVarStringWritesAndReadsBackAndIgnoresCase()
    {
        var stream = new MemoryStream();
        new NetVarString { var = "Rocket Man" }.NetworkSerialize(new BufferSerializer<FastBufferWriter>(new FastBufferWriter(stream)));
        // Rewound so the reader starts at the written string.
        stream.Position = 0;
        var read = new NetVarString();
        read.NetworkSerialize(new BufferSerializer<FastBufferReader>(new FastBufferReader(stream)));
        Assert.Equal("Rocket Man", read.var);
        Assert.True(read.Equals(new NetVarString { var = "ROCKET MAN" }));
    }

    [Fact]
    public void FactoryConstructsAMetricObserver() => Assert.IsType<MetricObserver>(MetricObserverFactory.Construct());
}
