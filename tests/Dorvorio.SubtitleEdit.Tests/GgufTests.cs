/*
 * Checks `GgufHeader.Read` and `Qwen3AsrCppModelValidator` against small model files built by
 * `WriteModel`. Each file holds only a GGUF version-3 header, with three key/value pairs and
 * tensor descriptions but no tensor data. The tests read the keys and tensor names back and check
 * that a decoder-only model is refused. They also check that truncated files and files that are
 * not GGUF are refused.
 */
using Dorvorio.SubtitleEdit.UiLogic.AudioToText;
using System.IO;
using System.Text;
using Xunit;

namespace Dorvorio.SubtitleEdit.Tests;

public class GgufTests
{
    /// <summary>
    /// Each string is written as a 64-bit byte count followed by its UTF-8 bytes, with no
    /// terminator.
    /// </summary>
    private static void WriteString(BinaryWriter w, string s)
    {
        var bytes = Encoding.UTF8.GetBytes(s);
        w.Write((ulong)bytes.Length);
        w.Write(bytes);
    }

    /// <summary>A GGUF v3 header: the architecture, one uint32 key, one array key and the tensors.</summary>
    private static string WriteModel(string architecture, params string[] tensors)
    {
        var fileName = Path.GetTempFileName();
        using var w = new BinaryWriter(File.Create(fileName));
        // Magic, version 3, tensor count, then the number of key/value pairs, which must match the
        // three written below.
        w.Write(Encoding.ASCII.GetBytes("GGUF"));
        w.Write(3u);
        w.Write((ulong)tensors.Length);
        w.Write(3UL);
        WriteString(w, "general.architecture");
        // Each value is preceded by its 32-bit type code.
        w.Write(8u);
        WriteString(w, architecture);
        WriteString(w, "general.alignment");
        w.Write(4u);
        w.Write(32u);
        WriteString(w, "tokenizer.ggml.scores");
        // The array value gives its element type (6) and its count (2), then the two floats.
        w.Write(9u);
        w.Write(6u);
        w.Write(2UL);
        w.Write(0.5f);
        w.Write(0.25f);
        foreach (var tensor in tensors)
        {
            WriteString(w, tensor);
            // Each tensor gives two dimensions (16 and 8), a type code of 1 and a data offset of
            // 0. No data follows, so the file ends after the last description.
            w.Write(2u);
            w.Write(16UL);
            w.Write(8UL);
            w.Write(1u);
            w.Write(0UL);
        }

        return fileName;
    }

    [Fact]
    public void ReadsKeysAndTensorsAndAcceptsQwen3AsrModel()
    {
        var fileName = WriteModel("qwen3-asr", "audio.encoder.conv1.weight", "blk.0.attn_q.weight");

        var header = GgufHeader.Read(fileName);

        Assert.Equal(3u, header.Version);
        Assert.Equal("qwen3-asr", header.Architecture);
        Assert.True(header.HasKey("general.alignment"));
        Assert.True(header.HasKey("tokenizer.ggml.scores"));
        Assert.Equal(new[] { "audio.encoder.conv1.weight", "blk.0.attn_q.weight" }, header.TensorNames);
        // Null means no reason was found to refuse the model.
        Assert.Null(Qwen3AsrCppModelValidator.GetIncompatibilityReason(fileName));
    }

    [Fact]
    public void RefusesDecoderOnlyModel()
    {
        // The architecture is "qwen3", and the only tensor is a decoder block.
        var fileName = WriteModel("qwen3", "blk.0.attn_q.weight");

        var reason = Qwen3AsrCppModelValidator.GetIncompatibilityReason(fileName);

        Assert.Contains("text-decoder-only", reason);
    }

    [Fact]
    public void RefusesTruncatedAndForeignFiles()
    {
        var fileName = WriteModel("qwen3-asr", "audio.encoder.conv1.weight");
        var bytes = File.ReadAllBytes(fileName);
        // The last tensor's description ends with a 4-byte type and an 8-byte offset. Cutting 10
        // bytes breaks that offset, so the reader must throw rather than return a partial header.
        File.WriteAllBytes(fileName, bytes[..(bytes.Length - 10)]);
        Assert.Throws<InvalidDataException>(() => GgufHeader.Read(fileName));

        File.WriteAllText(fileName, "not a model");
        // A plain text file fails the magic check, and the validator reports this as a reason
        // rather than throwing.
        Assert.Contains("is not a GGUF model file", Qwen3AsrCppModelValidator.GetIncompatibilityReason(fileName));
    }
}
