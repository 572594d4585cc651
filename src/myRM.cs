/*
 * Holds the UI texts of each language in memory, keyed by culture name, with English and Dutch
 * built in. The static constructor builds the tables once. If a .lang INI file sits next to the
 * executable, a section matching the thread culture or its parent overrides or adds a language.
 * The constructor then picks the current language. GetString looks a key up in the current table,
 * then in English, then returns a marker string. SetCulture switches the current table, and
 * SaveToIniFile writes the built-in languages that the file does not yet have.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Globalization;
using System.Threading;

/// <summary>
/// languages maps lowercase culture names to Hashtables of key to text, and _cur is the table of
/// curCulture.
/// </summary>
class MyRM {
    private static Hashtable languages = new Hashtable();
    private static string curCulture = "en";
    /// <summary>
    /// Stays null until LoadLanguages finishes; after that only LoadLanguages and SetCulture change
    /// it.
    /// </summary>
    private static Hashtable _cur = null;

    public static string CurrentCulture {
        get {
            return curCulture;
        }
    }

    /// <summary>
    /// Runs once, before the first use of any member; if LoadLanguages throws, every later use of
    /// MyRM fails with a TypeInitializationException.
    /// </summary>
    static MyRM() {
        LoadLanguages();
    }

    #region LoadLanguages
    /// <summary>
    /// Update this function up and UI when new languages are added
    /// </summary>
    private static void LoadLanguages() {
        // English
        // =======
        languages.Add("en", new Hashtable() { 
{"strLanguage" ,"English"},
{"strMainTitle" ,"Printer reset"},
{"colName" ,"Name"},
{"colRemark" ,"Remark"},
{"strCanceled" ,"Canceled by user"},
{"strDone" ,"Done."},
{"strError" ,"Error"},
{"strSaved" ,"Saved"},
{"strLiveMailPathNotFound" ,"Path of Microsoft Live Mail not found."},
{"strErrorSavingLanguageFile" ,"Error saving language file"},
{"strErrorLoadingLanguage" ,"Error loading language"},
{"strSavedLanguageFile" ,"Saved language file."},
{"strErrorSavingSettings" ,"Error saving settings"},
{"strErrorLoadingSettings" ,"Error loading settings"},
{"strAreYouSureDeleteSingle" ,"Are you sure you want to delete the settings for '{0}'?"},
{"strAreYouSureDeleteMultiple" ,"Are you sure you want to delete the selected settings?"},
{"strDeleteQuestion" ,"Delete?"},
{"strDeleteBackupFolder" ,"Should the backup folder '{0}' with the backup files be deleted from the backup also?"},
{"btnAdd" ,"&Add"},
{"btnEdit" ,"&Edit"},
{"btnDelete" ,"&Delete"},
{"btnSettings" ,"Sett&ings"},
{"dialogSettings" ,"Settings"},
{"dialogFolderSettings" , "Folder Settings"},
{"btnStart" ,"&Start"},
{"btnStop" ,"S&top"},
{"btnExit" ,"E&xit"},
{"btnSave" ,"&Save"},
{"btnCancel" ,"&Cancel"},
{"lblLanguage" ,"Language"},
{"btnRestart" ,"&Restart"},
{"lblText" ,"Click the Restart button to restart the Printer Spooler."},
{"strActionAborted","Restart aborted by user"},
{"strTitle","Printer restart"},
{"strSuccess","Printer Spooler restarted"},
        });

        // Dutch
        // =====
        languages.Add("nl", new Hashtable() {      
{"strLanguage" ,"Nederlands"},
{"strMainTitle" ,"Printer Spooler herstarten"},
{"colName" ,"Naam"},
{"colRemark" ,"Opmerking"},
{"strCanceled" ,"Afgebroken door gebruiker"},
{"strDone" ,"Gereed."},
{"strError" ,"Fout"},
{"strSaved" ,"Opgeslagen"},
{"strLiveMailPathNotFound" ,"Map van Microsoft Live Mail niet gevonden."},
{"strErrorSavingLanguageFile" ,"Fout met opslaan taalbestand"},
{"strErrorLoadingLanguage" ,"Fout met laden taal"},
{"strSavedLanguageFile" ,"Taalbestand opgeslagen."},
{"strErrorSavingSettings" ,"Fout met opslaan instellingen"},
{"strErrorLoadingSettings" ,"Fout met laden instellingen"},
{"strAreYouSureDeleteSingle" ,"Weet u het zeker dat u de regel wilt verwijderen van '{0}'?"},
{"strAreYouSureDeleteMultiple" ,"Weet u het zeker dat u de geselecteerde regels wilt verwijderen?"},
{"strDeleteQuestion" ,"Verwijder?"},
{"strDeleteBackupFolder" ,"Moet de folder '{0}' met de backup bestanden ook verwijderd worden uit de backup folder?"},
{"btnAdd" ,"&Toevoegen"},
{"btnEdit" ,"&Wijzigen"},
{"btnDelete" ,"&Verwijderen"},
{"btnSettings" ,"&Instellingen"},
{"dialogSettings" ,"Instellingen"},
{"dialogFolderSettings" , "Folder Instellingen"},
{"btnStart" ,"&Start"},
{"btnStop" ,"Sto&p"},
{"btnExit" ,"&Afsluiten"},
{"btnSave" ,"&Opslaan"},
{"btnCancel" ,"&Annuleren"},
{"lblLanguage" ,"Taal"},
{"btnRestart" ,"&Herstarten"},
{"lblText" ,"Klik de Herstarten knop om de Printer Spooler te herstarten."},
{"strActionAborted","Herstarten gestopt door gebruiker"},
{"strTitle","Printer herstarten"},
{"strSuccess","Printer Spooler is herstart"},
        });

        // The formatting culture, CurrentCulture, decides the language here, not CurrentUICulture.
        CultureInfo cul = Thread.CurrentThread.CurrentCulture;

        // Load external language file
        // ===========================
        string filename = GetIniFilename();
        // Without the file, only the built-in tables exist.
        if (System.IO.File.Exists(filename)) {
            Ini ini = new Ini(filename);
            string[] sections = ini.GetSections();
            string keyCulture = "";
            foreach (string key in sections) {
                // The exact culture name is tried first, then its parent, both ignoring case;
                // keyCulture keeps the file's spelling for the INI lookups. Example: culture nl-BE
                // with only an [nl] section gives keyCulture "nl".
                if (string.Compare(key, cul.Name, StringComparison.OrdinalIgnoreCase) == 0) {
                    keyCulture = key;
                    break;
                }
            }
            if (string.IsNullOrEmpty(keyCulture)) {
                foreach (string key in sections) {
                    if (string.Compare(key, cul.Parent.Name, StringComparison.OrdinalIgnoreCase) == 0) {
                        keyCulture = key;
                        break;
                    }
                }
            }
            // If no section matches, nothing from the file is used, not even other sections.
            if (!string.IsNullOrEmpty(keyCulture)) {
                Hashtable t;
                // make sure the fallback keys are available; a fallback table of another language is
                // copied, so that language keeps its own texts
                if (languages.ContainsKey(keyCulture.ToLower())) {
                    // A built-in table for the same name is edited in place.
                    t = (Hashtable)languages[keyCulture.ToLower()];
                } else if (languages.ContainsKey(keyCulture.ToLower().Substring(0, 2))) {
                    // The first two letters pick a related built-in table, e.g. a "de-AT" section
                    // with no "de-at" table copies "de" if present, otherwise English.
                    t = new Hashtable((Hashtable)languages[keyCulture.ToLower().Substring(0, 2)]);
                } else {
                    t = new Hashtable((Hashtable)languages["en"]);
                }
                // Keys are copied out first because assigning t[key] while enumerating t.Keys
                // would break the enumeration. Only keys already in the table are read, so extra
                // keys in the section are ignored, and a missing entry keeps the fallback text
                // passed as default.
                Array keys = Array.CreateInstance(typeof(string), t.Keys.Count);
                t.Keys.CopyTo(keys, 0);
                foreach (string key in keys) {
                    t[key] = ini.GetValueString(keyCulture, key, t[key].ToString());
                }
                // Stored under the lowercase section name, so an [nl-NL] section becomes "nl-nl".
                if (languages.Contains(keyCulture.ToLower())) {
                    languages[keyCulture.ToLower()] = t;
                } else {
                    languages.Add(keyCulture.ToLower(), t);
                }
            }
        }

        // If available use the current culture/language
        // =============================================
        if (languages.ContainsKey(cul.Name.ToLower())) {
            // Example: culture nl-NL with no "nl-nl" table gives "nl"; a culture with neither its
            // own table nor its parent's ends on "en".
            curCulture = cul.Name.ToLower();
        } else if (languages.ContainsKey(cul.Parent.Name.ToLower())) {
            curCulture = cul.Parent.Name.ToLower();
        } else {
            curCulture = "en";
        }

        _cur = (Hashtable)languages[curCulture];
    }
    #endregion LoadLanguages

    #region GetLanguages
    /// <summary>
    /// Get available languages
    /// </summary>
    /// <returns></returns>
    internal static List<System.ComboBoxItem> GetLanguages() {
        // One item per language, with its strLanguage text as Text and its key as Value; a table
        // without strLanguage is skipped by the catch. The order follows Hashtable enumeration and
        // is not defined.
        List<System.ComboBoxItem> l = new List<System.ComboBoxItem>();
        foreach (object obj in languages.Keys) {
            try {
                string lang = obj.ToString();
                l.Add(new System.ComboBoxItem(((Hashtable)languages[lang])["strLanguage"].ToString(), lang));
            } catch (Exception) {
            }
        }
        return l;
    }
    #endregion

    #region GetIniFilename
    /// <summary>
    /// Get the filename of the language file.
    /// Same as the executable name, just the extension changed to .lang
    /// </summary>
    /// <returns></returns>
    internal static string GetIniFilename() {
        // Example: app.exe in some folder maps to app.lang in the same folder.
        string filename = System.Reflection.Assembly.GetExecutingAssembly().Location;
        return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filename),
            System.IO.Path.GetFileNameWithoutExtension(filename) + ".lang").Replace("file:\\", "");
    }
    #endregion GetIniFilename

    #region GetString
    /// <summary>
    /// Get resource string of the current language
    /// </summary>
    /// <param name="name">Name</param>
    /// <returns>String of Culture translated to current standing language</returns>
    internal static string GetString(string name) {
        try {
            // A missing key yields null, and ToString then throws; the catch turns that into the
            // English lookup, and if English also lacks the key the result is name + "_" +
            // curCulture, e.g. "strFoo_nl".
            return _cur[name].ToString();
        } catch (Exception) {
            try {
                return ((Hashtable)languages["en"])[name].ToString();
            } catch (Exception) {
                return name + "_" + curCulture;
            }
        }
    }
    #endregion GetString

    #region GetString
    /// <summary>
    /// Get resource string of the current language
    /// </summary>
    /// <param name="name">Name</param>
    /// <returns>String of Culture translated to current standing language</returns>
    internal static string GetString(string name, string param1) {
        // param1 fills {0}, e.g. for strAreYouSureDeleteSingle; a FormatException from a text with
        // stray braces is not caught here.
        return string.Format(GetString(name), param1);
    }
    #endregion GetString

    #region GetStringFromCulture
    internal static string GetStringFromCulture(string culture, string name) {
        try {
            // culture must match a key exactly, so it must be lowercase; on failure the marker
            // uses curCulture, not the culture that was asked for.
            return ((Hashtable)languages[culture])[name].ToString();
        } catch (Exception) {
            return name + "_" + curCulture;
        }
    }
    #endregion GetStringFromCulture

    #region SaveToIniFile
    /// <summary>
    /// Save all languages to the language file
    /// </summary>
    /// <param name="sError">Error if false returned</param>
    /// <returns>False on error, true on success</returns>
    internal static bool SaveToIniFile(out string sError) {
        // Returns true whenever no exception occurs; the results of SetValueString are not
        // checked.
        try {
            sError = "";
            Ini ini = new Ini(GetIniFilename());
            string[] sections = ini.GetSections();
            foreach (string culture in languages.Keys) {
                bool sectionExists = false;
                foreach (string sec in sections) {
                    if (string.Compare(sec, culture, StringComparison.OrdinalIgnoreCase) == 0) {
                        sectionExists = true;
                        break;
                    }
                }
                // Don't save languages that already exist in the language file
                if (!sectionExists) {
                    Hashtable t = (Hashtable)languages[culture];
                    Array keys = Array.CreateInstance(typeof(string), t.Keys.Count);
                    t.Keys.CopyTo(keys, 0);
                    Array.Sort(keys);
                    foreach (string key in keys) {
                        ini.SetValueString(culture, key, t[key].ToString());
                    }
                }
            }
            return true;
        } catch (Exception ex) {
            sError = ex.Message;
            return false;
        }
    }
    #endregion

    #region SetCulture
    /// <summary>
    /// Set a new culture (language)
    /// </summary>
    /// <param name="newCulture">New culture (language)</param>
    /// <returns>True on success, false if not found (language not supported)</returns>
    internal static bool SetCulture(string newCulture) {
        // The Hashtable compares case-sensitively, so "nl" is found but "NL" returns false.
        if (languages.ContainsKey(newCulture)) {
            curCulture = newCulture;
            _cur = (Hashtable)languages[curCulture];
            return true;
        } else {
            return false;
        }
    }
    #endregion SetCulture

    #region GetCultureToSave
    internal static string GetCultureToSave() {
        CultureInfo cul = Thread.CurrentThread.CurrentCulture;
        // Returns "" when the current language is the one the thread culture or its parent would
        // select anyway, e.g. culture nl-NL with curCulture "nl"; with curCulture "en" it returns
        // "en".
        if (string.Compare(cul.Name, curCulture, StringComparison.InvariantCultureIgnoreCase) == 0) {
            return "";
        } else if (string.Compare(cul.Parent.Name, curCulture, StringComparison.InvariantCultureIgnoreCase) == 0) {
            return "";
        }
        return curCulture;
    }
    #endregion GetCultureToSave
}
