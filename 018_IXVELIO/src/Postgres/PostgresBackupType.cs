/*
 * Kinds of Postgres backup file, with Unknown as default value 0.
 */
namespace IXVELIO.Postgres
{
    public enum PostgresBackupType
    {
        Unknown,
        PlainText,
        CustomBinary
    }
}
