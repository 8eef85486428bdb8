/*
 * Holds the flat, string-based half of the settings root and a source-generated System.Text.Json
 * context that reads and writes it. The context handles Settings2 and SeBatchConvert with one
 * shared set of options: files may contain comments and trailing commas, and output is written
 * indented. No property in this half has an initializer.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Dorvorio.SubtitleEdit.Logic.Config;

/// <summary>
/// Property names are the JSON keys, matched case-insensitively on read. Renaming one makes older
/// files lose that value without error, because unknown keys are skipped.
/// The shortcut, colour, surround and custom search half of the settings root; the sections are in Settings2.Sections.cs,
/// which also holds General.
/// </summary>
public partial class Settings2
{
    /// <summary>
    /// Both shortcut lists are serialized whole, and a list read from the file replaces the
    /// property's value rather than being merged into it.
    /// </summary>
    public List<SeShortCut> Shortcuts { get; set; }
    public List<SeCustomShortcut> CustomShortcuts { get; set; }
    /// <summary>
    /// Nullable, so a file without this key reads as null, which is distinct from a stored 0.
    /// </summary>
    public int? ShortcutsMigrationVersion { get; set; }

    /// <summary>
    /// Eight colour slots kept as plain strings; nothing in this file checks their format.
    /// </summary>
    public string Color1 { get; set; }
    public string Color2 { get; set; }
    public string Color3 { get; set; }
    public string Color4 { get; set; }
    public string Color5 { get; set; }
    public string Color6 { get; set; }
    public string Color7 { get; set; }
    public string Color8 { get; set; }


    /// <summary>
    /// Surround slot N is spread over four properties that share its digit: Left, Right, Behavior
    /// and Scope. Adding a slot means adding all four and keeping the digits aligned.
    /// </summary>
    public string Surround1Left { get; set; }
    public string Surround1Right { get; set; }
    public string Surround2Left { get; set; }
    public string Surround2Right { get; set; }
    public string Surround3Left { get; set; }
    public string Surround3Right { get; set; }
    public string Surround4Left { get; set; }
    public string Surround4Right { get; set; }
    public string Surround5Left { get; set; }
    public string Surround5Right { get; set; }
    public string Surround6Left { get; set; }
    public string Surround6Right { get; set; }
    public string Surround7Left { get; set; }
    public string Surround7Right { get; set; }
    public string Surround8Left { get; set; }
    public string Surround8Right { get; set; }
    /// <summary>
    /// Behavior and Scope are strings, so any text read from the file is accepted here without
    /// being checked against a fixed set of values.
    /// </summary>
    public string Surround1Behavior { get; set; }
    public string Surround2Behavior { get; set; }
    public string Surround3Behavior { get; set; }
    public string Surround4Behavior { get; set; }
    public string Surround5Behavior { get; set; }
    public string Surround6Behavior { get; set; }
    public string Surround7Behavior { get; set; }
    public string Surround8Behavior { get; set; }
    public string Surround1Scope { get; set; }
    public string Surround2Scope { get; set; }
    public string Surround3Scope { get; set; }
    public string Surround4Scope { get; set; }
    public string Surround5Scope { get; set; }
    public string Surround6Scope { get; set; }
    public string Surround7Scope { get; set; }
    public string Surround8Scope { get; set; }

    /// <summary>
    /// Five name and URL pairs, paired by the digit in the property names.
    /// </summary>
    public string CustomSearch1Name { get; set; }
    public string CustomSearch1Url { get; set; }
    public string CustomSearch2Name { get; set; }
    public string CustomSearch2Url { get; set; }
    public string CustomSearch3Name { get; set; }
    public string CustomSearch3Url { get; set; }
    public string CustomSearch4Name { get; set; }
    public string CustomSearch4Url { get; set; }
    public string CustomSearch5Name { get; set; }
    public string CustomSearch5Url { get; set; }
}

[JsonSourceGenerationOptions(
    PropertyNameCaseInsensitive = true,
    AllowTrailingCommas = true,
    ReadCommentHandling = JsonCommentHandling.Skip,
    UnmappedMemberHandling = JsonUnmappedMemberHandling.Skip,
    WriteIndented = true)]
[JsonSerializable(typeof(Settings2))]
[JsonSerializable(typeof(SeBatchConvert))]
internal partial class SeJsonContext : JsonSerializerContext
{
}
