/*
 * Adds nothing to FolderNode, so it differs from other folders only by its type.
 */
namespace CommonControls.Code.MainPlayer.Data
{
    public class RootNode : FolderNode
    {
    }
}
