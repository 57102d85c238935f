/*
 * Wraps a string so it can be a NetworkVariable value, writing and reading it through the buffer
 * serializer.
 */
using System;
using Unity.Collections;
using Unity.Netcode;

/// <summary>
/// Custom NetworkVariable container for
/// a string
/// </summary>
public struct NetVarString : INetworkSerializable, IEquatable<NetVarString>
{
    public string var;

    public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
    {
        if (serializer.IsReader)
        {
            var reader = serializer.GetFastBufferReader();
            reader.ReadValueSafe(out var);
        }
        else
        {
            var writer = serializer.GetFastBufferWriter();
            writer.WriteValueSafe(var);
        }
    }

    public bool Equals(NetVarString other)
    {
        // The comparison ignores case under the current culture, so "Bob" and "bob" count as
        // equal.
        if (String.Equals(other.var, var, StringComparison.CurrentCultureIgnoreCase))
            return true;
        return false;
    }
}
