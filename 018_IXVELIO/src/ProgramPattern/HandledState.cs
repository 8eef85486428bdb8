/*
 * Handling outcomes; Cancelled and Cancel are aliases equal to CANCELLED.
 */
namespace IXVELIO.ProgramPattern
{
    public enum HandledState
    {
        NOT_HANDLED,
        HANDLED,
        CANCELLED,
        PartiallyHandled,

        Cancelled = CANCELLED,
        Cancel = CANCELLED,
    }
}
