/*
 * Reads, checks and writes configuration files on a remote device by sending application-layer
 * commands through GeniumX4Device. Each file is a 200-byte header holding a length-delimited
 * X4FileMetaData message, followed by an X4FilePayload message as content. A read starts with a
 * file id and its info, which size the record's buffers. ReadX4FileMetaDataAsync then fills the
 * header and metadata, and ReadX4FileContentAsync fetches the content and checks CRC32, then MD5,
 * then parses it. Failed device commands throw GeniumX4Exception, while failed checks only mark
 * the record with SetError; the Crc32 instance is shared by reads and writes and is reset before
 * each use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Evvodor.Lanlebex.Commanding.FileTransfer;
using Evvodor.Lanlebex.Commanding.MPK.X4File.Content;
using Evvodor.Lanlebex.Checksum;

namespace Evvodor.Lanlebex.Commanding.MPK.GeniumX4;

internal class GeniumX4FileHandler
{
    /// <summary>
    /// Fixed header length in bytes, and also the largest chunk sent per append command when
    /// writing.
    /// </summary>
    public const int MAX_HEADER_SIZE = 200;
    public const string X4_FILE_A = "appcfg_a.bin";
    public const string X4_FILE_B = "appcfg_b.bin";
    /// <summary>
    /// ParseX4FileMetaData accepts only major versions from MIN to MAX inclusive, so with both set
    /// to 1 a header of version 2.0.0 is rejected.
    /// </summary>
    public const uint MAX_MAJOR_FILE_VERSION = 1;
    public const uint MIN_MAJOR_FILE_VERSION = 1;

    private readonly GeniumX4Device _geniumX4Device;
    private readonly ILogger _logger;
    private readonly Crc32 _crc32 = new();

    /// <summary>
    /// Stamped onto the metadata on every write, so a written file is always version 1.0.0.
    /// </summary>
    private readonly SemVer _currentFileVersion = new() { Major = 1, Minor = 0, Patch = 0 };

    public GeniumX4FileHandler(GeniumX4Device geniumX4Device, ILogger logger)
    {
        _geniumX4Device = geniumX4Device;
        _logger = logger;
    }

    public async Task CloseRemoteDirectoryAsync(CancellationToken cancellationToken)
    {
        var command = new CloseRemoteDirectoryCommand();
        var result = await _geniumX4Device.SendApplicationLayerCommandAsync(command, cancellationToken);
        if (!_geniumX4Device.HandleResult(result, nameof(CloseRemoteDirectoryAsync)))
        {
            throw new GeniumX4Exception("Close Remote Directory failed");
        }
    }
    
    /// <summary>
    /// Returns false without contacting the device when the record is not marked as existing, true
    /// after a successful erase, and throws if the erase command fails.
    /// </summary>
    public async Task<bool> DeleteX4FileAsync(X4FileRecord file, CancellationToken cancellationToken)
    {
        if (!file.Exist)
        {
            return false;
        }

        var eraseCommand = new EraseRemoteFileCommand { Id = file.Id };
        var eraseResult = await _geniumX4Device.SendApplicationLayerCommandAsync(eraseCommand, cancellationToken);
        if (!_geniumX4Device.HandleResult(eraseResult, nameof(DeleteX4FileAsync)))
        {
            throw new GeniumX4Exception("Erase Remote File Info command failed");
        }

        return true;
    }
    
    /// <summary>
    /// When the name is not found, the result is a fresh record with Exist false and no id, so
    /// callers must test Exist before using it.
    /// </summary>
    public async Task<X4FileRecord> GetFileIdAndInfoByNameAsync(string fileName, CancellationToken cancellationToken)
    {
        var fileId = await GetFileIdByNameAsync(fileName, cancellationToken);

        if (!fileId.HasValue)
        {
            return new X4FileRecord();
        }

        var file = await GetFileInfoAsync(fileId.Value, cancellationToken);
        file.Name = fileName;

        return file;
    }
    
    public async Task<ushort?> GetFileIdByNameAsync(string fileName, CancellationToken cancellationToken)
    {
        var command = new GetFileIdByNameCommand { Name = fileName };
        var result = await _geniumX4Device.SendApplicationLayerCommandAsync(command, cancellationToken);
        // A response status of 0x21 does not throw even though HandleResult rejects it; the method
        // then returns null instead of an id.
        if (!_geniumX4Device.HandleResult(result, nameof(GetFileIdByNameAsync)) && result.ResponseStatus != 0x21)
        {
            throw new GeniumX4Exception($"Get File ID By Name command failed for \"{fileName}\"");
        }

        if (result.ResponseStatus == 0x21)
        {
            return default;
        }

        return result.Id;
    }

    public async Task<X4FileRecord> GetFileInfoAsync(ushort id, CancellationToken cancellationToken)
    {
        var infoCommand = new GetFileInfoCommand { Id = id };
        var infoResult = await _geniumX4Device.SendApplicationLayerCommandAsync(infoCommand, cancellationToken);
        if (!_geniumX4Device.HandleResult(infoResult, nameof(GetFileInfoAsync)))
        {
            throw new GeniumX4Exception("Retrieve File Info command failed");
        }

        // The reported size is split into header and content. For example, 1000 bytes gives a
        // 200-byte header and 800 bytes of content, and 150 bytes gives a 150-byte header and no
        // content. Both buffers stay zero-filled until they are read.
        var file = new X4FileRecord
        {
            Id = id,
            Crc32 = infoResult.Checksum,
            HeaderBytes = new byte[Math.Min(infoResult.Size, MAX_HEADER_SIZE)],
            ContentBytes = new byte[Math.Max((int)infoResult.Size - MAX_HEADER_SIZE, 0)],
        };
        file.SetExist();

        return file;
    }

    public async Task OpenRemoteDirectoryAsync(CancellationToken cancellationToken)
    {
        var command = new OpenRemoteDirectoryCommand { Id = 0 };
        var result = await _geniumX4Device.SendApplicationLayerCommandAsync(command, cancellationToken);
        if (!_geniumX4Device.HandleResult(result, nameof(OpenRemoteDirectoryAsync)))
        {
            throw new GeniumX4Exception("Open Remote Directory failed");
        }
    }

    /// <summary>
    /// The record must already have header bytes. Content is fetched package by package starting
    /// right after the header. Invalid packages and failed checks are reported through SetError on
    /// the returned record, the same instance that was passed in.
    /// </summary>
    public async Task<X4FileRecord> ReadX4FileContentAsync(X4FileRecord file, CancellationToken cancellationToken)
    {
        if (!file.IsLoaded)
        {
            throw new InvalidOperationException(
                "File information has not been loaded yet. Call ReadX4FileMetaDataAsync first to populate with metadata content in order to read the file contents.");
        }

        var offset = (uint)file.HeaderBytes.Length;

        var consumed = 0U;
        while (consumed < file.ContentBytes.Length)
        {
            var retrieveResult = await ReadRemoteFilePackage(file, cancellationToken, offset, consumed);
            var remaining = (uint)file.ContentBytes.Length - consumed;
            // Each package is checked before copying. A zero length would loop forever, a length
            // above what remains would overrun ContentBytes, and missing or short Content would
            // make Array.Copy throw.
            if (retrieveResult.FollowingBytes == 0 ||
                retrieveResult.FollowingBytes > remaining ||
                retrieveResult.Content == null ||
                retrieveResult.FollowingBytes > retrieveResult.Content.Length)
            {
                _logger.LogWarning(
                    $"File \"{file.Name}\" returned an invalid package length of {retrieveResult.FollowingBytes}B ({remaining}B remaining)");
                file.SetError();
                return file;
            }

            Array.Copy(retrieveResult.Content, 0, file.ContentBytes, consumed, retrieveResult.FollowingBytes);
            consumed += retrieveResult.FollowingBytes;
        }

        // The device CRC covers the whole file, so header and content are joined again, e.g. 200 +
        // 800 = 1000 bytes, before checking.
        var combined = new byte[file.HeaderBytes.Length + file.ContentBytes.Length];
        file.HeaderBytes.CopyTo(combined, 0);
        file.ContentBytes.CopyTo(combined, file.HeaderBytes.Length);

        // The checks stop at the first failure, and each helper has already called SetError by
        // then, so the payload is parsed only when both CRC and MD5 match.
        if (!CheckCrc32(file, combined))
        {
            return file;
        }

        if (!CheckFileHash(file))
        {
            return file;
        }

        if (!ParseFilePayload(file))
        {
            return file;
        }

        return file;
    }

    /// <summary>
    /// The device offset is absolute in the remote file: the header length plus the content bytes
    /// already copied.
    /// </summary>
    private async Task<RetrieveRemoteFileCommand> ReadRemoteFilePackage(X4FileRecord file,
        CancellationToken cancellationToken, uint offset, uint consumed)
    {
        var retrieveCommand = new RetrieveRemoteFileCommand { Id = file.Id, Offset = offset + consumed };
        var retrieveResult = await _geniumX4Device.SendApplicationLayerCommandAsync(retrieveCommand, cancellationToken);
        if (!_geniumX4Device.HandleResult(retrieveResult, nameof(ReadRemoteFilePackage)))
        {
            throw new GeniumX4Exception("Retrieve Remote File command failed");
        }

        return retrieveResult;
    }

    private bool ParseFilePayload(X4FileRecord file)
    {
        try
        {
            // Any parse exception is logged and turned into an error flag rather than passed on to
            // the caller.
            file.Content = X4FilePayload.Parser.ParseFrom(file.ContentBytes);
        }
        catch (Exception e)
        {
            _logger.LogWarning($"Couldn't parse X4 File Meta Data \"{e.Message}\"");
            file.SetError();
            return false;
        }

        return true;
    }

    private bool CheckFileHash(X4FileRecord file)
    {
        // MD5 covers the content only, not the header, and is compared with the hash stored in the
        // metadata. With default metadata the stored hash is empty, so this check fails.
        var calculatedHash = MD5.Create().ComputeHash(file.ContentBytes);
        if (!calculatedHash.SequenceEqual(file.MetaData.Hash.ToByteArray()))
        {
            _logger.LogWarning($"File \"{file.Name}\" has mismatching MD5");
            file.SetError();
            return false;
        }

        file.SetValidHash();

        return true;
    }

    private bool CheckCrc32(X4FileRecord file, byte[] combined)
    {
        // The reset is needed because _crc32 also serves WriteX4FileContentAsync; without it,
        // earlier bytes would be folded into this checksum.
        _crc32.Reset();
        _crc32.PutBytes(combined);

        if (_crc32.Checksum != file.Crc32)
        {
            _logger.LogWarning($"File \"{file.Name}\" has mismatching CRC32");
            file.SetError();
            return false;
        }

        file.SetValidCrc();
        return true;
    }

    /// <summary>
    /// Reads the first package at offset 0, which must hold at least a full 200-byte header. A
    /// short package, unparsable metadata, or an unsupported version marks the record with SetError
    /// rather than throwing.
    /// </summary>
    public async Task<X4FileRecord> ReadX4FileMetaDataAsync(X4FileRecord file, CancellationToken cancellationToken)
    {
        var retrieveCommand = new RetrieveRemoteFileCommand { Id = file.Id, Offset = 0 };
        var retrieveResult = await _geniumX4Device.SendApplicationLayerCommandAsync(retrieveCommand, cancellationToken);
        if (!_geniumX4Device.HandleResult(retrieveResult, nameof(ReadX4FileMetaDataAsync)))
        {
            throw new GeniumX4Exception("Retrieve Remote File command failed");
        }

        if (retrieveResult.FollowingBytes < MAX_HEADER_SIZE)
        {
            _logger.LogWarning(
                $"Retrieved header is only {retrieveResult.FollowingBytes}B long instead of {MAX_HEADER_SIZE}B");
            file.SetError();
            return file;
        }

        // Only the first 200 bytes become the header, even when the package holds more.
        file.HeaderBytes = retrieveResult.Content.Take(MAX_HEADER_SIZE).ToArray();

        try
        {
            if (!ParseX4FileMetaData(file, retrieveResult))
            {
                file.SetError();
                return file;
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning($"Couldn't parse X4 File Meta Data \"{ex.Message}\"");
            file.SetError();
            return file;
        }

        return file;
    }

    private bool ParseX4FileMetaData(X4FileRecord file, RetrieveRemoteFileCommand retrieveResult)
    {
        // ParseDelimitedFrom reads a varint length and then that many bytes, so the zero padding
        // after the message in the header is ignored. A missing FileVersion makes the next check
        // throw, and the caller's catch handles it.
        Stream stream = new MemoryStream(retrieveResult.Content);
        file.MetaData = X4FileMetaData.Parser.ParseDelimitedFrom(stream);

        if (MIN_MAJOR_FILE_VERSION > file.MetaData.FileVersion.Major ||
            file.MetaData.FileVersion.Major > MAX_MAJOR_FILE_VERSION)
        {
            _logger.LogInformation(
                $"Retrieved header is not supported FileVersion '{file.MetaData.FileVersion.Major}.{file.MetaData.FileVersion.Minor}.{file.MetaData.FileVersion.Patch}'");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Skips records that do not exist and those whose metadata fails, then sorts the rest and
    /// tries them from newest to oldest. With includeContent, a candidate whose content fails is
    /// dropped and the next one down is tried. The result is null when none pass.
    /// </summary>
    public async Task<X4FileRecord> SelectNewestValidFileAsync(CancellationToken cancellationToken,
        bool includeContent,
        params X4FileRecord[] records)
    {
        var files = new List<X4FileRecord>();

        foreach (var record in records)
        {
            if (!record.Exist)
            {
                continue;
            }

            var file = await ReadX4FileMetaDataAsync(record, cancellationToken);
            if (!file.HasError)
            {
                files.Add(record);
            }
        }

        // The sort uses X4FileRecord.CompareTo, where identifier 0 ranks above 65535. For example,
        // records with identifiers 65535 and 0 leave 0 last, so 0 is selected.
        files.Sort();

        while (files.Count > 0)
        {
            var last = files.Count - 1;
            var selectedFile = files[last];
            files.RemoveAt(last);

            if (includeContent)
            {
                var file = await ReadX4FileContentAsync(selectedFile, cancellationToken);
                if (!file.HasError)
                {
                    return selectedFile;
                }
            }
            else
            {
                return selectedFile;
            }
        }

        return null;
    }

    /// <summary>
    /// Changes sourceMetaData in place: it sets the version, timestamp, platform, and the MD5 of
    /// the serialized payload. It then writes header plus payload and checks the remote size and
    /// CRC32. It returns false on a mismatch and throws when a command fails.
    /// </summary>
    public async Task<bool> WriteX4FileContentAsync(X4FileRecord target, X4FileMetaData sourceMetaData,
        X4FilePayload sourcePayload, Platform platform, CancellationToken cancellationToken)
    {
        var payload = sourcePayload.ToByteArray();
        sourceMetaData.FileVersion = _currentFileVersion;
        sourceMetaData.LastWritten = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        sourceMetaData.ModifiedBy = platform;
        sourceMetaData.Hash = ByteString.CopyFrom(MD5.Create().ComputeHash(payload));

        var header = new byte[MAX_HEADER_SIZE];
        // The MemoryStream wraps a fixed 200-byte array and cannot grow, so metadata longer than
        // the header makes WriteDelimitedTo throw. Shorter metadata leaves zero padding.
        Stream stream = new MemoryStream(header);
        sourceMetaData.WriteDelimitedTo(stream);

        var assembledFile = new byte[header.Length + payload.Length];
        Array.Copy(header, assembledFile, header.Length);
        Array.Copy(payload, 0, assembledFile, header.Length, payload.Length);

        // store file
        var storeCommand = new StoreFileOnRemoteHostCommand
        {
            Name = target.Name,
            Data = header,
            Size = (uint)header.Length
        };
        var storeResult = await _geniumX4Device.SendApplicationLayerCommandAsync(storeCommand, cancellationToken);
        if (!_geniumX4Device.HandleResult(storeResult, nameof(WriteX4FileContentAsync)))
        {
            throw new GeniumX4Exception("Store File on Remote Host command failed");
        }

        // append to file
        var fileId = storeResult.FileId;
        // Progress follows the RemoteSize the device reports, not a local count. For example, a
        // 450-byte payload gives 650 bytes in all: the store writes 200, then appends of 200, 200
        // and 50 follow.
        var bytesWritten = storeResult.RemoteSize;
        while (bytesWritten < assembledFile.Length)
        {
            var bytesRemaining = (uint)assembledFile.Length - bytesWritten;
            var buffer = new byte[Math.Min(MAX_HEADER_SIZE, bytesRemaining)];
            Array.Copy(assembledFile, bytesWritten, buffer, 0, buffer.Length);

            var appendCommand = new AppendDataToRemoteFileCommand
            {
                FileId = fileId,
                Data = buffer,
                Size = (uint)buffer.Length
            };

            var appendResult = await _geniumX4Device.SendApplicationLayerCommandAsync(appendCommand, cancellationToken);
            if (!_geniumX4Device.HandleResult(appendResult, nameof(WriteX4FileContentAsync)))
            {
                throw new GeniumX4Exception("Append Data to Remote File command failed");
            }

            bytesWritten = appendResult.RemoteSize;
        }

        // check file size and crc32
        var infoCommand = new GetFileInfoCommand { Id = fileId };
        var infoResult = await _geniumX4Device.SendApplicationLayerCommandAsync(infoCommand, cancellationToken);
        if (!_geniumX4Device.HandleResult(infoResult, nameof(WriteX4FileContentAsync)))
        {
            throw new GeniumX4Exception("Retrieve File Info command failed");
        }

        if (assembledFile.Length != infoResult.Size)
        {
            _logger.LogWarning($"File \"{infoResult.Name}\" has mismatching size ({infoResult.Size}/{assembledFile.Length})B");
            return false;
        }

        // The shared checksum is reset so this result covers only the assembled file.
        _crc32.Reset();
        _crc32.PutBytes(assembledFile);

        if (_crc32.Checksum != infoResult.Checksum)
        {
            _logger.LogWarning($"File \"{infoResult.Name}\" has mismatching CRC32");
            return false;
        }

        return true;
    }
}
