/*
 * Loads one XML language file into a dictionary from key to text and answers lookups from it. The
 * last instance to run Awake becomes the static instance. The file is loaded in Awake and again on
 * every inspector change in the editor, and each load replaces the whole table. Lookups return
 * null when nothing is loaded and the missingKey text when a key is absent.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System.Linq;

namespace Filament.Localization {
    public class LocalizationManager : MonoBehaviour {
		[Tooltip("The initial language file to load.")]
		public TextAsset file;
		[Tooltip ("The string used when a key is missing from the language file.")]
		public string missingKey = "Missing localization key!";
        /// <summary>
        /// Null until a file has loaded; isInitialized reports exactly this.
        /// </summary>
        private Language _language;

        public static LocalizationManager instance {
            get;
            private set;
        }

        public bool isInitialized {
            get {
                return _language != null;
            }
        }

        private void Awake() {
            instance = this;
            LoadFile (file);
        }

        private void OnValidate() {
            LoadFile (file);
        }

        public void LoadFile(TextAsset file) {
            // A null asset leaves the current table untouched.
            if (file == null) {
                return;
            }
            XmlDocument doc = new XmlDocument ();
            // With no resolver, external resources referenced by the XML are not fetched.
            doc.XmlResolver = null;
            doc.LoadXml (file.text);
            // Expects a root element named language whose children each carry an id attribute;
            // each child's inner text is the translation.
            XmlNode nodes = doc ["language"];
            // The name and code are left empty.
            _language = new Language (string.Empty, string.Empty);

            foreach (XmlNode node in nodes) {
                if (node.NodeType == XmlNodeType.Comment) {
                    continue;
                }
                string key = node.Attributes ["id"].Value;
                // The key none is rejected with a warning, and so are later duplicates, so the
                // first entry for a key wins.
                if (key == "none") {
                    Debug.LogWarning ("The key 'none' is a reserved keyword!");
                    continue;
                }
                if (_language.strings.ContainsKey (key)) {
                    Debug.LogWarning ("The key '" + key + "' has duplicates!");
                    continue;
                }
                _language.strings.Add (key, node.InnerText);
            }
        }

        public bool HasKey(string key) {
            if (_language == null) {
                return false;
            }
            return _language.strings.ContainsKey (key);
        }

        /// <summary>
        /// The LocalizationKey overloads look up key.value and otherwise behave like the string
        /// versions.
        /// </summary>
        public bool HasKey(LocalizationKey key) {
            if (_language == null) {
                return false;
            }
            return _language.strings.ContainsKey (key.value);
        }

        public string GetString(string key) {
            if (_language == null) {
                return null;
            }
            if (!_language.strings.ContainsKey (key)) {
                return missingKey;
            }
            return _language.strings [key];
        }

        public string GetString(LocalizationKey key) {
            if (_language == null) {
                return null;
            }
            if (!_language.strings.ContainsKey (key.value)) {
                return missingKey;
            }
            return _language.strings [key.value];
        }

        /// <summary>
        /// Gets all of the loaded keys.
        /// </summary>
        /// <returns>List of keys.</returns>
        public string[] GetKeys() {
            // Returns null, not an empty array, when nothing is loaded.
            if (_language == null) {
                return null;
            }
            return _language.strings.Keys.ToArray ();
        }

        /// <summary>
        /// Gets the number of localized strings.
        /// </summary>
        /// <returns>The number of localized strings.</returns>
        public int GetNumKeys() {
            if (_language == null) {
                return 0;
            }
            return _language.strings.Count;
        }

        private class Language {
            public string name;
            public string code;
            public Dictionary<string, string> strings;

            public Language(string name, string code) {
                this.name = name;
                this.code = code;
                strings = new Dictionary<string, string> ();
            }
        }
    } 

}
