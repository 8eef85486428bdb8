namespace IXVELIO.ProgramPattern
{
    /// <summary>
    /// A save either makes a new item or writes over an existing one; the other names are the
    /// spellings callers use for the same two modes.
    /// </summary>
    public enum SaveMode
    {
        NEW,
        OVERWRITE,

        SaveAs = NEW,
        ADD_NEW = NEW,
        SaveTo = OVERWRITE,
        SaveToProfile = OVERWRITE,
        UPDATE = OVERWRITE,
    }
}
