using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace IXVELIO.Postgres
{
    /// <summary>
    /// Tells a pg_dump custom-format archive ("PGDMP" magic) from a plain SQL script and reads
    /// which server version a dump was taken from.
    /// </summary>
    public static class GetBackupFileFormat
    {
        private static readonly Regex versionRegex = new Regex(@"Dumped from database version:?\s*([0-9][0-9A-Za-z.]*)", RegexOptions.Compiled);

        public static PostgresBackupType DetectBackupType(string filePath)
        {
            if (!File.Exists(filePath))
                return PostgresBackupType.Unknown;

            byte[] head = new byte[5];
            int read;
            using (var fs = File.OpenRead(filePath))
                read = fs.Read(head, 0, head.Length);
            if (read == 0)
                return PostgresBackupType.Unknown;
            if (read == 5 && Encoding.ASCII.GetString(head) == "PGDMP")
                return PostgresBackupType.CustomBinary;

            // A plain dump is SQL text: no NUL bytes at its start.
            for (int i = 0; i < read; i++)
                if (head[i] == 0)
                    return PostgresBackupType.Unknown;
            return PostgresBackupType.PlainText;
        }

        /// <summary>
        /// The "Dumped from database version" of the dump ("12.3" ...): read from the script's
        /// header for a plain dump, from "pg_restore -l" for an archive. Null when not found.
        /// </summary>
        public static string GetPostgresVersion(string pgRestorePath, string filePath, bool isPlainText)
        {
            try
            {
                string text;
                if (isPlainText)
                {
                    var sb = new StringBuilder();
                    using (var reader = new StreamReader(filePath))
                    {
                        string line;
                        for (int i = 0; i < 50 && (line = reader.ReadLine()) != null; i++)
                            sb.AppendLine(line);
                    }
                    text = sb.ToString();
                }
                else
                {
                    var psi = new ProcessStartInfo(pgRestorePath, "-l \"" + filePath + "\"")
                    {
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true,
                    };
                    using (var process = Process.Start(psi))
                    {
                        text = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();
                    }
                }

                Match m = versionRegex.Match(text);
                return m.Success ? m.Groups[1].Value.TrimEnd('.') : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
