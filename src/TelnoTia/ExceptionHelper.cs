/*
 * Appends an exception report to a log file in the given folder and then shows the error to the
 * user. Each entry has a timestamped separator line, the message, the target site, the exception's
 * own stack trace and the current call stack. The file is opened for appending, so entries from
 * earlier failures are kept.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.IO;

namespace TelnoTia
{
    static class ExceptionHelper
    {
        public static void logException(string addinPath, string Locatie, Exception e)
        {
            StreamWriter sw = System.IO.File.AppendText(addinPath + "\\AddinFout.log");
            sw.WriteLine("-----------------------" + Convert.ToString(DateTime.Now) + "---------------------------" + '\r' + '\n');
            sw.WriteLine("Message: " + e.Message + Environment.NewLine);
            sw.WriteLine("TargetSite: " + e.TargetSite + Environment.NewLine);
            sw.WriteLine("EStacktrace: " + Environment.NewLine + e.StackTrace + Environment.NewLine);
            sw.WriteLine("NStacktrace: " + Environment.NewLine + Environment.StackTrace + Environment.NewLine);
            sw.Flush();
            sw.Close();

            // The dialog comes only after the writer is flushed and closed, so the entry is
            // already on disk while the modal box blocks.
            KingMeldingen.meldFout(Locatie, e.Message);
        }
    }
}
