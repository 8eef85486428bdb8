/*
 * Contract for types that turn themselves into a string.
 */
namespace IXVELIO.Serialization
{
    public interface ISerializable
    {
        string Serialize();
    }
}
