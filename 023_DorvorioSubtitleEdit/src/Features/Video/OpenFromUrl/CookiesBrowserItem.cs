/*
 * Pairs a browser id with a display name, and ToString returns only the name.
 */
namespace Dorvorio.SubtitleEdit.Features.Video.OpenFromUrl;

public sealed record CookiesBrowserItem(string Id, string Name)
{
    public override string ToString() => Name;
}
