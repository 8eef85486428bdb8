// Stand-in for the namespaces Microsoft.WindowsAPICodePack.Shell and
// Microsoft.WindowsAPICodePack.Shell.PropertySystem of the Windows API Code Pack. The code only
// imports them (no type of theirs is used), so each holds one internal marker type so that the
// namespace exists.
namespace Microsoft.WindowsAPICodePack.Shell
{
    internal static class NamespaceMarker { }
}

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    internal static class NamespaceMarker { }
}
