/*
 * Reads and writes the add-in's registry settings. Per-user data, the last sync time and
 * per-folder settings keyed by folder ID, lives under HKEY_CURRENT_USER; flags, build values and
 * the product pointer are read from HKEY_LOCAL_MACHINE through the 32-bit view. The product build
 * number and data path take two hops: BehoortBij names a subkey under _registryPath, which must
 * exist to give WorkingPath, and that key's Lastver value names a version subkey holding Build and
 * ApplicationDataPath. Missing keys give defaults such as "", false or DateTime.MinValue.
 */
using Microsoft.Win32;
using System;

namespace TelnoTia
{
    internal static class RegHelper
    {
        /// <summary>
        /// Root under HKEY_LOCAL_MACHINE that testPakket joins with the BehoortBij value.
        /// </summary>
        private static string _registryPath = @"SOFTWARE\Quadrant\";
        private const string _kingInternPath = @"KingIntern\";
        private const string _kingPath = @"King\";
        private const string _queenPath = @"Queen\";
        private const string _kingDemoPath = @"KingDemo\";

        /// <summary>
        /// Used in both hives: under HKEY_CURRENT_USER for the sync time, and under
        /// HKEY_LOCAL_MACHINE for Test, Build, BehoortBij and ToonProbleemFolders.
        /// </summary>
        private const string _registryUserOutlookPath = @"SOFTWARE\Quadrant\TelnoTia\";
        private const string _registryUserOutlookFolderPath = @"SOFTWARE\Quadrant\TelnoTia\Folders\";

        /// <summary>
        /// Returns _registryPath + path when that key opens in the 32-bit view, else "". When
        /// BehoortBij is missing or empty, path is "" and the root key itself is tested.
        /// </summary>
        private static string testPakket(string path)
        {
            string returnValue = "";
            RegistryKey rkey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            RegistryKey rksub = rkey.OpenSubKey(_registryPath + path, false);
            if (rksub != null)
            {
                returnValue = _registryPath + path;
                rksub.Close();
            };
            rkey.Close();
            return returnValue;
        }

        /// <summary>
        /// Queries the registry again on every read, and adds a trailing backslash so a Lastver
        /// name can be appended directly.
        /// </summary>
        private static string WorkingPath
        {
            get
            {
                string pakketPath = testPakket(readAddInInstalledFor());
                if (pakketPath == "")
                    return "";
                else
                    return pakketPath + @"\";
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue when the key is absent. When the key exists but has no
        /// LaatsteSync value, Convert.ToDateTime(null) also gives MinValue, as does a value that
        /// does not parse.
        /// </summary>
        public static DateTime readSyncDateTime()
        {
            RegistryKey rkey = Registry.CurrentUser.OpenSubKey(_registryUserOutlookPath, false);
            if (rkey == null)
            {
                return DateTime.MinValue;
            }
            else
            {
                DateTime returnValue = DateTime.MinValue;
                try
                {
                    // SetValue stored the date as text via ToString, so this parse uses the
                    // current culture. Only FormatException is caught; an exception of any other
                    // type propagates to the caller.
                    returnValue = Convert.ToDateTime(rkey.GetValue("LaatsteSync", null));
                }
                catch (FormatException)
                {
                }
                finally
                {
                    rkey.Close();
                }
                return returnValue;
            }
        }

        public static bool writeSyncDateTime(DateTime syncDate)
        {

            // CreateSubKey opens the key or creates it, so the first write also creates the key.
            RegistryKey rkey = Registry.CurrentUser.CreateSubKey(_registryUserOutlookPath);
            if (rkey == null)
                return false;

            try
            {
                // A DateTime is not a native registry type, so it is stored as a REG_SZ string
                // from ToString.
                rkey.SetValue("LaatsteSync", syncDate);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                rkey.Close();
            }
        }

        public static bool writeFolder(string folderName, string folderID, string adminCode, string archiefSoort, int emailRichting, bool syncFolder)
        {
            // Each folder gets its own subkey named by folderID; a second write to the same ID
            // overwrites its values.
            RegistryKey rkey = Registry.CurrentUser.CreateSubKey(_registryUserOutlookFolderPath + folderID);
            if (rkey == null)
                return false;

            try
            {
                rkey.SetValue("FolderNaam", folderName);
                rkey.SetValue("Admin", adminCode);
                rkey.SetValue("ArchiefSoort", archiefSoort);
                // An int is stored as a DWORD, which readFolder unboxes with an int cast.
                rkey.SetValue("EmailRichting", emailRichting);
                // A bool is stored as the string "True" or "False", which is why readFolder parses
                // it with Convert.ToBoolean.
                rkey.SetValue("SyncFolder", syncFolder);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                rkey.Close();
            }
        }

        /// <summary>
        /// Returns false and resets every out value to empty, -1 (no direction) or false when the
        /// folder key is missing. When a value is missing, the caller's incoming value is kept.
        /// </summary>
        public static bool readFolder(string folderID, ref string adminCode, ref string archiefSoort, ref int emailRichting, ref bool syncFolder)
        {
            RegistryKey rkey = Registry.CurrentUser.OpenSubKey(_registryUserOutlookFolderPath + folderID, false);
            if (rkey == null)
            {
                adminCode = "";
                archiefSoort = "";
                emailRichting = -1;
                syncFolder = false;
                return false;
            }
            else
            {
                bool returnValue = true;
                try
                {
                    // Each cast throws if the stored value has another registry type. The method
                    // then returns false, with values read before the failure already assigned.
                    // For example, a string EmailRichting leaves adminCode and archiefSoort
                    // updated, emailRichting unchanged, and the result false.
                    adminCode = (string)rkey.GetValue("Admin", adminCode);
                    archiefSoort = (string)rkey.GetValue("ArchiefSoort", archiefSoort);
                    emailRichting = (int)rkey.GetValue("EmailRichting", emailRichting);
                    // Convert.ToBoolean accepts both the "True"/"False" text from writeFolder and
                    // the caller's own bool used as the default.
                    syncFolder = Convert.ToBoolean(rkey.GetValue("SyncFolder", syncFolder));
                }
                catch
                {
                    returnValue = false;
                }
                finally
                {
                    rkey.Close();
                }
                return returnValue;
            }
        }


        /// <summary>
        /// True only when the 32-bit HKEY_LOCAL_MACHINE key holds a DWORD Test equal to 1. A
        /// missing key, a missing value, any other number, or a non-int value all give false.
        /// </summary>
        public static bool readIsTestMode()
        {
            bool returnValue = false;
            RegistryKey rkey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            RegistryKey rksub = rkey.OpenSubKey(_registryUserOutlookPath, false);
            if (rksub != null)
            {
                try
                {
                    int testwaarde = (int)rksub.GetValue("Test", 0);
                    returnValue = (testwaarde == 1);
                }
                catch
                {
                    returnValue = false;
                }
                finally
                {
                    rksub.Close();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Reads the add-in's Build string from HKEY_LOCAL_MACHINE; a missing key or a non-string
        /// value gives "".
        /// </summary>
        public static string readAddInBuildNr()
        {
            string returnValue = "";
            RegistryKey rkey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            RegistryKey rksub = rkey.OpenSubKey(_registryUserOutlookPath, false);
            if (rksub != null)
            {
                try
                {
                    returnValue = (string)rksub.GetValue("Build", "");
                }
                catch
                {
                    returnValue = "";
                }
                finally
                {
                    rksub.Close();
                }
            }
            return returnValue;
        }
        /// <summary>
        /// BehoortBij names the product subkey under _registryPath that WorkingPath checks.
        /// </summary>
        private static string readAddInInstalledFor()
        {
            string returnValue = "";
            RegistryKey rkey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            RegistryKey rksub = rkey.OpenSubKey(_registryUserOutlookPath, false);
            if (rksub != null)
            {
                try
                {
                    returnValue = (string)rksub.GetValue("BehoortBij", "");
                }
                catch
                {
                    returnValue = "";
                }
                finally
                {
                    rksub.Close();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Finds the product key through WorkingPath, reads Lastver, and then reads Build from
        /// WorkingPath + Lastver. It returns "" when any hop is missing.
        /// </summary>
        public static string readKingBuildNr()
        {
            string returnValue = "";
            string _lastver = "";
            RegistryKey rkey = null;
            RegistryKey rlocal32key = null;
            try
            {
                rlocal32key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                rkey = rlocal32key.OpenSubKey(WorkingPath);
                if (rkey == null) return "";
                // The as cast turns a non-string Lastver into null, which then returns "".
                _lastver = rkey.GetValue("Lastver") as string;
                if (string.IsNullOrEmpty(_lastver)) return "";
            }
            catch
            {
                return "";
            }
            finally
            {
                // Only the product key is closed here; the version key is opened and closed
                // separately below.
                rkey?.Close();
            }



            // WorkingPath is evaluated again, so BehoortBij is read a second time. With Lastver v,
            // this opens WorkingPath followed by v.
            RegistryKey rksub = rlocal32key.OpenSubKey(WorkingPath + _lastver, false);
            if (rksub == null)
            {
                returnValue = "";
            }
            else
            {
                try
                {
                    returnValue = (string)rksub.GetValue("Build", "");
                }
                catch
                {
                    returnValue = "";
                }
                finally
                {
                    rksub.Close();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Resolves the version key the same way as readKingBuildNr, but reads ApplicationDataPath
        /// instead of Build.
        /// </summary>
        public static string readKingAppDataPath()
        {
            string returnValue = "";
            string _lastver = "";
            RegistryKey rkey = null;
            RegistryKey rlocal32key = null;
            try
            {
                rlocal32key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                rkey = rlocal32key.OpenSubKey(WorkingPath);
                if (rkey == null) return "";
                _lastver = rkey.GetValue("Lastver") as string;
                if (string.IsNullOrEmpty(_lastver)) return "";
            }
            catch
            {
                return "";
            }
            finally
            {
                rkey?.Close();
            }


            RegistryKey rksub = rlocal32key.OpenSubKey(WorkingPath + _lastver, false);

            if (rksub == null)
            {
                returnValue = "";
            }
            else
            {
                try
                {
                    returnValue = (string)rksub.GetValue("ApplicationDataPath", "");
                }
                catch
                {
                    returnValue = "";
                }
                finally
                {
                    rksub.Close();
                }
            }
            return returnValue;
        }


        /// <summary>
        /// True only for a DWORD ToonProbleemFolders equal to 1; a cast failure is swallowed and
        /// leaves false.
        /// </summary>
        public static bool readToonProbleemFolders()
        {
            bool returnValue = false;
            RegistryKey rkey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            RegistryKey rksub = rkey.OpenSubKey(_registryUserOutlookPath, false);
            if (rksub != null)
            {
                try
                {
                    returnValue = ((int)rksub.GetValue("ToonProbleemFolders", 0)) == 1;
                }
                catch
                {
                }
                finally
                {
                    rksub.Close();
                }
            }
            return returnValue;
        }

    }
}
