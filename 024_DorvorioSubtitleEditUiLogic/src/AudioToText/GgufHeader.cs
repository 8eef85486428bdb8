/*
 * Parses only the leading metadata of a GGUF model stream. It checks the magic number and version,
 * reads the tensor and key/value counts, and walks each key/value entry, keeping every key but
 * only string values. It then reads each tensor's name and skips its dimensions, type and offset.
 * Non-string values are passed over by size through SkipValue, SkipArray and Skip, which seek when
 * the stream allows it and read into a buffer otherwise. Limits on counts and lengths stop corrupt
 * input before large allocations, and any end of stream met while parsing surfaces as
 * InvalidDataException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Dorvorio.SubtitleEdit.UiLogic.AudioToText
{
    /// <summary>
    /// Reader for the header of a GGUF file.
    /// See https://github.com/ggml-org/ggml/blob/master/docs/gguf.md
    /// Only the header (metadata keys and tensor names) is read, the tensor data itself is never touched.
    /// </summary>
    public sealed class GgufHeader
    {
        /// <summary>
        /// Values mirror the 32-bit type tag stored before each value; the cast in Read never fails
        /// by itself, so an unknown tag is only rejected later in SkipValue.
        /// </summary>
        private enum ValueType : uint
        {
            UInt8 = 0,
            Int8 = 1,
            UInt16 = 2,
            Int16 = 3,
            UInt32 = 4,
            Int32 = 5,
            Float32 = 6,
            Bool = 7,
            String = 8,
            Array = 9,
            UInt64 = 10,
            Int64 = 11,
            Float64 = 12,
        }

        private const uint GgufMagic = 0x46554747; // "GGUF"
        /// <summary>
        /// These caps make a corrupt header fail fast instead of allocating or looping for an
        /// absurd count; MaxStringLength also keeps the int cast in ReadString in range.
        /// </summary>
        private const int MaxStringLength = 64 * 1024 * 1024;
        private const ulong MaxKeyValueCount = 1_000_000;
        private const ulong MaxTensorCount = 10_000_000;
        private const ulong MaxArrayCount = 100_000_000;

        /// <summary>
        /// _keys holds every metadata key whatever its type, while _stringValues holds only
        /// string-typed entries; with a duplicate key the later string value overwrites the earlier
        /// one.
        /// </summary>
        private readonly HashSet<string> _keys;
        private readonly Dictionary<string, string> _stringValues;
        private readonly List<string> _tensorNames;

        public uint Version { get; }
        public IReadOnlyCollection<string> Keys => _keys;
        public IReadOnlyDictionary<string, string> StringValues => _stringValues;
        public IReadOnlyList<string> TensorNames => _tensorNames;

        /// <summary>
        /// Null when the key is absent and also when it is stored with a non-string type, since
        /// only string values are kept.
        /// </summary>
        public string? Architecture
        {
            get
            {
                return _stringValues.TryGetValue("general.architecture", out var value) ? value : null;
            }
        }

        private GgufHeader(uint version, HashSet<string> keys, Dictionary<string, string> stringValues, List<string> tensorNames)
        {
            Version = version;
            _keys = keys;
            _stringValues = stringValues;
            _tensorNames = tensorNames;
        }

        public bool HasKey(string key)
        {
            return _keys.Contains(key);
        }

        public static GgufHeader Read(string fileName)
        {
            // FileShare.Read lets other readers keep the file open; the stream is disposed once
            // the header has been parsed.
            using var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 1024 * 1024);
            return Read(stream);
        }

        public static GgufHeader Read(Stream stream)
        {
            // leaveOpen keeps a caller-supplied stream usable after the reader is disposed.
            using var reader = new BinaryReader(stream, Encoding.UTF8, leaveOpen: true);

            uint magic;
            // Kept apart from the main try so an empty or very short file gets its own message
            // rather than the truncated-header one.
            try
            {
                magic = reader.ReadUInt32();
            }
            catch (EndOfStreamException)
            {
                // file is empty or too short
                throw new InvalidDataException("Not a GGUF file (file is too short).");
            }

            if (magic != GgufMagic)
            {
                throw new InvalidDataException("Not a GGUF file (missing 'GGUF' magic).");
            }

            try
            {
                var version = reader.ReadUInt32();
                // Only versions 2 and 3 pass; for example 1 or 4 is rejected before any counts are
                // read.
                if (version is < 2 or > 3)
                {
                    throw new InvalidDataException($"Unsupported GGUF version {version}.");
                }

                var tensorCount = reader.ReadUInt64();
                var keyValueCount = reader.ReadUInt64();
                // For example a declared tensorCount of 20,000,000 exceeds MaxTensorCount and is
                // rejected without reading further.
                if (tensorCount > MaxTensorCount || keyValueCount > MaxKeyValueCount)
                {
                    throw new InvalidDataException("Not a valid GGUF file (implausible header counts).");
                }

                var keys = new HashSet<string>(StringComparer.Ordinal);
                var stringValues = new Dictionary<string, string>(StringComparer.Ordinal);

                for (ulong i = 0; i < keyValueCount; i++)
                {
                    var key = ReadString(reader);
                    var valueType = (ValueType)reader.ReadUInt32();
                    keys.Add(key);

                    // A UInt32 entry, for example, adds its key to keys and then has its 4 bytes
                    // consumed by SkipValue, so the reader stays aligned for the next key.
                    if (valueType == ValueType.String)
                    {
                        stringValues[key] = ReadString(reader);
                    }
                    else
                    {
                        SkipValue(reader, valueType);
                    }
                }

                // Capacity is capped at 65536 so a large declared count does not preallocate; the
                // list grows as names are read.
                var tensorNames = new List<string>((int)Math.Min(tensorCount, 65536));
                for (ulong i = 0; i < tensorCount; i++)
                {
                    tensorNames.Add(ReadString(reader));
                    var dimensionCount = reader.ReadUInt32();
                    // Each dimension takes 8 bytes, followed by a 4-byte type and an 8-byte
                    // offset, so two dimensions skip 2*8+4+8 = 28 bytes.
                    if (dimensionCount > 8)
                    {
                        throw new InvalidDataException("Not a valid GGUF file (tensor with more than 8 dimensions).");
                    }

                    // dimensions + type + data offset
                    Skip(reader, (dimensionCount * 8L) + 4 + 8);
                }

                return new GgufHeader(version, keys, stringValues, tensorNames);
            }
            catch (EndOfStreamException)
            {
                // Truncation anywhere inside the header, including the EndOfStreamException raised
                // by ReadString and Skip, reaches callers as one exception type.
                throw new InvalidDataException("Not a valid GGUF file (header is truncated).");
            }
        }

        private static string ReadString(BinaryReader reader)
        {
            // The 64-bit prefix counts UTF-8 bytes, not characters.
            var length = reader.ReadUInt64();
            if (length > MaxStringLength)
            {
                throw new InvalidDataException("Not a valid GGUF file (implausible string length).");
            }

            // ReadBytes returns a shorter array at end of stream instead of throwing, so the
            // length check raises EndOfStreamException to reach the truncation handler in Read.
            var bytes = reader.ReadBytes((int)length);
            if (bytes.Length != (int)length)
            {
                throw new EndOfStreamException();
            }

            return Encoding.UTF8.GetString(bytes);
        }

        private static void SkipValue(BinaryReader reader, ValueType type)
        {
            // Fixed-size types are skipped by their byte width; a string is read and discarded
            // because its length is only known from its prefix.
            switch (type)
            {
                case ValueType.UInt8:
                case ValueType.Int8:
                case ValueType.Bool:
                    Skip(reader, 1);
                    break;

                case ValueType.UInt16:
                case ValueType.Int16:
                    Skip(reader, 2);
                    break;

                case ValueType.UInt32:
                case ValueType.Int32:
                case ValueType.Float32:
                    Skip(reader, 4);
                    break;

                case ValueType.UInt64:
                case ValueType.Int64:
                case ValueType.Float64:
                    Skip(reader, 8);
                    break;

                case ValueType.String:
                    ReadString(reader);
                    break;

                case ValueType.Array:
                    SkipArray(reader);
                    break;

                default:
                    throw new InvalidDataException($"Not a valid GGUF file (unknown value type {(uint)type}).");
            }
        }

        private static void SkipArray(BinaryReader reader)
        {
            // An array stores its element type and then its element count, ahead of the elements
            // themselves.
            var elementType = (ValueType)reader.ReadUInt32();
            var count = reader.ReadUInt64();
            if (count > MaxArrayCount)
            {
                throw new InvalidDataException("Not a valid GGUF file (implausible array length).");
            }

            // A size of 0 sends String, Array and unrecognised tags to the per-element path below.
            var fixedSize = elementType switch
            {
                ValueType.UInt8 or ValueType.Int8 or ValueType.Bool => 1,
                ValueType.UInt16 or ValueType.Int16 => 2,
                ValueType.UInt32 or ValueType.Int32 or ValueType.Float32 => 4,
                ValueType.UInt64 or ValueType.Int64 or ValueType.Float64 => 8,
                _ => 0,
            };

            if (fixedSize > 0)
            {
                // For example 1000 Float32 elements skip 4000 bytes; the MaxArrayCount check keeps
                // count times 8 well inside long.
                Skip(reader, (long)count * fixedSize);
            }
            else
            {
                // strings and nested arrays are variable size, they have to be parsed one by one
                for (ulong i = 0; i < count; i++)
                {
                    SkipValue(reader, elementType);
                }
            }
        }

        private static void Skip(BinaryReader reader, long byteCount)
        {
            // Zero is a no-op, which covers an empty fixed-size array.
            if (byteCount <= 0)
            {
                return;
            }

            var stream = reader.BaseStream;
            if (stream.CanSeek)
            {
                // Seeking past the end would not fail on its own, so the length check reports
                // truncation the same way a short read does.
                if (stream.Position + byteCount > stream.Length)
                {
                    throw new EndOfStreamException();
                }

                stream.Seek(byteCount, SeekOrigin.Current);
                return;
            }

            var remaining = byteCount;
            // The buffer is at most 64 KiB and smaller for short skips; Read may return fewer
            // bytes than requested, so the loop runs until done and treats 0 as end of stream.
            var buffer = new byte[Math.Min(remaining, 64 * 1024)];
            while (remaining > 0)
            {
                var read = stream.Read(buffer, 0, (int)Math.Min(remaining, buffer.Length));
                if (read <= 0)
                {
                    throw new EndOfStreamException();
                }

                remaining -= read;
            }
        }
    }
}
