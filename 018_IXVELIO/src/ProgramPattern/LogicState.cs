namespace IXVELIO.ProgramPattern
{
    public enum LogicState
    {
        SKIP,//not completely done, sure, skipped executors e.g.
        SUCCESS,
        FAIL,

        // Other spellings callers use for the same three states.
        None = SKIP,
        none = SKIP,
        Success = SUCCESS,
        OK = SUCCESS,
        Done = SUCCESS,
        Failed = FAIL,
        error_logicrule = FAIL,
    }
}
