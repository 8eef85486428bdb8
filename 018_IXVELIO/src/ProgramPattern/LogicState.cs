namespace IXVELIO.ProgramPattern
{
    public enum LogicState
    {
        SKIP,//not completely done, sure, skipped executors e.g.
        SUCCESS,
        FAIL,
    }
}
