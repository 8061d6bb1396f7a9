/*
 * Wraps one translation key string so it can be serialized as a field.
 */
using System;

namespace Filament.Localization {
    [Serializable]
    public class LocalizationKey {

        public string value;

        public LocalizationKey(string value) {
            this.value = value;
        }
    }
}
