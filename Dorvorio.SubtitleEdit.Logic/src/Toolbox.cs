namespace Dorvorio.SubtitleEdit.Logic
{
    public static class Toolbox
    {
        /// <summary>
        /// Units of Subtitle.FontSizeUnitMeasurement. Normal takes FontSize as a plain size (an
        /// AST "FontUnits=0").
        /// </summary>
        public static class SizeUnitMeasurement
        {
            public const int Normal = 0;
        }
    }
}
