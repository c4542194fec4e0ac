/*
 * Loads localization text from an XML config into memory and serves it by ID, one language at a
 * time, through a lazily created single instance. LoadData fetches the XML through ConfigLoader
 * and deserializes it into XmlLocalizationList. It then rebuilds a dictionary that maps each
 * uppercased ID to that entry's text in the chosen language. The language comes from the
 * LocalizationLanguage PlayerPrefs string when that key exists, and otherwise from the device's
 * system language. SwitchLanguage only writes that preference, so a change takes effect once
 * OnUpdateLanguageSetting or another load rebuilds the dictionary that GetText reads.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Localization
{
    public class LocalizationManager
    {
        /// <summary>
        /// ENGLISH is assigned DEFAULT, so both names share value 0 and compare equal. The others
        /// count on from CHINESE_SIMPLIFIED = 1 to SPANISH = 5, and NUM takes 6. Because two names
        /// share 0, ToString on either may give either name, and the preference check accepts both.
        /// </summary>
        public enum ELanguage
        {
            DEFAULT = 0,
            ENGLISH = DEFAULT,
            CHINESE_SIMPLIFIED,
            FRENCH,
            ITALIAN,
            GERMAN,
            SPANISH,
            NUM,
        }

        /// <summary>
        /// Starts at 0 (DEFAULT) and is set by SwitchLanguage. Every dictionary rebuild sets it
        /// again, from the stored preference or the system language rather than from the argument
        /// SwitchLanguage received.
        /// </summary>
        private ELanguage _language;
        public ELanguage LocalizationLanguage
        {
            get { return _language; }
        }
        private static LocalizationManager _instance = null;
        /// <summary>
        /// Created on first access with no locking; all callers share this one instance and its
        /// loaded data.
        /// </summary>
        public static LocalizationManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LocalizationManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Name of the config that the parameterless LoadData asks ConfigLoader for.
        /// </summary>
        private string locPath = "Localization.xml";

        private string localiztionFileName = string.Empty;

        /// <summary>
        /// Private so that instances come only through Instance.
        /// </summary>
        private LocalizationManager()
        {
        }

        /// <summary>
        /// whole localiztion data
        /// </summary>
        private XmlLocalizationList localizationList;

        /// <summary>
        /// Maps each uppercased localization ID to its text in the current language. It is cleared
        /// and refilled on each rebuild, so it holds only one language at a time.
        /// </summary>
        private Dictionary<string, string> locDataDictionary = new Dictionary<string, string>();

        /// <summary>
        /// Fetches the config named by locPath through ConfigLoader and passes its text to
        /// LoadData(string); the result is that overload's success flag.
        /// </summary>
        public bool LoadData()
        {
            if (localiztionFileName == string.Empty)
            {
                localiztionFileName = locPath;
            }
            var data = ConfigLoader.Instance.LoadConfig(locPath);
            return LoadData(data);
        }

        /// <summary>
        /// Parses XML whose root is a localization element holding localization child elements. It
        /// keeps the parsed list for later language switches and rebuilds the dictionary. Any
        /// exception from parsing or rebuilding is logged and yields false.
        /// </summary>
        public bool LoadData(string content)
        {
            bool bSuccess = false;
            TextReader reader = new StringReader(content);
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(XmlLocalizationList));
                System.Object localizationList = serializer.Deserialize(reader);
                // The list is stored before the rebuild, so if the rebuild throws, the new list
                // stays in place while the method still returns false.
                this.localizationList = (XmlLocalizationList)localizationList;
                bSuccess = true;
                _CopyFromListToDictionary(this.localizationList);
            }
            catch (Exception e)
            {
                string exception = e.ToString();
                Debug.LogError(exception);
                bSuccess = false;
            }
            finally
            {
                // Closes the reader whether parsing succeeded or not.
                reader.Close();
            }

            return bSuccess;
        }

        /// <summary>
        /// this method should be called every time after you want to switch language,
        /// since it will only convert and assign to the localiztion data in the memory
        /// you will be able to change language in the scene
        /// </summary>
        /// <param name="languageType"></param>
        public void OnUpdateLanguageSetting(ELanguage languageType)
        {
            // these two functions must be called in the same order.
            SwitchLanguage(languageType);
            // SwitchLanguage has just written the preference that the rebuild reads, so swapping
            // the two calls would rebuild with the old language. A parsed list is reused when
            // present; otherwise a full load parses the config and rebuilds in one step.
            if (localizationList != null)
            {
                _CopyFromListToDictionary(localizationList);
            }
            else
            {
                LoadData();
            }
        }

        /// <summary>
        /// Clears the dictionary, picks one language and copies each entry's text in that language
        /// under its uppercased ID. A stored preference is matched against enum names; without one,
        /// the system language decides. locList must not be null.
        /// </summary>
        private void _CopyFromListToDictionary(XmlLocalizationList locList)
        {
            // Clearing first limits the duplicate check below to the current list, so repeated
            // rebuilds do not flag every ID as repeated.
            locDataDictionary.Clear();

            if (PlayerPrefs.HasKey("LocalizationLanguage"))
            {
                var setting = PlayerPrefs.GetString("LocalizationLanguage");

                // Either name for value 0 counts as English, since the preference may hold either.
                if (setting.Equals(ELanguage.DEFAULT.ToString()) || setting.Equals(ELanguage.ENGLISH.ToString()))
                {
                    _language = ELanguage.DEFAULT;
                    for (int i = 0; i < locList.element.Count; ++i)
                    {
                        XmlLocalizationEntry entry = locList.element[i];
                        // IDs are compared after ToUpper, so entries such as Title and TITLE
                        // collide. The first in list order is kept and each later one is only
                        // logged.
                        if (locDataDictionary.ContainsKey(entry.LocID.ToUpper()))
                        {
                            Debug.LogError("repeated localization ID: " + entry.LocID);
                        }
                        else
                        {
                            // An entry without an English attribute stores null here, which
                            // GetText reports and turns into an empty string.
                            locDataDictionary.Add(entry.LocID.ToUpper(), entry.strEnglish);
                        }
                    }
                }
                else if (setting.Equals(ELanguage.CHINESE_SIMPLIFIED.ToString()))
                {
                    _language = ELanguage.CHINESE_SIMPLIFIED;
                    for (int i = 0; i < locList.element.Count; ++i)
                    {
                        XmlLocalizationEntry entry = locList.element[i];
                        if (locDataDictionary.ContainsKey(entry.LocID.ToUpper()))
                        {
                            Debug.LogError("repeated localization ID: " + entry.LocID);
                        }
                        else
                        {
                            locDataDictionary.Add(entry.LocID.ToUpper(), entry.strChinese);
                        }
                    }
                }
                else if (setting.Equals(ELanguage.FRENCH.ToString()))
                {
                    _language = ELanguage.FRENCH;
                    for (int i = 0; i < locList.element.Count; ++i)
                    {
                        XmlLocalizationEntry entry = locList.element[i];
                        if (locDataDictionary.ContainsKey(entry.LocID.ToUpper()))
                        {
                            Debug.LogError("repeated localization ID: " + entry.LocID);
                        }
                        else
                        {
                            locDataDictionary.Add(entry.LocID.ToUpper(), entry.strFrench);
                        }
                    }
                }
                else if (setting.Equals(ELanguage.ITALIAN.ToString()))
                {
                    _language = ELanguage.ITALIAN;
                    for (int i = 0; i < locList.element.Count; ++i)
                    {
                        XmlLocalizationEntry entry = locList.element[i];
                        if (locDataDictionary.ContainsKey(entry.LocID.ToUpper()))
                        {
                            Debug.LogError("repeated localization ID: " + entry.LocID);
                        }
                        else
                        {
                            locDataDictionary.Add(entry.LocID.ToUpper(), entry.strItalian);
                        }
                    }
                }
                else if (setting.Equals(ELanguage.GERMAN.ToString()))
                {
                    _language = ELanguage.GERMAN;
                    for (int i = 0; i < locList.element.Count; ++i)
                    {
                        XmlLocalizationEntry entry = locList.element[i];
                        if (locDataDictionary.ContainsKey(entry.LocID.ToUpper()))
                        {
                            Debug.LogError("repeated localization ID: " + entry.LocID);
                        }
                        else
                        {
                            locDataDictionary.Add(entry.LocID.ToUpper(), entry.strGerman);
                        }
                    }
                }
                else if (setting.Equals(ELanguage.SPANISH.ToString()))
                {
                    _language = ELanguage.SPANISH;
                    for (int i = 0; i < locList.element.Count; ++i)
                    {
                        XmlLocalizationEntry entry = locList.element[i];
                        if (locDataDictionary.ContainsKey(entry.LocID.ToUpper()))
                        {
                            Debug.LogError("repeated localization ID: " + entry.LocID);
                        }
                        else
                        {
                            locDataDictionary.Add(entry.LocID.ToUpper(), entry.strSpanish);
                        }
                    }
                }
                else
                {
                    // Any other stored string, including an empty one, fills English text and logs
                    // an error afterwards. _language becomes DEFAULT, but the stored preference is
                    // left as it was.
                    _language = ELanguage.DEFAULT;
                    for (int i = 0; i < locList.element.Count; ++i)
                    {
                        XmlLocalizationEntry entry = locList.element[i];
                        if (locDataDictionary.ContainsKey(entry.LocID.ToUpper()))
                        {
                            Debug.LogError("repeated localization ID: " + entry.LocID);
                        }
                        else
                        {
                            locDataDictionary.Add(entry.LocID.ToUpper(), entry.strEnglish);
                        }
                    }
                    Debug.LogError("Language " + setting + " not supported.");
                }
            }
            else
            {
                // With no stored preference, the device language picks the column and is not
                // saved, so each rebuild reads it again until SwitchLanguage stores a choice.
                switch (Application.systemLanguage)
                {
                    // All three Chinese variants read the Chinese column and set
                    // CHINESE_SIMPLIFIED.
                    case (SystemLanguage.ChineseSimplified):
                    case (SystemLanguage.ChineseTraditional):
                    case (SystemLanguage.Chinese):
                        {
                            _language = ELanguage.CHINESE_SIMPLIFIED;
                            for (int i = 0; i < locList.element.Count; ++i)
                            {
                                XmlLocalizationEntry entry = locList.element[i];
                                if (locDataDictionary.ContainsKey(entry.LocID.ToUpper()))
                                {
                                    Debug.LogError("repeated localization ID: " + entry.LocID);
                                }
                                else
                                {
                                    locDataDictionary.Add(entry.LocID.ToUpper(), entry.strChinese);
                                }
                            }
                        }
                        break;
                    case (SystemLanguage.English):
                        {
                            _language = ELanguage.DEFAULT;
                            for (int i = 0; i < locList.element.Count; ++i)
                            {
                                XmlLocalizationEntry entry = locList.element[i];
                                if (locDataDictionary.ContainsKey(entry.LocID.ToUpper()))
                                {
                                    Debug.LogError("repeated localization ID: " + entry.LocID);
                                }
                                else
                                {
                                    locDataDictionary.Add(entry.LocID.ToUpper(), entry.strEnglish);
                                }
                            }
                        }
                        break;
                    case (SystemLanguage.French):
                        {
                            _language = ELanguage.FRENCH;
                            for (int i = 0; i < locList.element.Count; ++i)
                            {
                                XmlLocalizationEntry entry = locList.element[i];
                                if (locDataDictionary.ContainsKey(entry.LocID.ToUpper()))
                                {
                                    Debug.LogError("repeated localization ID: " + entry.LocID);
                                }
                                else
                                {
                                    locDataDictionary.Add(entry.LocID.ToUpper(), entry.strFrench);
                                }
                            }
                        }
                        break;
                    case (SystemLanguage.Italian):
                        {
                            _language = ELanguage.ITALIAN;
                            for (int i = 0; i < locList.element.Count; ++i)
                            {
                                XmlLocalizationEntry entry = locList.element[i];
                                if (locDataDictionary.ContainsKey(entry.LocID.ToUpper()))
                                {
                                    Debug.LogError("repeated localization ID: " + entry.LocID);
                                }
                                else
                                {
                                    locDataDictionary.Add(entry.LocID.ToUpper(), entry.strItalian);
                                }
                            }
                        }
                        break;
                    case (SystemLanguage.German):
                        {
                            _language = ELanguage.GERMAN;
                            for (int i = 0; i < locList.element.Count; ++i)
                            {
                                XmlLocalizationEntry entry = locList.element[i];
                                if (locDataDictionary.ContainsKey(entry.LocID.ToUpper()))
                                {
                                    Debug.LogError("repeated localization ID: " + entry.LocID);
                                }
                                else
                                {
                                    locDataDictionary.Add(entry.LocID.ToUpper(), entry.strGerman);
                                }
                            }
                        }
                        break;
                    case (SystemLanguage.Spanish):
                        {
                            _language = ELanguage.SPANISH;
                            for (int i = 0; i < locList.element.Count; ++i)
                            {
                                XmlLocalizationEntry entry = locList.element[i];
                                if (locDataDictionary.ContainsKey(entry.LocID.ToUpper()))
                                {
                                    Debug.LogError("repeated localization ID: " + entry.LocID);
                                }
                                else
                                {
                                    locDataDictionary.Add(entry.LocID.ToUpper(), entry.strSpanish);
                                }
                            }
                        }
                        break;
                    // Any other system language reads English text, without logging.
                    default:
                        {
                            _language = ELanguage.DEFAULT;
                            for (int i = 0; i < locList.element.Count; ++i)
                            {
                                XmlLocalizationEntry entry = locList.element[i];
                                if (locDataDictionary.ContainsKey(entry.LocID.ToUpper()))
                                {
                                    Debug.LogError("repeated localization ID: " + entry.LocID);
                                }
                                else
                                {
                                    locDataDictionary.Add(entry.LocID.ToUpper(), entry.strEnglish);
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// this function is need to be called after loading localization data, ELanguage is ELanguage type.
        /// </summary>
        public void SwitchLanguage(ELanguage type)
        {
            // Writes the setting when it differs from the current _language or the stored
            // setting, and never rebuilds the dictionary itself.
            if (_language != type || PlayerPrefs.GetString("LocalizationLanguage") != type.ToString())
            {
                // Stores the enum name, such as GERMAN; for value 0 this may be DEFAULT or
                // ENGLISH, and the rebuild accepts both. The dictionary keeps its old language
                // until a rebuild.
                PlayerPrefs.SetString("LocalizationLanguage", type.ToString());
                _language = type;
            }
        }

        /// <summary>
        /// using this function to get a specific localized text, input will be the localization ID defined in nrxml
        /// </summary>
        public string GetText(string locId)
        {
            string text = "#MissingText#";

            // locId must be non-null. The lookup uses its uppercased form to match the uppercased
            // keys, so title and TITLE return the same text.
            string id = locId.ToUpper();
            if (locDataDictionary.ContainsKey(id))
            {
                // An ID whose entry lacked the current language's attribute maps to null. That
                // case logs an error and returns an empty string, skipping the newline step.
                if (locDataDictionary[id] == null)
                {
                    Debug.LogError("loc id:" + id + "has no value!");
                    return string.Empty;
                }
                text = locDataDictionary[id];
            }
            else
            {
                Debug.LogWarning("This localization id is not found: " + id + "!!!");
                // An unknown ID returns this lowercase marker after a warning, so missing text
                // shows on screen instead of throwing.
                text = "#missingtext#";
            }

            // replace "\n" with "enter"
            if (text.Split(new char[] { '\\', 'n' }).Length > 0)
            {
                // Turns each two-character sequence of a backslash followed by n, as written in
                // the XML attribute, into a real newline. For example, Line1\nLine2 becomes two
                // lines.
                text = text.Replace("\\n", "\n");
            }

            return text;
        }

        #region Inner Class
        /// <summary>
        /// One row of the XML: the ID attribute plus one attribute per language, and any absent
        /// attribute leaves its property null. XmlSerializer needs the public parameterless
        /// constructor.
        /// </summary>
        public class XmlLocalizationEntry
        {
            public XmlLocalizationEntry()
            {
            }

            [XmlAttribute("ID")]
            public string LocID { get; set; }

            [XmlAttribute("Chinese")]
            public string strChinese { get; set; }

            [XmlAttribute("English")]
            public string strEnglish { get; set; }

            [XmlAttribute("French")]
            public string strFrench { get; set; }

            [XmlAttribute("Italian")]
            public string strItalian { get; set; }

            [XmlAttribute("German")]
            public string strGerman { get; set; }

            [XmlAttribute("Spanish")]
            public string strSpanish { get; set; }

            /// <summary>
            /// Receives the element's inner text, if any; the dictionary build does not read it.
            /// </summary>
            [XmlText]
            public string LineNum { get; set; }
        }

        /// <summary>
        /// Matches the root element localization. Each child element also named localization
        /// becomes one XmlLocalizationEntry in element, in document order, which decides which
        /// duplicate is kept.
        /// </summary>
        [Serializable]
        [XmlRoot("localization")]
        public class XmlLocalizationList
        {
            [XmlElement("localization")]
            public List<XmlLocalizationEntry> element = new List<XmlLocalizationEntry>();
        }
        #endregion Inner Class
    }
}
