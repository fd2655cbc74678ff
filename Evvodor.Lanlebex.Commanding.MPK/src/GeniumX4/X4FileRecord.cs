/*
 * Carries one remote file through lookup, reading and checking. It holds the id, name, header and
 * content buffers, parsed metadata and payload, and status flags that can be set but never
 * cleared.
 */
using System;
using Evvodor.Lanlebex.Commanding.MPK.X4File.Content;

namespace Evvodor.Lanlebex.Commanding.MPK.GeniumX4;

internal class X4FileRecord : IComparable
{
    public X4FilePayload Content { get; set; } = new();

    public byte[] ContentBytes { get; set; } = Array.Empty<byte>();

    public uint Crc32 { get; set; }

    public bool Exist { get; private set; }

    public bool HasError { get; private set; }

    public bool IsValidCrc { get; private set; }

    public bool IsValidHash { get; private set; }

    /// <summary>
    /// True as soon as HeaderBytes holds any bytes. This happens once GetFileInfoAsync sizes it for
    /// a non-empty file, or once the metadata read fills it.
    /// </summary>
    public bool IsLoaded => HeaderBytes.Length != 0;

    public byte[] HeaderBytes { get; set; } = Array.Empty<byte>();

    public ushort Id { get; set; }

    public X4FileMetaData MetaData { get; set; } = new();

    public string Name { get; set; } = "";

    /// <summary>
    /// Orders records by metadata FileIdentifier, with 0 ranking above 65535 so that a wrapped
    /// identifier still sorts last. Null sorts first, and any other type throws ArgumentException.
    /// </summary>
    public int CompareTo(object? obj)
    {
        if (obj == null)
        {
            return 1;
        }

        if (obj is X4FileRecord other)
        {
            if (this.MetaData.FileIdentifier == 0 && other.MetaData.FileIdentifier == UInt16.MaxValue)
            {
                return 1;
            }

            if (this.MetaData.FileIdentifier == UInt16.MaxValue && other.MetaData.FileIdentifier == 0)
            {
                return -1;
            }

            return this.MetaData.FileIdentifier.CompareTo(other.MetaData.FileIdentifier);
        }
        
        throw new ArgumentException("Object is not a X4FileRecord");
    }

    public void SetExist()
    {
        Exist = true;
    }

    public void SetError()
    {
        HasError = true;
    }

    public void SetValidCrc()
    {
        IsValidCrc = true;
    }

    public void SetValidHash()
    {
        IsValidHash = true;
    }
}
