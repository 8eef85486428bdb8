using Dorvorio.SubtitleEdit.Core.Common;
using System.Collections.Generic;

namespace Dorvorio.SubtitleEdit.Features.Assa;

/// <summary>
/// Represents a single named style category.
/// </summary>
/// <param name="Name">Style category name.</param>
/// <param name="IsDefault">True if this is the default category.</param>
/// <param name="Styles">The style definitions that belong to this category.</param>
public sealed record Se4StyleCategory(string Name, bool IsDefault, List<SsaStyle> Styles);
