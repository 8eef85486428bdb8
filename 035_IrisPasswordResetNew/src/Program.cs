using System.Collections.Generic;
using System.IO;
using System;

using IXVELIO.DataTypeHandle;

using IrisWebServerLibrary.UsersManagement;


namespace IrisPasswordResetNew
{
    class Program
    {
        static void Main(string[] args)
        {
            List<string> logs = new List<string>();

            // Beginning log message
            logs.Add("START at " + DateTime.Now.ToString());

            // Wrap for errors
            try
            {
                // Get the parameters
                string email = null;
                string filename = null;

                foreach (string argument in args)
                {
                    // Extract the pair of key and value
                    if (argument.Length > 3 && argument[0] == '/')
                    {
                        // Get the position of the equal sign
                        int eqsign = argument.IndexOf('=');

                        if (eqsign >= 0)
                        {
                            // Get the key and value
                            string key = argument.Substring(1, eqsign - 1).Trim().ToLower();
                            // The value is everything after the first '=', so later '=' signs stay
                            // part of the value.
                            string value = argument.Substring(eqsign + 1).Trim();

                            // Keep the recognised parameters
                            if (key == "email")
                            {
                                email = value;
                            }
                            else if (key == "filename")
                            {
                                filename = value;
                            }
                        }
                    }
                }

                logs.Add("PARSED PARAMETERS");

                // Do we have valid parameters
                if (email.IsNullOrEmpty(false)) return;
                if (filename.IsNullOrEmpty(false)) return;

                logs.Add("START RESETTING");

                // Use the handler to reset the password
                var result = PasswordReset.Reset(email, true);

                if (result.Success)
                {
                    // Save into a file telling the calling service that it worked
                    File.WriteAllText(filename, "success");
                }

                logs.Add(result.Success.ToString());

                if (!result.Success)
                {
                    logs.Add(result.ErrMsgs.sJoin(Environment.NewLine, "", "", ""));
                }
            }
            catch (Exception ex)
            {
                // Any exception ends up as a logged message, so the process still exits normally.
                logs.Add(ex.Message);
            }
        }
    }
}
