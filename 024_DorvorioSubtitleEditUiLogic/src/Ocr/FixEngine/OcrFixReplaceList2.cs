/*
 * Keeps one language's OCR replace list in memory as an XDocument, loaded once by the constructor.
 * Every change method edits that document and saves the whole file at once, and returns true only
 * when the save worked. ErrorMessage separates the two kinds of false: it is cleared when a rule
 * is refused and holds the exception message when saving failed. Rules are matched by their find
 * text, and only rules marked as user rules can be renamed or removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Dorvorio.SubtitleEdit.UiLogic.Ocr.FixEngine;

/// <summary>
/// One regular expression rule of an OCR replace list.
/// </summary>
public sealed record OcrFixRegexRule(string Find, string ReplaceWith, bool IsUserRule, bool IsEnabled);

/// <summary>
/// The OCR fix replace list of one language, an XML file whose RegularExpressions element holds the rules:
/// <c>&lt;RegEx find="..." replaceWith="..." /&gt;</c>, with <c>user="true"</c> on rules the user added and
/// <c>enabled="false"</c> on rules switched off. Every change is saved to the file at once.
/// </summary>
public class OcrFixReplaceList2
{
    private const string RootName = "ReplaceList";
    private const string RegexListName = "RegularExpressions";
    private const string RegexName = "RegEx";

    private readonly string _fileName;
    /// <summary>
    /// Holds the whole file, so elements other than the regex list are kept and written back
    /// unchanged.
    /// </summary>
    private readonly XDocument _document;

    /// <summary>Why the last change could not be saved.</summary>
    public string ErrorMessage { get; private set; } = string.Empty;

    public OcrFixReplaceList2(string fileName)
    {
        _fileName = fileName;
        // A missing file starts as an empty ReplaceList document, and the file is only created by
        // the first save; a file that exists but cannot be parsed makes the constructor throw.
        _document = File.Exists(fileName) ? XDocument.Load(fileName) : new XDocument(new XElement(RootName));
        // Ensures a root, which RegexList relies on when it uses Root with the null-forgiving
        // operator.
        if (_document.Root == null)
        {
            _document.Add(new XElement(RootName));
        }
    }

    public List<OcrFixRegexRule> GetRegexRules()
    {
        // A missing user attribute means a built-in rule, and a missing enabled attribute means
        // enabled; only enabled="false" turns a rule off.
        return RegexElements().Select(e => new OcrFixRegexRule(
            (string)e.Attribute("find") ?? string.Empty,
            (string)e.Attribute("replaceWith") ?? string.Empty,
            (bool?)e.Attribute("user") == true,
            (bool?)e.Attribute("enabled") != false)).ToList();
    }

    public bool SetRegexRuleEnabled(string find, string replaceWith, bool enabled)
    {
        return SetRegexRulesEnabled(new[] { new KeyValuePair<string, string>(find, replaceWith) }, enabled);
    }

    public bool SetRegexRulesEnabled(IEnumerable<KeyValuePair<string, string>> rules, bool enabled)
    {
        var changed = false;
        foreach (var rule in rules)
        {
            // A rule must match on both find and replaceWith, and only the first matching element
            // changes.
            var element = RegexElements().FirstOrDefault(e => (string)e.Attribute("find") == rule.Key && (string)e.Attribute("replaceWith") == rule.Value);
            if (element != null)
            {
                // Enabling removes the attribute instead of writing true, so enabled rules carry
                // no enabled attribute.
                element.SetAttributeValue("enabled", enabled ? null : "false");
                changed = true;
            }
        }

        // When nothing matched, the method returns false without saving and leaves ErrorMessage as
        // the last call set it.
        return changed && Save();
    }

    public bool AddRegexRule(string find, string replaceWith)
    {
        // A find text already used by any rule, built-in or user, is refused, and the cleared
        // ErrorMessage marks this as a refusal rather than a save failure.
        if (RegexElements().Any(e => (string)e.Attribute("find") == find))
        {
            ErrorMessage = string.Empty;
            return false;
        }

        // New rules are marked as user rules and have no enabled attribute, so they start enabled.
        RegexList().Add(new XElement(RegexName, new XAttribute("find", find), new XAttribute("replaceWith", replaceWith), new XAttribute("user", "true")));
        return Save();
    }

    public bool UpdateUserRegexRule(string oldFind, string newFind, string replaceWith)
    {
        var element = UserElement(oldFind);
        // Fails when oldFind is not a user rule, or when the new find text is taken by another
        // rule; keeping the same find text is allowed, so only the replacement changes.
        if (element == null || (oldFind != newFind && RegexElements().Any(e => (string)e.Attribute("find") == newFind)))
        {
            ErrorMessage = string.Empty;
            return false;
        }

        element.SetAttributeValue("find", newFind);
        element.SetAttributeValue("replaceWith", replaceWith);
        return Save();
    }

    public bool RemoveUserRegexRule(string find)
    {
        var element = UserElement(find);
        if (element == null)
        {
            ErrorMessage = string.Empty;
            return false;
        }

        element.Remove();
        return Save();
    }

    private XElement UserElement(string find) =>
        RegexElements().FirstOrDefault(e => (string)e.Attribute("find") == find && (bool?)e.Attribute("user") == true);

    private IEnumerable<XElement> RegexElements() => RegexList().Elements(RegexName);

    private XElement RegexList()
    {
        // A missing list is created in memory even by read-only calls such as GetRegexRules, and
        // is only written to disk by the next save.
        var list = _document.Root!.Element(RegexListName);
        if (list == null)
        {
            list = new XElement(RegexListName);
            _document.Root.Add(list);
        }

        return list;
    }

    /// <summary>
    /// Only I/O and access errors are turned into false; any other exception reaches the caller.
    /// </summary>
    private bool Save()
    {
        try
        {
            _document.Save(_fileName);
            ErrorMessage = string.Empty;
            return true;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            ErrorMessage = exception.Message;
            return false;
        }
    }
}
