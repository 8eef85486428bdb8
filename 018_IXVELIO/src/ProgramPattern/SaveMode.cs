namespace IXVELIO.ProgramPattern
{
    public enum SaveMode
    {
        NEW,
        OVERWRITE
    }
}
