/*
 * Declares an internal partial class whose public parameterless constructor does no work.
 */
namespace Dorvorio.SubtitleEdit.Core
{
    internal partial class LanguageDeserializer
    {
        public LanguageDeserializer()
        {
        }
    }
}
