/*
 * Round-trips tensors through the safetensors format, using both files and streams, for every
 * supported dtype. It also covers a file whose tensor data starts past the 2 GB mark and greedy
 * sharding with an index file. Malformed headers and bad indexes are checked to fail with
 * FormatException. Each test instance owns a fresh temporary directory, which Dispose deletes
 * along with everything written into it.
 */
using System.Text;
using static Axiom.Core.Tests.Check;

namespace Axiom.Core.Tests;

public sealed class SafetensorsTests : IDisposable
{
    /// <summary>
    /// Each test instance creates its own directory, so files from separate tests never collide.
    /// </summary>
    private readonly string directory = Directory.CreateTempSubdirectory("axiom-safetensors-").FullName;

    public void Dispose() => Directory.Delete(directory, recursive: true);

    [Fact]
    public void SavesAndLoadsEveryDtypeThroughAFileAndAStream()
    {
        Dtype[] dtypes =
        [
            Dtype.Bool, Dtype.UInt8, Dtype.Int8, Dtype.Int16, Dtype.Int32, Dtype.Int64,
            Dtype.Float16, Dtype.BFloat16, Dtype.Float32, Dtype.Float64,
        ];
        // The same 0/1 pattern is stored in every dtype, Bool included, so one expected array fits
        // all of them; keys are the dtype names.
        var tensors = dtypes.ToDictionary(
            dtype => dtype.Name,
            dtype => Tensor.FromArray([1, 0, 1, 1, 0, 1], [2, 3], dtype));
        using var stream = new MemoryStream();
        string path = Path.Combine(directory, "all.safetensors");

        Safetensors.Save(tensors, stream);
        Safetensors.Save(tensors, path);
        // Save leaves the stream at its end, so it must be rewound before Load can read it.
        stream.Position = 0;

        // The stream copy and the file copy go through the same assertions.
        foreach (IReadOnlyDictionary<string, Tensor> loaded in new[] { Safetensors.Load(stream), Safetensors.Load(path) })
        {
            Assert.Equal(dtypes.Length, loaded.Count);
            foreach (Dtype dtype in dtypes)
            {
                Tensor tensor = loaded[dtype.Name];
                Assert.Equal(dtype, tensor.Dtype);
                Values([2, 3], [1, 0, 1, 1, 0, 1], tensor);
            }
        }

        using Tensor fraction = F32([-0.1, 3.25e10], 2);
        Safetensors.Save(new Dictionary<string, Tensor> { ["x"] = fraction }, path);
        // −0.1 is inexact in Float32 and 3.25e10 is large, so comparing the read-back doubles
        // checks that the stored values survive unchanged.
        Assert.Equal(fraction.ToArray(), Safetensors.Load(path)["x"].ToArray());

        // A shard past 2 GB: its one tensor lies after a gap that the file leaves sparse.
        string large = Path.Combine(directory, "large.safetensors");
        // Data offsets count from the end of the header and start at 2^31, beyond the range of a
        // 32-bit int.
        byte[] header = Encoding.UTF8.GetBytes("{\"x\":{\"dtype\":\"F32\",\"shape\":[1],\"data_offsets\":[2147483648,2147483652]}}");
        using (FileStream file = File.Create(large))
        {
            // The file begins with the header length as an 8-byte integer, followed by the JSON
            // header itself.
            file.Write(BitConverter.GetBytes((ulong)header.Length));
            file.Write(header);
            // Seeking 2^31 bytes ahead leaves the gap unwritten, and the 4 data bytes follow it.
            file.Seek(1L << 31, SeekOrigin.Current);
            file.Write(BitConverter.GetBytes(1.5f));
        }

        Values([1], [1.5], Safetensors.Load(large)["x"]);
    }

    [Theory]
    [InlineData("{")]
    [InlineData("""{"t":{"dtype":"X9","shape":[1],"data_offsets":[0,4]}}""")]
    [InlineData("""{"t":{"dtype":"F32","shape":[1],"data_offsets":[0,8]}}""")]
    [InlineData("""{"t":{"dtype":"F32","shape":[2],"data_offsets":[0,4]}}""")]
    public void LoadRejectsAMalformedHeader(string header)
    {
        // Every header is followed by 4 zero bytes of data, so a header that needs 8 bytes asks
        // for more data than the stream holds.
        byte[] json = Encoding.UTF8.GetBytes(header);
        using var stream = new MemoryStream();
        stream.Write(BitConverter.GetBytes((ulong)json.Length));
        stream.Write(json);
        stream.Write(new byte[4]);
        stream.Position = 0;

        // Each case throws FormatException: broken JSON, the unknown dtype X9, offsets past the
        // data, and a shape of two Float32 values whose offsets span only 4 bytes.
        Assert.Throws<FormatException>(() => Safetensors.Load(stream));
    }

    [Fact]
    public void ShardsPackGreedilyAndLoadBack()
    {
        // 16 + 8 bytes fill the first shard; the 40-byte tensor is over the cap and stands alone.
        var tensors = new Dictionary<string, Tensor>
        {
            ["a"] = F32([1, 2, 3, 4], 4),
            ["b"] = F32([5, 6], 2),
            ["c"] = F32([7], 1),
            ["big"] = F32(new double[10], 10),
        };

        // c's 4 bytes would overflow the full first shard, so they open shard 2. big is larger
        // than the cap, so it takes shard 3 alone rather than being split.
        ShardedSaveResult saved = Safetensors.SaveSharded(tensors, directory, maxShardSize: 24);
        IReadOnlyDictionary<string, Tensor> loaded = Safetensors.LoadSharded(saved.IndexPath);

        string[] names = ["model-00001-of-00003.safetensors", "model-00002-of-00003.safetensors", "model-00003-of-00003.safetensors"];
        Assert.Equal(names, saved.ShardPaths.Select(Path.GetFileName));
        // The index file names the same three shards, in order.
        Assert.Equal(names, Safetensors.ShardFileNames(saved.IndexPath));
        // Shard 0's keys are sorted first, so the check doesn't depend on dictionary order.
        Assert.Equal(["a", "b"], Safetensors.Load(saved.ShardPaths[0]).Keys.Order());
        Assert.Equal(["big"], Safetensors.Load(saved.ShardPaths[2]).Keys);
        Values([4], [1, 2, 3, 4], loaded["a"]);
        Values([1], [7], loaded["c"]);
        Values([10], new double[10], loaded["big"]);
    }

    [Theory]
    [InlineData("""{"weight_map":{"ghost":"s.safetensors"}}""")]
    [InlineData("""{"weight_map":{"a":"../s.safetensors"}}""")]
    [InlineData("""{"metadata":{}}""")]
    public void LoadShardedRejectsABadIndex(string index)
    {
        // The shard exists and holds only a, so each index fails for its own reason: a name the
        // shard lacks, a path that leaves the directory, and no weight map at all.
        Safetensors.Save(new Dictionary<string, Tensor> { ["a"] = F32([1], 1) }, Path.Combine(directory, "s.safetensors"));
        string indexPath = Path.Combine(directory, "model.safetensors.index.json");
        File.WriteAllText(indexPath, index);

        Assert.Throws<FormatException>(() => Safetensors.LoadSharded(indexPath));
    }
}
