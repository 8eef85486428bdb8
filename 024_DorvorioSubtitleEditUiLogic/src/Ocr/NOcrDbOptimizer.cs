/*
 * Shrinks an nOCR database by dropping lines from characters that have many, while keeping each
 * character distinct from similar ones. Every single-character text is first rendered in the
 * installed fonts, sizes and styles as an ink mask. Then, for each character, every line is scored
 * against that character's own glyphs and against nearby-shaped glyphs of other characters. A
 * greedy set cover keeps the lines that reject the confusing glyphs, tops up to a minimum count,
 * and adds lines until the kept set behaves like the whole set. Characters are pruned in parallel,
 * and the database is changed only after all of them have finished.
 */
using Dorvorio.SubtitleEdit.Core.Common;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Dorvorio.SubtitleEdit.UiLogic.Ocr;

/// <summary>
/// Options for one optimization run; the fonts and sizes drive rendering, and the two thresholds
/// drive pruning.
/// </summary>
public sealed class NOcrDbOptimizerSettings
{
    /// <summary>
    /// The fonts to render the validation glyphs with. Fonts that are not installed are skipped.
    /// </summary>
    public static readonly string[] DefaultFontNames =
    {
        "Arial",
        "Helvetica",
        "Verdana",
        "Tahoma",
        "Trebuchet MS",
        "Arial Narrow",
        "Helvetica Neue",
        "Times New Roman",
    };

    /// <summary>
    /// A new list built from DefaultFontNames, so editing it leaves the defaults intact.
    /// </summary>
    public List<string> FontNames { get; set; } = new(DefaultFontNames);

    /// <summary>
    /// Each size is rendered in each font in three styles, so the glyph count grows with fonts ×
    /// sizes × 3.
    /// </summary>
    public List<float> FontSizes { get; set; } = new() { 24, 30, 40 };

    /// <summary>
    /// A character is only a candidate for pruning when it has more lines than this.
    /// </summary>
    public int MinLines { get; set; } = 52;

    /// <summary>
    /// How many wrongly colored pixels of a confusing glyph the kept lines must cover, scaled up
    /// for glyphs taller than the character.
    /// </summary>
    public int MaxWrongPixels { get; set; } = 50;
}

/// <summary>
/// Counts reported after a run that was not aborted.
/// </summary>
public sealed class NOcrDbOptimizeResult
{
    public int Entries { get; init; }
    /// <summary>
    /// Foreground plus background lines summed over all characters before pruning; LinesAfter is
    /// the same sum afterwards, with untouched characters counted as they were.
    /// </summary>
    public int LinesBefore { get; init; }
    public int LinesAfter { get; init; }
    /// <summary>
    /// All rendered glyphs across fonts, sizes and styles, not only the glyphs that match some
    /// character.
    /// </summary>
    public int ValidationGlyphs { get; init; }
    public List<string> FontsUsed { get; init; } = new();
}

/// <summary>
/// Reduces the number of lines of each character while making sure it can still be told apart
/// from the other characters. Fewer lines speed recognition up.
/// </summary>
public static class NOcrDbOptimizer
{
    private const int TwoColorThreshold = 200;
    private const int PixelsAreSpace = 10;
    /// <summary>
    /// Passed to the letter splitter together with PixelsAreSpace; TwoColorThreshold goes to
    /// MakeTwoColor.
    /// </summary>
    private const int MinLineHeight = 25;
    /// <summary>
    /// Tolerance on the own-glyph error rate: 0.005 is half a percentage point.
    /// </summary>
    private const double PositiveShareMargin = 0.005;

    /// <summary>
    /// Picks a name that does not exist yet: "name.bak" first, then "name.2.bak", "name.3.bak" and
    /// so on.
    /// </summary>
    public static string GetFreeBackupFileName(string fileName)
    {
        var backupName = fileName + ".bak";
        var n = 2;
        while (File.Exists(backupName))
        {
            backupName = fileName + "." + n + ".bak";
            n++;
        }

        return backupName;
    }

    /// <returns>
    /// <see langword="null"/> on abort.
    /// </returns>
    public static NOcrDbOptimizeResult Optimize(
        NOcrDb db,
        NOcrDbOptimizerSettings settings,
        Func<bool>? abortRequested = null,
        Action<int, int>? progress = null)
    {
        var fonts = GetInstalledFonts(settings.FontNames);
        // Glyphs are rendered once and shared read-only by every character's pruning.
        var glyphs = RenderGlyphs(db, settings, fonts);

        // every character is pruned independently, so the work is spread over all cores
        var entries = db.OcrCharacters.ToList();
        // One slot per character, so workers write only their own index; a null slot means the
        // character keeps its lines.
        var newLines = new (List<NOcrLine> Foreground, List<NOcrLine> Background)?[entries.Count];
        var done = 0;
        var aborted = false;
        Parallel.For(0, entries.Count, (index, state) =>
        {
            // Checked once per character, so an abort stops only characters that have not started;
            // running ones finish.
            if (abortRequested?.Invoke() == true)
            {
                aborted = true;
                state.Stop();
                return;
            }

            newLines[index] = Prune(entries[index], glyphs, settings);
            // Interlocked.Increment gives each callback a distinct count; the callback can run on
            // several threads at once.
            progress?.Invoke(Interlocked.Increment(ref done), entries.Count);
        });
        // Prune only reads lines, so returning here leaves the database unchanged on abort.
        if (aborted)
        {
            return null!;
        }

        var linesBefore = 0L;
        var linesAfter = 0L;
        // Results are written back one by one after all workers have finished.
        for (var i = 0; i < entries.Count; i++)
        {
            var oc = entries[i];
            linesBefore += oc.LinesForeground.Count + oc.LinesBackground.Count;
            if (newLines[i] is { } removed)
            {
                oc.LinesForeground.Clear();
                oc.LinesForeground.AddRange(removed.Foreground);
                oc.LinesBackground.Clear();
                oc.LinesBackground.AddRange(removed.Background);
            }

            linesAfter += oc.LinesForeground.Count + oc.LinesBackground.Count;
        }

        return new NOcrDbOptimizeResult
        {
            Entries = entries.Count,
            LinesBefore = (int)linesBefore,
            LinesAfter = (int)linesAfter,
            ValidationGlyphs = glyphs.Count,
            FontsUsed = fonts,
        };
    }

    /// <summary>
    /// Keeps the requested fonts that SkiaSharp lists as installed, matched case-insensitively, in
    /// requested order and without duplicates; if none match, the default typeface family is used
    /// so rendering always has a font.
    /// </summary>
    private static List<string> GetInstalledFonts(List<string> fontNames)
    {
        var installed = new HashSet<string>(SKFontManager.Default.FontFamilies, StringComparer.OrdinalIgnoreCase);
        var available = fontNames.Where(font => installed.Contains(font)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        if (available.Count == 0)
        {
            available.Add(SKTypeface.Default.FamilyName);
        }

        return available;
    }

    /// <summary>
    /// Renders every validation glyph in every font, size and style; the rendering is spread
    /// over all cores.
    /// </summary>
    private static List<Glyph> RenderGlyphs(NOcrDb db, NOcrDbOptimizerSettings settings, List<string> fonts)
    {
        // The fixed character set plus every database text, keeping single non-whitespace
        // characters once each; multi-character entries get no glyphs of their own.
        var texts = new List<string>();
        foreach (var c in "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789.,!?\"'()[]:;-+/%&$#@*=æøåäöüßéèêëáàâíìîóòôúùûñçÆØÅÄÖÜÉÈÊËÁÀÂÍÌÎÓÒÔÚÙÛÑÇ"
                .Select(c => c.ToString())
                .Concat(db.OcrCharacters.Select(oc => oc.Text)))
        {
            // only single characters
            if (c.Length == 1 && !char.IsWhiteSpace(c[0]) && !texts.Contains(c))
            {
                texts.Add(c);
            }
        }

        // Styles are regular, bold and italic, never bold italic. Example: 8 fonts × 3 sizes × 3
        // styles gives 72 jobs.
        var jobs = fonts
            .SelectMany(font => settings.FontSizes, (font, size) => (font, size))
            .SelectMany(a => new[] { (false, false), (true, false), (false, true) }, (a, style) => (a.font, a.size, style))
            .ToList();

        // Each job fills its own list by index, so the flattened result keeps job order whatever
        // the thread scheduling.
        var perJob = new List<Glyph>[jobs.Count];
        Parallel.For(0, jobs.Count, i =>
        {
            var (font, size, (bold, italic)) = jobs[i];
            var result = new List<Glyph>();
            foreach (var text in texts)
            {
                var glyph = RenderGlyph(text, font, size, bold, italic);
                if (glyph != null)
                {
                    result.Add(glyph);
                }
            }

            perJob[i] = result;
        });

        return perJob.SelectMany(p => p).ToList();
    }

    /// <summary>
    /// Renders the text after "H   ", reduces it to two colors, crops the top and splits it into
    /// letters; returns null when rendering fails or the split is unexpected.
    /// </summary>
    private static Glyph RenderGlyph(string text, string font, float size, bool bold, bool italic)
    {
        using var bitmap = NOcrTrainer.RenderCharacterImage("H   " + text, font, size, bold, italic)!;
        if (bitmap == null)
        {
            return null!;
        }

        var nb = new DorvorioBitmap2(bitmap);
        nb.MakeTwoColor(TwoColorThreshold);
        nb.CropTop(0, new SKColor(0, 0, 0, 0));
        var letters = DorvorioBitmapImageSplitter2.SplitBitmapToLettersNew(nb, PixelsAreSpace, false, false, MinLineHeight);
        // Only a split into exactly three pieces is used, taking the third as the character; any
        // other count drops this glyph for this font, size and style.
        if (letters.Count != 3 || letters[2].DorvorioBitmap == null)
        {
            return null!;
        }

        var glyphBitmap = letters[2].DorvorioBitmap!;
        var width = glyphBitmap.Width;
        var height = glyphBitmap.Height;
        var data = glyphBitmap.GetPixelData();
        // Row-major mask of width × height; a pixel counts as ink when the fourth byte of its
        // four-byte entry exceeds 150.
        var ink = new bool[width * height];
        for (var y = 0; y < height; y++)
        {
            for (var x = 0; x < width; x++)
            {
                ink[y * width + x] = data[x * 4 + y * width * 4 + 3] > 150;
            }
        }

        return new Glyph(text, ink, width, height);
    }

    /// <returns>
    /// The (foreground, background) lines to keep, or <see langword="null"/> when this
    /// character already has few enough lines.
    /// </returns>
    private static (List<NOcrLine> Foreground, List<NOcrLine> Background)? Prune(NOcrChar oc, List<Glyph> glyphs, NOcrDbOptimizerSettings settings)
    {
        // All lines in one list, foreground first, each tagged so Count knows whether ink is
        // expected and the result can be split back.
        var pictures = oc.LinesForeground.Select(l => (line: l, foreground: true)).Concat(oc.LinesBackground.Select(l => (line: l, foreground: false))).ToList();
        var textCount = pictures.Count;
        // Characters with at most MinLines lines, or with no size, are left alone. With 52, a
        // character with 52 lines returns null and one with 53 is pruned.
        if (textCount <= settings.MinLines || oc.Width <= 0 || oc.Height <= 0)
        {
            return null;
        }

        var validation = new List<Glyph>();
        var confusing = new List<Glyph>();
        // Validation glyphs are those of exactly this text. Confusing glyphs are other texts that
        // are not the same shape and pass IsNear.
        foreach (var glyph in glyphs)
        {
            if (glyph.Text == oc.Text)
            {
                validation.Add(glyph);
            }
            else if (!AreSameShape(oc.Text, glyph.Text) && IsNear(oc, glyph))
            {
                confusing.Add(glyph);
            }
        }

        // Wrong points and in-glyph points per line and glyph. On confusing glyphs wrong points
        // help tell them apart; on validation glyphs they are recognition failures.
        var confusingErrors = new int[textCount, confusing.Count];
        var confusingPoints = new int[textCount, confusing.Count];
        var positiveErrors = new int[textCount, validation.Count];
        var positivePoints = new int[textCount, validation.Count];
        for (var i = 0; i < textCount; i++)
        {
            for (var g = 0; g < confusing.Count; g++)
            {
                Count(oc, pictures[i].line, pictures[i].foreground, confusing[g], out confusingErrors[i, g], out confusingPoints[i, g]);
            }

            for (var g = 0; g < validation.Count; g++)
            {
                Count(oc, pictures[i].line, pictures[i].foreground, validation[g], out positiveErrors[i, g], out positivePoints[i, g]);
            }
        }

        var totalConfusingErrors = new int[confusing.Count];
        var totalConfusingPoints = new int[confusing.Count];
        var need = new int[confusing.Count];
        for (var g = 0; g < confusing.Count; g++)
        {
            for (var i = 0; i < textCount; i++)
            {
                totalConfusingErrors[g] += confusingErrors[i, g];
                totalConfusingPoints[g] += confusingPoints[i, g];
            }

            var glyph = confusing[g];
            var scale = (double)glyph.Height / oc.Height;
            // Example: MaxWrongPixels 50, glyph 20×60, character height 30 gives scale 2, so
            // min(100, max(8, 150)) = 100.
            var limit = Math.Min((int)Math.Round(settings.MaxWrongPixels * Math.Max(1, scale)), Math.Max(8, glyph.Width * glyph.Height / 8));
            // Capped at what all lines together reach, so the cover can always bring uncovered to
            // zero.
            need[g] = Math.Min(totalConfusingErrors[g], limit + 1);
        }

        var totalPositiveErrors = new int[validation.Count];
        var totalPositivePoints = new int[validation.Count];
        // greedy set cover over the wrong points of the confusing glyphs
        var positiveErrorsPerLine = new int[textCount];
        var confusingErrorsPerLine = new int[textCount];
        for (var i = 0; i < textCount; i++)
        {
            for (var g = 0; g < validation.Count; g++)
            {
                totalPositiveErrors[g] += positiveErrors[i, g];
                totalPositivePoints[g] += positivePoints[i, g];
                positiveErrorsPerLine[i] += positiveErrors[i, g];
            }

            for (var g = 0; g < confusing.Count; g++)
            {
                confusingErrorsPerLine[i] += confusingErrors[i, g];
            }
        }

        var selected = new bool[textCount];
        var selectedCount = 0;
        // Wrong points per confusing glyph that the selected lines still have to supply.
        var uncovered = (int[])need.Clone();
        while (true)
        {
            int best = -1;
            var bestScore = 0.0;
            for (var i = 0; i < textCount; i++)
            {
                if (selected[i])
                {
                    continue;
                }

                var score = 0;
                for (var g = 0; g < confusing.Count; g++)
                {
                    if (uncovered[g] > 0)
                    {
                        score += Math.Min(confusingErrors[i, g], uncovered[g]);
                    }
                }

                // Each wrong point on the character's own glyphs costs 0.1 covered point. A line
                // needs score > 0, and while best is -1 the first such line is taken even if its
                // penalized score is negative.
                var candidateScore = score - 0.1 * positiveErrorsPerLine[i];
                if (score > 0 && (best < 0 || candidateScore > bestScore))
                {
                    best = i;
                    bestScore = candidateScore;
                }
            }

            if (best < 0)
            {
                break; // no remaining line covers anything more
            }

            selected[best] = true;
            selectedCount++;
            for (var g = 0; g < confusing.Count; g++)
            {
                // Clamped at zero, so a glyph that is already covered adds nothing to later
                // scores.
                uncovered[g] = Math.Max(0, uncovered[g] - confusingErrors[best, g]);
            }
        }

        // top up to the minimum number of lines, preferring lines that miss the confusing
        // glyphs but not the character's own glyphs
        foreach (var line in Enumerable.Range(0, textCount).OrderByDescending(i => confusingErrorsPerLine[i] - 10 * positiveErrorsPerLine[i]))
        {
            // The set cover may already have reached MinLines, in which case no line is added
            // here.
            if (selectedCount >= settings.MinLines)
            {
                break;
            }

            if (!selected[line])
            {
                selected[line] = true;
                selectedCount++;
            }
        }

        // add lines until the kept lines miss the confusing glyphs as often as all lines do and
        // miss the character's own glyphs no more often than all lines do
        for (var guard = 0; guard < textCount; guard++)
        {
            // Confusing glyphs come first; own glyphs are checked only once no confusing glyph
            // asks for a line.
            var line = AddLineForNegativeShare(selected, confusingErrors, confusingPoints, totalConfusingErrors, totalConfusingPoints, need) ??
                AddLineForPositiveShare(selected, positiveErrors, positivePoints, totalPositiveErrors, totalPositivePoints);
            if (line == null)
            {
                break;
            }

            selected[line.Value] = true;
        }

        var foreground = new List<NOcrLine>();
        var background = new List<NOcrLine>();
        // Keeps the original order within the foreground and background lists.
        for (var i = 0; i < textCount; i++)
        {
            if (selected[i])
            {
                (pictures[i].foreground ? foreground : background).Add(pictures[i].line);
            }
        }

        return (foreground, background);
    }

    /// <summary>
    /// Returns the unselected line with the highest share of wrong points for a confusing glyph
    /// that the selected lines miss less often than all lines do.
    /// </summary>
    private static int? AddLineForNegativeShare(bool[] selected, int[,] errors, int[,] points, int[] totalErrors, int[] totalPoints, int[] need)
    {
        // Only glyphs with some wrong points whose total does not exceed need, that is total ≤
        // limit + 1, so all their wrong points matter.
        for (var g = 0; g < totalErrors.Length; g++)
        {
            if (totalErrors[g] == 0 || totalErrors[g] > need[g])
            {
                continue;
            }

            long sumErrors = 0;
            long sumPoints = 0;
            for (var i = 0; i < selected.Length; i++)
            {
                if (selected[i])
                {
                    sumErrors += errors[i, g];
                    sumPoints += points[i, g];
                }
            }

            // Cross-multiplied in long to compare the selected rate with the overall rate without
            // dividing. When no selected line lands on the glyph (sumPoints 0), a line is added.
            if (sumPoints > 0 && sumErrors * totalPoints[g] >= (long)totalErrors[g] * sumPoints)
            {
                continue;
            }

            int? best = null;
            var bestRatio = -1.0;
            // bestRatio starts at -1, so a line with points but no wrong points can still be
            // chosen; the first glyph that yields a line wins this call.
            for (var i = 0; i < selected.Length; i++)
            {
                if (!selected[i] && points[i, g] > 0 && (double)errors[i, g] / points[i, g] > bestRatio)
                {
                    best = i;
                    bestRatio = (double)errors[i, g] / points[i, g];
                }
            }

            if (best != null)
            {
                return best;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the unselected line with the most points and no wrong points on a validation
    /// glyph that the selected lines miss more often than all lines do.
    /// </summary>
    private static int? AddLineForPositiveShare(bool[] selected, int[,] errors, int[,] points, int[] totalErrors, int[] totalPoints)
    {
        for (var g = 0; g < totalErrors.Length; g++)
        {
            long sumErrors = 0;
            long sumPoints = 0;
            for (var i = 0; i < selected.Length; i++)
            {
                if (selected[i])
                {
                    sumErrors += errors[i, g];
                    sumPoints += points[i, g];
                }
            }

            // Example: 30 wrong in 1000 points gives 0.03; selected lines at 20 of 400 (0.05)
            // exceed 0.035, so a line is added.
            var rate = totalPoints[g] == 0 ? 0 : (double)totalErrors[g] / totalPoints[g];
            if (sumPoints > 0 && (double)sumErrors / sumPoints <= rate + PositiveShareMargin)
            {
                continue;
            }

            int? best = null;
            var bestPoints = 0;
            for (var i = 0; i < selected.Length; i++)
            {
                // Only lines with no wrong points and at least one point on this glyph; if there
                // are none, the next glyph is tried.
                if (!selected[i] && errors[i, g] == 0 && points[i, g] > bestPoints)
                {
                    best = i;
                    bestPoints = points[i, g];
                }
            }

            if (best != null)
            {
                return best;
            }
        }

        return null;
    }

    /// <summary>
    /// Pairs that differ only in case, or that are both among I, l and |, are never counted as
    /// confusing.
    /// </summary>
    private static bool AreSameShape(string a, string b) =>
        a.Equals(b, StringComparison.OrdinalIgnoreCase) ||
        (a is "I" or "l" or "|" && b is "I" or "l" or "|");

    /// <summary>
    /// Whether a glyph is close enough in size and shape to the character to be confused with it.
    /// </summary>
    private static bool IsNear(NOcrChar oc, Glyph glyph)
    {
        var glyphArea = glyph.Width * glyph.Height;
        var ocArea = oc.Width * oc.Height;
        var minArea = Math.Min(glyphArea, ocArea);
        // Example: a 10×10 character (100) and a 30×40 glyph (1200 > 500) are not near.
        if (minArea < 150 && Math.Max(glyphArea, ocArea) > minArea * 5)
        {
            return false; // too small to be confused with a character five times its size
        }

        // Height × 100 / width, compared with oc.HeightToWidthPercent.
        var glyphRatio = (double)glyph.Height * 100 / glyph.Width;
        var ocRatio = oc.HeightToWidthPercent;
        if (glyphArea < 150)
        {
            // small glyphs carry no reliable height to width ratio
            return Math.Max(glyphRatio, ocRatio) / Math.Min(glyphRatio, ocRatio) <= 2;
        }

        // True when the larger ratio is under twice the smaller: 150 against 250 gives 66.7 and is
        // near, while 100 against 200 gives exactly 100 and is not, though the small-glyph branch
        // accepts it.
        return Math.Abs(glyphRatio - ocRatio) * 100 / Math.Min(glyphRatio, ocRatio) < 100;
    }

    /// <summary>
    /// Walks the line's points from ScaledWalkPoints for the glyph's size; points counts those
    /// inside the glyph and errors those that disagree with the expected ink.
    /// </summary>
    private static void Count(NOcrChar oc, NOcrLine line, bool foreground, Glyph glyph, out int errors, out int points)
    {
        errors = 0;
        points = 0;
        foreach (var p in line.ScaledWalkPoints(oc, glyph.Width, glyph.Height))
        {
            // The uint casts reject negative and too-large coordinates in a single comparison.
            if ((uint)p.X >= (uint)glyph.Width || (uint)p.Y >= (uint)glyph.Height)
            {
                continue;
            }

            points++;
            // A foreground line expects ink and a background line expects none; a mismatch is a
            // wrong point.
            if (glyph.Ink[p.Y * glyph.Width + p.X] != foreground)
            {
                errors++;
            }
        }
    }

    /// <summary>
    /// A rendered text with its row-major ink mask and size.
    /// </summary>
    private sealed record Glyph(string Text, bool[] Ink, int Width, int Height);
}
