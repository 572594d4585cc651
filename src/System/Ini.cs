using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;

namespace System {
    /// <summary>
    /// Reads and writes an INI-style file through the Windows profile string functions, keeping the
    /// last error message in sError.
    /// </summary>
    class Ini {
        [DllImport("KERNEL32.DLL", SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetPrivateProfileString(
            string sSection, // Specifies the name of the section containing the key name or NULL (lpKeyName)
            string sKey, // Specifies the key whose associated string is to be retrieved or NULL (get all key names inthe section)
            string sDefault, // Points to default string (lpDefault)
            IntPtr sValue, // Points to the buffer that receives retrieved string (lpReturnedString)
            int nSize, // Specifies the maximum number of TCHARs to copy to the buffer, including the NULL terminator (nSize)
            string sFilename); // Points to a string that names the initialization file (lpFileName)

        [DllImport("KERNEL32.DLL", SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        private static extern int WritePrivateProfileString(
            string sSection, // Points to a null-terminated string containing the name of the section to which the string will be copied (lpAppName).
            string sKey, // Pointer to null-terminated string containing the name of the entry to be set (lpKeyName).
            string sValue, // If this parameter is not NULL (Is NULL if key should be deleted),
                           // the string pointed to by lpString is copied to the section specified by lpSectionName.
                           // If the entry already exists, the function replaces the old string. Otherwise, a new entry is added.
                           // (lpString)
            string sFilename // Pointer to null-terminated string that specifies the name of the private initialization file (lpFileName).
            );

        public const int FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;

        /// <summary>
        /// Used only to turn the Win32 error code of a failed write into readable text.
        /// </summary>
        [DllImport("Kernel32.dll")]
        public static extern int FormatMessage(int flags, IntPtr source, int messageId, int languageId, System.Text.StringBuilder buffer, int size, IntPtr arguments);
        //The above dll import is the definition of the FormatMessage function included in Kernel32.dll

        private string sFilename;
        private string sError;

        /// <summary>
        /// Never called within the class; every public path goes through the constructor taking a
        /// filename.
        /// </summary>
        private Ini() {
            sFilename = "";
            sError = "";
        }

        #region Ini
        /// <summary>
        /// New Ini class constructor
        /// </summary>
        /// <param name="sIniFilename">Filename of ini file, if null use exe filename</param>
        public Ini(string sIniFilename) {
            sError = "";
            if (sIniFilename == null) {
                string filename = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                sFilename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filename),
                    System.IO.Path.GetFileNameWithoutExtension(filename) + ".ini").Replace("file:\\", "");
            } else {
                sFilename = sIniFilename;
            }
        }
        #endregion Ini

        #region GetError
        public string GetError() {
            return sError;
        }
        #endregion GetError

        #region GetValueString
        /// <summary>
        /// Get the value of a string
        /// </summary>
        /// <param name="sSection">Section</param>
        /// <param name="sKey">Key</param>
        /// <param name="sDefault">Default string</param>
        /// <returns>Value from ini file or default value</returns>
        public string GetValueString(string sSection, string sKey, string sDefault) {
            // The length counts characters; the buffer is allocated as len * sizeof(char) bytes
            // because the calls use Unicode.
            int len = 2048;
            IntPtr ptr = IntPtr.Zero;
            try {
                int ret = 0;
                do {
                    // A return of len - 1 means the value was cut off, so the buffer is doubled
                    // and the read repeated: 2048, 4096 and so on.
                    if (ret == len - 1) {
                        len = len * 2;
                    }
                    // The previous buffer is freed before a larger one is allocated, and the
                    // finally frees the last one, so each call frees every buffer it allocates.
                    if (ptr != IntPtr.Zero) {
                        Marshal.FreeHGlobal(ptr);
                    }
                    ptr = Marshal.AllocHGlobal(len * sizeof(char));
                    ret = GetPrivateProfileString(sSection, sKey, sDefault, ptr, len, sFilename);
                } while (ret == len - 1);
                // ret is the number of characters copied without the terminator, so exactly the
                // value is returned.
                return Marshal.PtrToStringAuto(ptr, ret);
            } catch (Exception ex) {
                sError = ex.Message;
                return sDefault;
            } finally {
                if (ptr != IntPtr.Zero) {
                    try {
                        Marshal.FreeHGlobal(ptr);
                    } catch (Exception ex) {
                        sError = ex.Message;
                    }
                }
            }
        }
        #endregion

        #region SetValueString
        /// <summary>
        /// Set the value of a string
        /// </summary>
        /// <param name="sSection">Section</param>
        /// <param name="sKey">Key</param>
        /// <param name="sValue">Value (or null to delete key)</param>
        /// <returns>True on success, false on error</returns>
        public bool SetValueString(string sSection, string sKey, string sValue) {
            try {
                // An empty section name is refused before the write, so nothing is written for it
                // and false is returned.
                if (string.IsNullOrEmpty(sSection)) {
                    return false;
                }
                int ret = WritePrivateProfileString(sSection, sKey, sValue, sFilename);
                // Zero from WritePrivateProfileString means failure; the last Win32 error is read
                // at once, before any other call can overwrite it.
                if (ret == 0) {
                    int iError = Marshal.GetLastWin32Error();
                    try {
                        System.Text.StringBuilder errorMessageText = new System.Text.StringBuilder(256);
                        FormatMessage(Ini.FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, iError, 0, errorMessageText, errorMessageText.Capacity, IntPtr.Zero);
                        //returns length of error message in errorMessageText;
                        sError = errorMessageText.ToString();
                        // System messages end with a line break, which is removed so the text fits
                        // on one line.
                        sError = sError.Replace("\r\n", " ").Trim();
                    } catch (Exception ex) {
                        sError = ex.Message;
                    }
                }
                return ret != 0;
            } catch (Exception ex) {
                sError = ex.Message;
                return false;
            }
        }
        #endregion SetValueString

        #region GetSections
        /// <summary>
        /// Get all section names
        /// </summary>
        /// <returns>Array of section names</returns>
        public string[] GetSections() {
            int len = 2048;
            IntPtr ptr = IntPtr.Zero;
            try {
                int ret = 0;
                do {
                    // With no section name the result is a list of names, each ended by a null and
                    // the whole list by one more, so a truncated list shows as len - 2.
                    if (ret == len - 2) {
                        len = len * 2;
                    }
                    if (ptr != IntPtr.Zero) {
                        Marshal.FreeHGlobal(ptr);
                    }
                    ptr = Marshal.AllocHGlobal(len * sizeof(char));
                    ret = GetPrivateProfileString(null, null, "", ptr, len, sFilename);
                } while (ret == len - 2);
                // Zero characters means no file or no sections, which gives an empty array rather
                // than one empty name.
                if (ret == 0) {
                    return new string[] { };
                }
                // The final terminator is dropped, ret - 1, so splitting on '\0' leaves no empty
                // entry at the end; "a\0b\0" (ret 4) gives "a" and "b".
                return Marshal.PtrToStringAuto(ptr, ret - 1).Split('\0');
            } finally {
                if (ptr != IntPtr.Zero) {
                    try {
                        Marshal.FreeHGlobal(ptr);
                    } catch (Exception) { }
                }
            }
        }
        #endregion

        #region GetKeys
        /// <summary>
        /// Get all keys of a section
        /// </summary>
        /// <param name="sSection">Section</param>
        /// <returns>Keys</returns>
        public string[] GetKeys(string sSection) {
            int len = 2048;
            IntPtr ptr = IntPtr.Zero;
            try {
                int ret = 0;
                do {
                    // As with the section list, a truncated key list shows as len - 2 and is read
                    // again with a doubled buffer.
                    if (ret == len - 2) {
                        len = len * 2;
                    }
                    if (ptr != IntPtr.Zero) {
                        Marshal.FreeHGlobal(ptr);
                    }
                    ptr = Marshal.AllocHGlobal(len * sizeof(char));
                    ret = GetPrivateProfileString(sSection, null, "", ptr, len, sFilename);
                } while (ret == len - 2);
                if (ret == 0) {
                    return new string[] { };
                }
                // Same layout as the section list: names separated by nulls, the last terminator
                // cut before splitting.
                return Marshal.PtrToStringAuto(ptr, ret - 1).Split('\0');
            } finally {
                if (ptr != IntPtr.Zero) {
                    try {
                        Marshal.FreeHGlobal(ptr);
                    } catch (Exception) { }
                }
            }
        }
        #endregion

        #region DeleteKey
        /// <summary>
        /// Delete a key of a section
        /// </summary>
        /// <param name="sSection">Section where to delete the key</param>
        /// <param name="sKey">Key which should be deleted</param>
        /// <returns>Boolean if succeeded</returns>
        public bool DeleteKey(string sSection, string sKey) {
            // A null value makes WritePrivateProfileString remove the key.
            return SetValueString(sSection, sKey, null);
        }
        #endregion

        #region DeleteSection
        /// <summary>
        /// Delete a section
        /// </summary>
        /// <param name="sSection">Section to delete</param>
        /// <returns>Boolean if succeeded</returns>
        public bool DeleteSection(string sSection) {
            // A null key together with a null value removes the whole section.
            return SetValueString(sSection, null, null);
        }
        #endregion
    }
}
