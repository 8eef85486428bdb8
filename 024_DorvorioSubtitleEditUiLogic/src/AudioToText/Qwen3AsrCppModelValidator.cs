using System;
using System.IO;
using System.Linq;

namespace Dorvorio.SubtitleEdit.UiLogic.AudioToText
{
    /// <summary>
    /// Qwen3 ASR CPP runs the whole model (audio encoder + LLM) in a single process and
    /// requires a single Qwen3-ASR GGUF file converted with qwen3-asr.cpp.
    ///
    /// It can not load:
    /// - text-decoder-only GGUF files (llama.cpp / CapsWriter-Offline) where the audio encoder is a separate ONNX file
    /// - llama.cpp multimodal projector ("mmproj") files
    /// - transcribe.cpp GGUF files ("stt.*" keys, different tensor layout)
    /// </summary>
    public static class Qwen3AsrCppModelValidator
    {
        /// <summary>The only value of "general.architecture" qwen3-asr.cpp can load.</summary>
        public const string RequiredArchitecture = "qwen3-asr";

        /// <summary>Tensor names and metadata keys that mark the presence of the audio encoder.</summary>
        public const string AudioEncoderTensorPrefix = "audio.encoder.";
        /// <summary>
        /// Metadata keys carry the architecture name as their prefix, giving
        /// "qwen3-asr.audio.encoder.".
        /// </summary>
        public const string AudioEncoderKeyPrefix = $"{RequiredArchitecture}.audio.encoder.";

        /// <summary>Where single-file GGUF downloads can be found.</summary>
        public const string CompatibleSourcesHint = "Qwen3 ASR CPP needs a single GGUF file converted with qwen3-asr.cpp, which contains both the audio encoder and the language model. " +
                                                    "Compatible downloads: huggingface.co/OpenVoiceOS (qwen3-asr-0.6b-f16 / q8_0 / q5_k_m / q4_k_m) and huggingface.co/FlippyDora/qwen3-asr-1.7b-GGUF.";

        /// <summary>
        /// Any header parse failure is turned into a user-facing message; I/O errors such as a
        /// missing file are not caught here and reach the caller.
        /// </summary>
        public static string? GetIncompatibilityReason(string fileName)
        {
            GgufHeader header;
            try
            {
                header = GgufHeader.Read(fileName);
            }
            catch (InvalidDataException exception)
            {
                return $"'{Path.GetFileName(fileName)}' is not a GGUF model file: {exception.Message}";
            }

            return GetIncompatibilityReason(header, Path.GetFileName(fileName));
        }

        /// <summary>
        /// Returns null when the file can be loaded by Qwen3 ASR CPP, otherwise a message explaining
        /// what the file is and where a compatible model can be found.
        /// </summary>
        public static string? GetIncompatibilityReason(GgufHeader header, string displayName)
        {
            // A missing architecture becomes an empty string, which never equals
            // RequiredArchitecture and falls through to the descriptions below.
            var architecture = header.Architecture ?? string.Empty;
            var hasAudioEncoder = HasAudioEncoder(header);

            // Both conditions are required: the right architecture alone may still be a
            // decoder-only file without encoder tensors.
            if (architecture == RequiredArchitecture && hasAudioEncoder)
            {
                return null;
            }

            string describedType;
            // Checked first because a transcribe.cpp file may also lack encoder tensors and would
            // otherwise be described as decoder-only; its architecture name uses an underscore,
            // not a hyphen.
            if (architecture == "qwen3_asr" || header.Keys.Any(k => k.StartsWith("stt.", StringComparison.Ordinal)))
            {
                describedType = "a transcribe.cpp model, which is a different GGUF layout";
            }
            else if (header.Keys.Any(k => k.StartsWith("clip.", StringComparison.Ordinal)))
            {
                describedType = "a llama.cpp multimodal projector ('mmproj') file, not a complete model";
            }
            else if (!hasAudioEncoder)
            {
                describedType = "a text-decoder-only GGUF without the audio encoder (the layout used by llama.cpp and CapsWriter-Offline, where the encoder is a separate ONNX file)";
            }
            else
            {
                // Reached only when an audio encoder is present but the architecture differs,
                // including an empty one.
                describedType = $"a '{architecture}' model, not a '{RequiredArchitecture}' model";
            }

            return $"'{displayName}' is {describedType}. {CompatibleSourcesHint}";
        }

        private static bool HasAudioEncoder(GgufHeader header)
        {
            // Tensor names are matched anywhere in the name, keys only at the start; either one is
            // enough.
            return header.TensorNames.Any(n => n.Contains(AudioEncoderTensorPrefix, StringComparison.Ordinal)) ||
                   header.Keys.Any(k => k.StartsWith(AudioEncoderKeyPrefix, StringComparison.Ordinal));
        }
    }
}
