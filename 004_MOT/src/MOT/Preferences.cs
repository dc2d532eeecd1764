/*
 * Keeps named string settings in a two-column table of the application database, with every row
 * mirrored in an in-memory dictionary that all reads use. Initialize creates the instance and
 * loads the table once. After that, each write goes to both the dictionary and the table under one
 * lock, then raises a property change named by the stored key. Typed properties turn their values
 * to and from strings (numbers, booleans, enum names), and the secured methods store under a
 * prefixed key, the generic ones as JSON. The server address lists live only in memory; nothing
 * here writes them to the table.
 */
using System;
using System.Collections.Generic;
using EvviRel.AppBase;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using Newtonsoft.Json;

namespace MOT
{
    /// <summary>
    /// The application's settings: named values kept in the table tbpreferences of the application
    /// database (which ClearAll leaves alone), and the server addresses of the app config.
    /// Secured values are kept apart under their own key prefix.
    /// </summary>
    public class Preferences : BindableBase
    {
        /// <summary>
        /// Every SQL statement concatenates this name; the table holds one row per name because
        /// name is its primary key.
        /// </summary>
        private const string Table = "tbpreferences";
        /// <summary>
        /// Put before the names of secured values, so a name N is kept as "secured.N" in the same
        /// table and cache as the plain values.
        /// </summary>
        private const string SecuredPrefix = "secured.";

        /// <summary>
        /// Cache of the whole table, and also the lock that orders every read and write of it.
        /// </summary>
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        /// <summary>
        /// Protected so that instances come from Initialize, which loads the table before the
        /// object is used.
        /// </summary>
        protected Preferences()
        {
        }

        /// <summary>
        /// Creates the table when missing and reads the stored values.
        /// </summary>
        public static Preferences Initialize()
        {
            var preferences = new Preferences();
            preferences.Load();
            return preferences;
        }

        private static Database DB => MLApplication.MLInstance.DB;

        private void Load()
        {
            // The table must exist before the select below; on first start it is created empty and
            // the cache stays empty.
            DB.ExecSql("create table if not exists " + Table + " (name text primary key, value text)");
            lock (_values)
            {
                _values.Clear();
                using (IMCursor c = DB.ExecuteQuery("select name, value from " + Table))
                {
                    while (c.Next())
                    {
                        // A NULL column stays null in the cache, which GetStoredValue treats like
                        // a missing name.
                        _values[c.GetString("name")] = c.IsNull("value") ? null : c.GetString("value");
                    }
                }
            }
        }

        #region stored values

        public string GetStoredValue(string name, string defaultValue = null)
        {
            lock (_values)
            {
                // A missing name and a stored null both give defaultValue; an empty string is
                // returned as stored.
                return _values.TryGetValue(name, out var value) && value != null ? value : defaultValue;
            }
        }

        public void StoreValue(string name, string value)
        {
            lock (_values)
            {
                // The cache changes first; insert or replace then overwrites the row of the same
                // name or adds a new one.
                _values[name] = value;
                using (var stmt = DB.CompileSql("insert or replace into " + Table + " (name, value) values (:name, :value)"))
                {
                    stmt.BindString(":name", name);
                    // A null value is written as SQL NULL, not as a string.
                    if (value == null) stmt.BindNull(":value");
                    else stmt.BindString(":value", value);
                    stmt.ExecuteNonQuery();
                }
            }
            // Raised after the lock is released, with the stored key (for example "USERNAME") as
            // the property name rather than the C# property name.
            OnPropertyChanged(name);
        }

        public void RemoveValue(string name)
        {
            lock (_values)
            {
                // Removing a name that is not stored changes nothing, but the change is still
                // raised.
                _values.Remove(name);
                using (var stmt = DB.CompileSql("delete from " + Table + " where name = :name"))
                {
                    stmt.BindString(":name", name);
                    stmt.ExecuteNonQuery();
                }
            }
            OnPropertyChanged(name);
        }

        public string GetSecuredStoredValue(string name, string defaultValue = null)
        {
            return GetStoredValue(SecuredPrefix + name, defaultValue);
        }

        public T GetSecuredStoredValue<T>(string name, T defaultValue)
        {
            // This overload expects JSON as SecureStoreValue<T> writes it; a value written by the
            // string overload is stored raw, without JSON quoting.
            var value = GetStoredValue(SecuredPrefix + name);
            return value == null ? defaultValue : JsonConvert.DeserializeObject<T>(value);
        }

        public void SecureStoreValue<T>(string name, T value)
        {
            StoreValue(SecuredPrefix + name, JsonConvert.SerializeObject(value));
        }

        public void SecureStoreValue(string name, string value)
        {
            StoreValue(SecuredPrefix + name, value);
        }

        private int GetInt(string name, int defaultValue)
        {
            // Missing or unparsable text gives the default: a stored "abc" under FONTSIZE reads as
            // 16.
            return int.TryParse(GetStoredValue(name), out var value) ? value : defaultValue;
        }

        private bool GetBool(string name, bool defaultValue)
        {
            // bool.TryParse accepts "True" and "False" in any case, which matches the
            // bool.ToString text the setters write.
            return bool.TryParse(GetStoredValue(name), out var value) ? value : defaultValue;
        }

        #endregion

        #region settings

        public string Username
        {
            get => GetStoredValue("USERNAME");
            set => StoreValue("USERNAME", value);
        }

        public string Profile
        {
            get => GetStoredValue("PROFILE");
            set => StoreValue("PROFILE", value);
        }

        public string Language
        {
            get => GetStoredValue("LANGUAGE");
            set => StoreValue("LANGUAGE", value);
        }

        public string Country
        {
            get => GetStoredValue("COUNTRY");
            set => StoreValue("COUNTRY", value);
        }

        /// <summary>
        /// Country the resource works in, as the login tells it.
        /// </summary>
        public string WorkingCountry
        {
            get => GetStoredValue("WORKINGCOUNTRY");
            set => StoreValue("WORKINGCOUNTRY", value);
        }

        /// <summary>
        /// Stores language and country; with apply set, the texts switch to them at once.
        /// </summary>
        public void UpdateLanguage(string language, string country, bool apply = true)
        {
            // Both values are stored even when apply is false or language is null; the locale
            // switches only when the texts object already exists.
            Language = language;
            Country = country;
            if (apply && language != null && MApplication.Instance?.Nls != null)
            {
                MApplication.Instance.Nls.SetLocale(language, country);
            }
        }

        public string SelectedServerAddress
        {
            get => GetStoredValue("SELECTEDSERVERADDRESS");
            // StoreValue announces the key SELECTEDSERVERADDRESS; this second change uses the
            // property name, so bindings on SelectedServerAddress are told as well.
            set { StoreValue("SELECTEDSERVERADDRESS", value); OnPropertyChanged(nameof(SelectedServerAddress)); }
        }

        /// <summary>
        /// The servers to choose from; entry 0 is the "select a server" placeholder.
        /// </summary>
        public List<ServerAddress> ServerAddresses { get; } = new List<ServerAddress>();

        /// <summary>
        /// Servers that the settings add to the list on request.
        /// </summary>
        public List<ServerAddress> TestServerAddresses { get; } = new List<ServerAddress>();

        public LayoutOptionType SelectedForceLayout
        {
            // The enum is stored by its name; a missing or unknown name reads as Auto.
            get => Enum.TryParse(GetStoredValue("FORCELAYOUT"), out LayoutOptionType layout) ? layout : LayoutOptionType.Auto;
            set => StoreValue("FORCELAYOUT", value.ToString());
        }

        public int PhotoResolution
        {
            // Reads as the numeric value of PhotoResolutionConst.Medium until a value has been
            // stored.
            get => GetInt("PHOTORESOLUTION", (int)PhotoResolutionConst.Medium);
            set => StoreValue("PHOTORESOLUTION", value.ToString());
        }

        /// <summary>
        /// Font size of the pages in pixels.
        /// </summary>
        public int FontSize
        {
            get => GetInt("FONTSIZE", 16);
            set => StoreValue("FONTSIZE", value.ToString());
        }

        public bool UIXStyleEnabled
        {
            // UIX style is on until stored otherwise, whereas dark mode below is off by default.
            get => GetBool("UIXSTYLEENABLED", true);
            set => StoreValue("UIXSTYLEENABLED", value.ToString());
        }

        public bool DarkMode
        {
            get => GetBool("DARKMODE", false);
            set => StoreValue("DARKMODE", value.ToString());
        }

        #endregion
    }
}
