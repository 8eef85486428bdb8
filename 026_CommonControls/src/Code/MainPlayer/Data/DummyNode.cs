/*
 * Adds no members, so it differs from BaseNode only by its type.
 */
namespace CommonControls.Code.MainPlayer.Data
{
    public class DummyNode : BaseNode
    {
    }
}
