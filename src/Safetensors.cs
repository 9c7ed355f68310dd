/*
 * Serializes a dictionary of named tensors to one safetensors stream or file and back, and splits
 * a dictionary across several such files plus a JSON index. Save has BuildHeader turn every tensor
 * into raw bytes and a JSON descriptor with cumulative offsets, then writes the length prefix, the
 * header and the payloads in that same order. Load reads the prefix and header, pulls the
 * remaining bytes into a chain of Chunk segments through ReadToEnd, and Decode and ReadTensor
 * check each descriptor against that buffer. SaveSharded runs Pack, then Save once per shard, then
 * writes the index with BuildIndex; LoadSharded and ShardFileNames read that index through
 * ReadWeightMap.
 */
using System.Buffers;
using System.Buffers.Binary;
using System.Text.Json;

namespace Axiom.Core;

/// <summary>
/// Reads and writes tensors in the safetensors format — the interchange format
/// of the Hugging Face ecosystem.
///
/// A file is an 8-byte little-endian header length, a JSON header naming every
/// tensor with its dtype, shape and offsets, and then the raw tensor bytes. The
/// layout makes a file loadable without parsing the payload at all.
///
/// Tensors are read into managed memory.
/// </summary>
public static class Safetensors
{
    /// <summary>
    /// The reserved top-level header key: BuildHeader writes an object under it, and Decode skips
    /// it instead of treating it as a tensor.
    /// </summary>
    private const string MetadataKey = "__metadata__";

    /// <summary>The size of the arrays a payload is read into.</summary>
    private const int ChunkSize = 1 << 24;

    /// <summary>
    /// The upstream default cap on a shard's size: five gigabytes, so a shard
    /// can be downloaded and held as a whole.
    /// </summary>
    public const long DefaultMaxShardSize = 5_000_000_000;

    /// <summary>The file name of a model's index, after the base name.</summary>
    public const string IndexSuffix = ".safetensors.index.json";

    /// <summary>
    /// Dtypes absent from this map cannot be saved, because BuildHeader throws
    /// NotSupportedException for them. Each tag must be unique, since DtypeByTag inverts this map.
    /// </summary>
    private static readonly Dictionary<Dtype, string> TagByDtype = new()
    {
        [Dtype.Bool] = "BOOL",
        [Dtype.UInt8] = "U8",
        [Dtype.Int8] = "I8",
        [Dtype.Int16] = "I16",
        [Dtype.Int32] = "I32",
        [Dtype.Int64] = "I64",
        [Dtype.Float16] = "F16",
        [Dtype.BFloat16] = "BF16",
        [Dtype.Float32] = "F32",
        [Dtype.Float64] = "F64",
    };

    /// <summary>
    /// The reverse lookup used on load. Ordinal comparison makes tags case-sensitive, so "F32" maps
    /// back but "f32" is rejected as an unsupported tag.
    /// </summary>
    private static readonly Dictionary<string, Dtype> DtypeByTag
        = TagByDtype.ToDictionary(pair => pair.Value, pair => pair.Key, StringComparer.Ordinal);

    /// <summary>Writes the tensors to a file, replacing whatever is there.</summary>
    public static void Save(IReadOnlyDictionary<string, Tensor> tensors, string path)
    {
        ArgumentNullException.ThrowIfNull(path);
        using FileStream file = File.Create(path);
        // The file stream is disposed when the stream overload returns or throws, so the file is
        // closed either way.
        Save(tensors, file);
    }

    /// <summary>Writes the tensors to a stream as a safetensors file.</summary>
    public static void Save(IReadOnlyDictionary<string, Tensor> tensors, Stream stream)
    {
        ArgumentNullException.ThrowIfNull(tensors);
        ArgumentNullException.ThrowIfNull(stream);

        // BuildHeader fills this list in descriptor order, so writing it in order puts each tensor
        // at the offsets its descriptor declares.
        var payloads = new List<byte[]>(tensors.Count);
        // Every tensor is converted and every dtype checked before any byte is written, so an
        // unsupported dtype throws while the stream is still untouched.
        byte[] header = BuildHeader(tensors, payloads);

        // The format starts with the header's byte count as an unsigned 64-bit little-endian
        // integer. stackalloc keeps this 8-byte scratch buffer off the heap.
        Span<byte> length = stackalloc byte[8];
        BinaryPrimitives.WriteUInt64LittleEndian(length, (ulong)header.Length);
        stream.Write(length);
        stream.Write(header);
        foreach (byte[] payload in payloads)
        {
            // Payloads follow the header with no padding between them, which matches offsets that
            // start at zero right after the header.
            stream.Write(payload);
        }
    }

    /// <summary>Reads every tensor from a safetensors file.</summary>
    public static IReadOnlyDictionary<string, Tensor> Load(string path)
    {
        ArgumentNullException.ThrowIfNull(path);
        using FileStream file = File.OpenRead(path);
        return Load(file);
    }

    /// <summary>Reads every tensor from a safetensors stream.</summary>
    public static IReadOnlyDictionary<string, Tensor> Load(Stream stream)
    {
        ArgumentNullException.ThrowIfNull(stream);

        Span<byte> length = stackalloc byte[8];
        // ReadExactly throws EndOfStreamException if the stream ends before these 8 bytes, or
        // before the declared header length below.
        stream.ReadExactly(length);
        // The checked cast throws OverflowException for a declared length above int.MaxValue, a
        // length a single byte array cannot hold.
        var header = new byte[checked((int)BinaryPrimitives.ReadUInt64LittleEndian(length))];
        stream.ReadExactly(header);

        // Everything after the header is the payload. The data_offsets in the header count from
        // its first byte, not from the start of the file.
        ReadOnlySequence<byte> buffer = ReadToEnd(stream);
        return Decode(header, buffer);
    }

    /// <summary>
    /// Produces the JSON header as UTF-8 bytes and, as it goes, appends each tensor's raw bytes to
    /// payloads in the dictionary's enumeration order. Offsets are cumulative: tensors of 24 and 8
    /// bytes get data_offsets [0, 24] and [24, 32].
    /// </summary>
    private static byte[] BuildHeader(
        IReadOnlyDictionary<string, Tensor> tensors, List<byte[]> payloads)
    {
        using var memory = new MemoryStream();
        // The writer sits in its own block so that it is disposed, which flushes its buffered
        // output into memory, before ToArray reads the stream.
        using (var writer = new Utf8JsonWriter(memory))
        {
            writer.WriteStartObject();

            // Present in every file PyTorch writes, and ignored on load.
            writer.WriteStartObject(MetadataKey);
            writer.WriteString("format", "safetensors");
            writer.WriteString("version", "1.0");
            writer.WriteEndObject();

            long offset = 0;
            foreach (KeyValuePair<string, Tensor> pair in tensors)
            {
                Tensor tensor = pair.Value;
                if (!TagByDtype.TryGetValue(tensor.Dtype, out string? tag))
                {
                    throw new NotSupportedException(
                        $"Tensor '{pair.Key}' has dtype {tensor.Dtype}, which safetensors cannot represent.");
                }

                // The bytes are kept so that Save can write them after the header without
                // converting the tensor a second time.
                byte[] bytes = tensor.ToRawBytes();
                payloads.Add(bytes);

                writer.WriteStartObject(pair.Key);
                writer.WriteString("dtype", tag);
                writer.WriteStartArray("shape");
                // Dimensions are written in order, so the rank and sizes come back unchanged
                // through ReadTensor.
                foreach (long dimension in tensor.Shape)
                {
                    writer.WriteNumberValue(dimension);
                }
                writer.WriteEndArray();
                writer.WriteStartArray("data_offsets");
                writer.WriteNumberValue(offset);
                writer.WriteNumberValue(offset + bytes.Length);
                writer.WriteEndArray();
                writer.WriteEndObject();

                offset += bytes.Length;
            }

            writer.WriteEndObject();
        }
        return memory.ToArray();
    }

    /// <summary>
    /// Turns the parsed header into tensors, one for each top-level property other than the
    /// metadata entry, all read from the same payload buffer.
    /// </summary>
    private static Dictionary<string, Tensor> Decode(byte[] headerBytes, ReadOnlySequence<byte> buffer)
    {
        JsonDocument document;
        try
        {
            document = JsonDocument.Parse(headerBytes);
        }
        catch (JsonException exception)
        {
            // Wrapping the parse error in FormatException gives callers a single exception type
            // for a malformed header.
            throw new FormatException("The safetensors header is not valid JSON.", exception);
        }

        // The document holds pooled memory, so it is disposed once every tensor has been built
        // from it.
        using (document)
        {
            var tensors = new Dictionary<string, Tensor>(StringComparer.Ordinal);
            foreach (JsonProperty property in document.RootElement.EnumerateObject())
            {
                if (property.NameEquals(MetadataKey))
                {
                    continue;
                }
                // If the header names the same tensor twice, Add throws ArgumentException.
                tensors.Add(property.Name, ReadTensor(property.Name, property.Value, buffer));
            }
            return tensors;
        }
    }

    /// <summary>
    /// Checks one descriptor against the payload and builds the tensor. The dtype tag must be
    /// known, data_offsets must be two values inside the buffer, and their span must equal the size
    /// that shape and dtype imply.
    /// </summary>
    private static Tensor ReadTensor(string name, JsonElement descriptor, ReadOnlySequence<byte> buffer)
    {
        try
        {
            string tag = GetProperty(descriptor, "dtype").GetString()
                ?? throw new FormatException($"Tensor '{name}' is missing its dtype.");
            if (!DtypeByTag.TryGetValue(tag, out Dtype dtype))
            {
                throw new FormatException($"Tensor '{name}' has unsupported dtype tag '{tag}'.");
            }

            // The array is sized from the JSON length up front. GetArrayLength throws
            // InvalidOperationException if the value is not an array, and the catch below turns
            // that into FormatException.
            JsonElement shapeElement = GetProperty(descriptor, "shape");
            var shape = new long[shapeElement.GetArrayLength()];
            int rank = 0;
            foreach (JsonElement dimension in shapeElement.EnumerateArray())
            {
                // For an element that is not a number, GetInt64 throws InvalidOperationException,
                // which the catch below reports as a malformed descriptor.
                shape[rank++] = dimension.GetInt64();
            }

            JsonElement offsets = GetProperty(descriptor, "data_offsets");
            // Exactly two values, start then end, are required; the indexing below relies on this
            // check.
            if (offsets.GetArrayLength() != 2)
            {
                throw new FormatException($"Tensor '{name}' has malformed data_offsets.");
            }
            long start = offsets[0].GetInt64();
            long end = offsets[1].GetInt64();
            // Offsets index the payload buffer, so end may equal the buffer's length but not
            // exceed it. A zero-length range, where start equals end, is allowed.
            if (start < 0 || end < start || end > buffer.Length)
            {
                throw new FormatException(
                    $"Tensor '{name}' has data_offsets outside the byte buffer.");
            }

            // Worked example: shape [2, 3] with a dtype whose ByteSize is 4 expects 4 × 2 × 3 = 24
            // bytes. An empty shape leaves expected at one element's size, and any zero dimension
            // makes it 0.
            long expected = dtype.ByteSize;
            foreach (long dimension in shape)
            {
                expected *= dimension;
            }
            if (end - start != expected)
            {
                throw new FormatException(
                    $"Tensor '{name}' declares {end - start} bytes but its shape and dtype require {expected}.");
            }

            // A tensor that spans two chunks is copied into one array.
            ReadOnlySequence<byte> bytes = buffer.Slice(start, end - start);
            // A range that lies inside one chunk is passed as a span over that chunk without
            // copying here. ToArray is used only when the range crosses a chunk boundary.
            return Tensor.FromRawBytes(
                bytes.IsSingleSegment ? bytes.FirstSpan : bytes.ToArray(), dtype, shape);
        }
        catch (Exception exception) when (
            exception is KeyNotFoundException or InvalidOperationException or ArgumentException)
        {
            // Only these three exception types are wrapped. A FormatException thrown above passes
            // through unchanged.
            throw new FormatException($"Tensor '{name}' has a malformed descriptor.", exception);
        }
    }

    /// <summary>
    /// Uses TryGetProperty so that a missing key surfaces as a FormatException naming the key. A
    /// descriptor that is not a JSON object makes TryGetProperty throw InvalidOperationException,
    /// which ReadTensor wraps.
    /// </summary>
    private static JsonElement GetProperty(JsonElement descriptor, string name)
    {
        if (!descriptor.TryGetProperty(name, out JsonElement value))
        {
            throw new FormatException($"A tensor descriptor is missing its {name}.");
        }
        return value;
    }

    /// <summary>
    /// Reads the rest of the stream in chunks, since one array holds at most about 2 GB and a shard
    /// may hold more.
    /// </summary>
    private static ReadOnlySequence<byte> ReadToEnd(Stream stream)
    {
        // Segments are linked as they are read: first stays at the head of the chain while last
        // advances.
        Chunk first = null, last = null;
        int read;
        do
        {
            // ChunkSize is 1 << 24, which is 16,777,216 bytes. The array is left uninitialized
            // because only the first read bytes are ever exposed.
            byte[] bytes = GC.AllocateUninitializedArray<byte>(ChunkSize);
            // ReadAtLeast keeps reading until the chunk is full or the stream ends, so a short
            // count means end of stream and stops the loop.
            read = stream.ReadAtLeast(bytes, ChunkSize, throwOnEndOfStream: false);
            last = new Chunk(bytes.AsMemory(0, read), last);
            first ??= last;
        }
        while (read == ChunkSize);

        // When the payload length is an exact multiple of ChunkSize, the loop ends with an empty
        // final chunk. A payload of 16,777,216 bytes gives one full chunk and then one empty
        // chunk, and an empty payload gives a single empty chunk, so last is always set.
        return new ReadOnlySequence<byte>(first, 0, last, last.Memory.Length);
    }

    /// <summary>One chunk of a payload, linked after the chunk before it.</summary>
    private sealed class Chunk : ReadOnlySequenceSegment<byte>
    {
        /// <summary>
        /// RunningIndex is the offset of this chunk's first byte within the whole sequence; for
        /// example, the third full chunk starts at 2 × 16,777,216 = 33,554,432. Setting
        /// previous.Next is what lets ReadOnlySequence walk from first to last.
        /// </summary>
        public Chunk(ReadOnlyMemory<byte> memory, Chunk previous)
        {
            this.Memory = memory;
            if (previous is not null)
            {
                this.RunningIndex = previous.RunningIndex + previous.Memory.Length;
                previous.Next = this;
            }
        }
    }

    // ------------------------------------------------------------------ sharding

    /// <summary>
    /// Writes the tensors as a sharded checkpoint: the layout a Hugging Face
    /// model arrives in, and the one LoadSharded(string) opens.
    ///
    /// Tensors are packed into shards greedily in the order given, so any two
    /// saves of the same dictionary produce the same files. A tensor larger
    /// than the cap is written whole in a shard of its own — truncating one
    /// would write a file the format cannot describe.
    /// </summary>
    /// <param name="tensors">The tensors, each assigned to exactly one shard.</param>
    /// <param name="directory">The directory the shards and index are written into.</param>
    /// <param name="maxShardSize">
    /// The ceiling, in bytes, on a shard's tensor data; counts the tensor bytes,
    /// not the file's header.
    /// </param>
    /// <param name="baseName">The base name of every file produced.</param>
    public static ShardedSaveResult SaveSharded(
        IReadOnlyDictionary<string, Tensor> tensors,
        string directory,
        long maxShardSize = DefaultMaxShardSize,
        string baseName = "model")
    {
        ArgumentNullException.ThrowIfNull(tensors);
        ArgumentNullException.ThrowIfNull(directory);
        ArgumentException.ThrowIfNullOrEmpty(baseName);
        // A zero or negative cap is rejected. A positive cap smaller than some tensor still works,
        // and that tensor goes into a shard of its own.
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(maxShardSize);

        // CreateDirectory succeeds when the directory already exists, and files that already have
        // the produced names are replaced by Save.
        Directory.CreateDirectory(directory);

        // For an empty dictionary Pack returns no shards. No shard file is then written, and the
        // index has an empty weight_map and a total_size of 0.
        List<List<KeyValuePair<string, Tensor>>> shards = Pack(tensors, maxShardSize, out long totalSize);

        // Names are one-based with five-digit padding: the second of three shards with the default
        // base name is model-00002-of-00003.safetensors.
        var names = Enumerable.Range(1, shards.Count)
            .Select(index => $"{baseName}-{index:D5}-of-{shards.Count:D5}.safetensors")
            .ToArray();

        var paths = new string[shards.Count];
        for (int index = 0; index < shards.Count; index++)
        {
            // Descriptor order within a file is the pack order too.
            var shard = new Dictionary<string, Tensor>(shards[index].Count, StringComparer.Ordinal);
            foreach (KeyValuePair<string, Tensor> entry in shards[index])
            {
                shard.Add(entry.Key, entry.Value);
            }
            paths[index] = Path.Combine(directory, names[index]);
            Save(shard, paths[index]);
        }

        string indexPath = Path.Combine(directory, baseName + IndexSuffix);
        // The index is written only after every shard has been saved, so a failed shard write
        // leaves no new index behind.
        File.WriteAllBytes(indexPath, BuildIndex(shards, names, totalSize));

        return new ShardedSaveResult { IndexPath = indexPath, ShardPaths = paths };
    }

    /// <summary>
    /// Reads a sharded checkpoint through its index, loading each shard once.
    ///
    /// Every tensor the index names must be present in the shard it names, so a
    /// shard renamed or edited underneath the index fails here rather than later
    /// as a model missing its weights.
    /// </summary>
    /// <exception cref="FileNotFoundException">A shard the index names is missing.</exception>
    /// <exception cref="FormatException">
    /// The index is malformed, or a shard disagrees with it.
    /// </exception>
    public static IReadOnlyDictionary<string, Tensor> LoadSharded(string indexPath)
    {
        ArgumentNullException.ThrowIfNull(indexPath);

        // Shard names in the index are resolved against the index file's own directory. The path
        // is made absolute first, so a relative indexPath is taken from the current directory.
        string directory = Path.GetDirectoryName(Path.GetFullPath(indexPath)) ?? string.Empty;
        // Caches each loaded shard by its file name, so a shard that holds many tensors is read
        // from disk once.
        var opened = new Dictionary<string, IReadOnlyDictionary<string, Tensor>>(StringComparer.Ordinal);
        var tensors = new Dictionary<string, Tensor>(StringComparer.Ordinal);

        foreach (KeyValuePair<string, string> entry in ReadWeightMap(indexPath))
        {
            if (!opened.TryGetValue(entry.Value, out IReadOnlyDictionary<string, Tensor>? shard))
            {
                // For a missing shard file, Load throws FileNotFoundException from File.OpenRead.
                shard = Load(ResolveShardPath(directory, entry.Value));
                opened.Add(entry.Value, shard);
            }

            // A shard that lost a tensor is a corrupt checkpoint; saying so up front
            // prevents the model failing somewhere far from where the file was damaged.
            if (!shard.TryGetValue(entry.Key, out Tensor? tensor))
            {
                throw new FormatException(
                    $"Tensor '{entry.Key}' is absent from shard '{entry.Value}'.");
            }
            // A tensor that a shard holds but the index does not name is left out of the result.
            tensors.Add(entry.Key, tensor);
        }

        return tensors;
    }

    /// <summary>
    /// The shard files an index names, each once and sorted by ordinal name,
    /// independent of the order the index lists tensors in.
    /// </summary>
    public static IReadOnlyCollection<string> ShardFileNames(string indexPath)
    {
        ArgumentNullException.ThrowIfNull(indexPath);

        // A set, so a shard is named once no matter how many tensors it holds.
        var names = new SortedSet<string>(StringComparer.Ordinal);
        foreach (KeyValuePair<string, string> entry in ReadWeightMap(indexPath))
        {
            names.Add(entry.Value);
        }
        return names;
    }

    /// <summary>
    /// Resolves a shard name to a full path that must stay under the index directory. The separator
    /// is appended before the prefix test so that, for a root /data/m, a path /data/m2/x does not
    /// match. A rooted name, or one that climbs out with "..", resolves outside the root and is
    /// rejected.
    /// </summary>
    private static string ResolveShardPath(string directory, string file)
    {
        string root = Path.EndsInDirectorySeparator(directory)
            ? directory
            : directory + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(Path.Combine(root, file));
        if (!full.StartsWith(root, StringComparison.Ordinal))
        {
            throw new FormatException(
                $"Shard '{file}' lies outside the directory of its index.");
        }
        return full;
    }

    /// <summary>
    /// Returns weight_map as name-to-file pairs in the order the index lists them. A missing index
    /// file surfaces as the exception File.ReadAllBytes throws.
    /// </summary>
    private static List<KeyValuePair<string, string>> ReadWeightMap(string indexPath)
    {
        JsonDocument document;
        try
        {
            document = JsonDocument.Parse(File.ReadAllBytes(indexPath));
        }
        catch (JsonException exception)
        {
            throw new FormatException("The safetensors index is not valid JSON.", exception);
        }

        using (document)
        {
            // weight_map must be a JSON object; an array or a string in its place is reported the
            // same way as an absent key.
            if (!document.RootElement.TryGetProperty("weight_map", out JsonElement weightMap)
                || weightMap.ValueKind != JsonValueKind.Object)
            {
                throw new FormatException("The safetensors index is missing its weight_map.");
            }

            var entries = new List<KeyValuePair<string, string>>();
            foreach (JsonProperty property in weightMap.EnumerateObject())
            {
                string? file = property.Value.GetString();
                // A JSON null gives a null string, so both null and an empty file name are
                // rejected here, before any path is resolved.
                if (string.IsNullOrEmpty(file))
                {
                    throw new FormatException(
                        $"The weight_map entry for '{property.Name}' has no shard file.");
                }
                entries.Add(new KeyValuePair<string, string>(property.Name, file));
            }
            return entries;
        }
    }

    /// <summary>
    /// Packs greedily in enumeration order and closes a shard when the next tensor would push it
    /// past the cap. With a cap of 10 and sizes 4, 5 and 3, the 4 and 5 share a shard (9), and the
    /// 3 would make 12, so it starts a second shard. totalSize sums every tensor, including any
    /// over the cap.
    /// </summary>
    private static List<List<KeyValuePair<string, Tensor>>> Pack(
        IReadOnlyDictionary<string, Tensor> tensors, long maxShardSize, out long totalSize)
    {
        var shards = new List<List<KeyValuePair<string, Tensor>>>();
        var current = new List<KeyValuePair<string, Tensor>>();
        long used = 0;
        totalSize = 0;

        foreach (KeyValuePair<string, Tensor> entry in tensors)
        {
            long size = entry.Value.Count * entry.Value.Dtype.ByteSize;
            totalSize += size;

            // The Count check stops an oversized first tensor from closing an empty shard; it goes
            // into the current, empty list instead.
            if (current.Count > 0 && used + size > maxShardSize)
            {
                shards.Add(current);
                current = [];
                used = 0;
            }

            // Even over the cap: a tensor's byte range cannot be split across
            // shards without corrupting it.
            current.Add(entry);
            used += size;
        }

        // The last shard is still open when the loop ends; it is empty only when there were no
        // tensors.
        if (current.Count > 0)
        {
            shards.Add(current);
        }

        return shards;
    }

    /// <summary>
    /// names[index] must belong to shards[index]; SaveSharded builds both from the same list, so
    /// each tensor maps to the file that holds it. The weight_map lists tensors shard by shard, in
    /// pack order.
    /// </summary>
    private static byte[] BuildIndex(
        List<List<KeyValuePair<string, Tensor>>> shards, string[] names, long totalSize)
    {
        using var memory = new MemoryStream();
        using (var writer = new Utf8JsonWriter(memory, new JsonWriterOptions { Indented = true }))
        {
            writer.WriteStartObject();

            writer.WriteStartObject("metadata");
            writer.WriteNumber("total_size", totalSize);
            writer.WriteEndObject();

            writer.WriteStartObject("weight_map");
            for (int index = 0; index < shards.Count; index++)
            {
                foreach (KeyValuePair<string, Tensor> tensor in shards[index])
                {
                    writer.WriteString(tensor.Key, names[index]);
                }
            }
            writer.WriteEndObject();

            writer.WriteEndObject();
        }
        return memory.ToArray();
    }
}
