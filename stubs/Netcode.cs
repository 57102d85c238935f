// Stand-in for Netcode for GameObjects, not Netcode: one process plays every peer; an RPC is a plain call.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode;

public class ServerRpcAttribute : Attribute
{
    public bool RequireOwnership = true;
}

public class ClientRpcAttribute : Attribute { }

public abstract class NetworkVariableBase
{
    internal object Clone() => MemberwiseClone();
}

public class NetworkVariable<T> : NetworkVariableBase
{
    public T Value;
    public NetworkVariable() { }
    public NetworkVariable(T value) => Value = value;
}

public class NetworkBehaviour : MonoBehaviour
{
    public NetworkObject NetworkObject => GetComponent<NetworkObject>();
    public bool IsOwner => NetworkObject.OwnerClientId == NetworkManager.Singleton.LocalClientId;
    public bool IsLocalPlayer => NetworkObject.IsPlayerObject && IsOwner;
    public bool IsServer => NetworkManager.Singleton.IsServer;
}

public class NetworkObject : MonoBehaviour
{
    public bool IsSpawned { get; private set; }
    public ulong OwnerClientId;
    public bool IsPlayerObject;

    public void Spawn()
    {
        IsSpawned = true;
        GetComponent<Components.NetworkTransform>()?.Sync(true);
    }

    public void Despawn()
    {
        IsSpawned = false;
        Destroy(gameObject);
    }
}

public class NetworkManager : MonoBehaviour
{
    public static NetworkManager Singleton;
    public GameObject PlayerPrefab;
    public ulong LocalClientId;
    public bool IsServer;
    public event Action<ulong> OnClientConnectedCallback, OnClientDisconnectCallback;
    ulong nextClientId = 1;

    public NetworkManager() => Singleton = this;
    public void StartServer() => IsServer = true;
    /// <summary>
    /// StartClient spawns the local player at once under the next id, with no server or transport,
    /// where Netcode first connects to a server.
    /// </summary>
    public void StartClient() => Connect(LocalClientId = nextClientId++);
    public void ConnectRemoteClient() => Connect(nextClientId++); // (host)

    public void StartHost()
    {
        StartServer();
        Connect(LocalClientId = 0);
    }

    void Connect(ulong clientId)
    {
        var player = Instantiate(PlayerPrefab, Vector3.zero, Quaternion.identity).GetComponent<NetworkObject>();
        player.OwnerClientId = clientId;
        player.IsPlayerObject = true;
        player.Spawn();
        OnClientConnectedCallback?.Invoke(clientId);
    }

    public void DisconnectClient(ulong clientId)
    {
        // Netcode's DisconnectClient throws when not called on a server; this stub makes no such
        // check.
        Scene.Each<NetworkObject>().First(o => o.IsPlayerObject && o.OwnerClientId == clientId).Despawn();
        OnClientDisconnectCallback?.Invoke(clientId);
    }
}

public interface INetworkSerializable
{
    void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter;
}

public interface IReaderWriter { }

public class BufferSerializer<T>(T readerWriter) where T : IReaderWriter
{
    public bool IsReader => readerWriter is FastBufferReader;
    public FastBufferReader GetFastBufferReader() => (FastBufferReader)(object)readerWriter;
    public FastBufferWriter GetFastBufferWriter() => (FastBufferWriter)(object)readerWriter;
}

public class FastBufferWriter(Stream stream) : BinaryWriter(stream), IReaderWriter
{
    public void WriteValueSafe(string value) => Write(value);
}

public class FastBufferReader(Stream stream) : BinaryReader(stream), IReaderWriter
{
    public void ReadValueSafe(out string value) => value = ReadString();
}
