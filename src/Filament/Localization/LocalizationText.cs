/*
 * Writes the translation for its key into a sibling Text component, using the first
 * LocalizationManager found in the scene. With autoUpdate set, the text is refreshed in Start and
 * on inspector edits; calling UpdateText refreshes it at any time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Filament.Localization {
    [RequireComponent(typeof(Text))]
    public class LocalizationText : MonoBehaviour {
		[Tooltip("If true, the text component is automatically updated when the key is changed.")]
		public bool autoUpdate = true;
		[Tooltip("The localization key.")]
        public LocalizationKey key;
        private LocalizationManager _manager;
        private Text _text;

        private void Start() {
            _text = GetComponent<Text> ();
            _manager = FindObjectOfType<LocalizationManager> ();
            if (_manager == null) {
                Debug.LogError ("LocalizationManager not found!");
            }
            if (autoUpdate) {
                UpdateText ();
            }
        }

        private void OnValidate() {
            _manager = FindObjectOfType<LocalizationManager> ();
            _text = GetComponent<Text> ();
            if (autoUpdate) {
                UpdateText ();
            }
        }

        public void UpdateText() {
            // Does nothing until the manager has loaded a file; after that, a null or unknown key
            // shows missingKey.
            if (_manager != null && _manager.isInitialized && _text != null) {
                _text.text = key != null && _manager.HasKey (key) ? _manager.GetString (key) : _manager.missingKey;
            }
        }
    } 
}
