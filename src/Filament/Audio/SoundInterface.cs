/*
 * A handle on one playing sound: its volume, a fade of that volume, and Stop. The sound's object
 * is destroyed once it has stopped or finished.
 */
using System.Collections;
using UnityEngine;

namespace Filament.Audio {
    [RequireComponent(typeof(AudioSource))]
    public class SoundInterface : MonoBehaviour {
        private AudioSource _source;
        private Coroutine _fade;

        private void Awake() {
            _source = GetComponent<AudioSource> ();
        }

        public float volume {
            get { return _source.volume; }
            set { _source.volume = value; }
        }

        private void Update() {
            if (!_source.isPlaying) {
                Destroy (gameObject);
            }
        }

        public void Stop() {
            _source.Stop ();
            Destroy (gameObject);
        }

        /// <summary>
        /// Moves the volume to the target over the duration, in seconds.
        /// </summary>
        public void Fade(float target, float duration) {
            if (_fade != null) {
                StopCoroutine (_fade);
            }
            _fade = StartCoroutine (Fade_CR (target, duration));
        }

        private IEnumerator Fade_CR(float target, float duration) {
            float start = _source.volume;
            Utils.Timer timer = new Utils.Timer (duration, true);
            while (!timer.complete && duration > 0) {
                timer.Update (Time.deltaTime);
                _source.volume = start + (target - start) * timer.percent;
                yield return null;
            }
            _source.volume = target;
            _fade = null;
        }
    }
}
