/*
 * Plays sounds by name from a Resources folder. Each sound gets its own object with an AudioSource
 * and a SoundInterface, which is destroyed when the sound stops. One music track plays at a time.
 * PreLoadAsync loads clips ahead of use; Play loads any clip not yet loaded.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Filament.Audio {
    public static class SoundManager {
        public class Configuration {
            [Tooltip("Folder under Resources that holds the sounds.")]
            public string directory = string.Empty;
        }

        public static Configuration configuration = new Configuration ();

        private static Dictionary<string, ResourceRequest> _requests = new Dictionary<string, ResourceRequest> ();

        /// <summary>
        /// The music track playing, if any.
        /// </summary>
        public static SoundInterface music { get; private set; }

        public static void PreLoadAsync(string name) {
            if (!_requests.ContainsKey (name)) {
                _requests.Add (name, Resources.LoadAsync<AudioClip> (configuration.directory + name));
            }
        }

        /// <summary>
        /// Plays a sound once, or looped. A sound that isn't found logs a warning and plays nothing.
        /// </summary>
        public static SoundInterface Play(string name, bool loop = false) {
            PreLoadAsync (name);
            AudioClip clip = _requests [name].asset as AudioClip;
            if (clip == null) {
                Debug.LogWarning ("Sound '" + configuration.directory + name + "' not found!");
            }
            GameObject go = new GameObject ("Sound " + name);
            AudioSource source = go.AddComponent<AudioSource> ();
            source.clip = clip;
            source.loop = loop;
            source.Play ();
            return go.AddComponent<SoundInterface> ();
        }

        /// <summary>
        /// Stops the music playing and plays another, looped.
        /// </summary>
        public static SoundInterface PlayMusic(string name) {
            if (music != null) {
                music.Stop ();
            }
            music = Play (name, true);
            return music;
        }
    }
}
