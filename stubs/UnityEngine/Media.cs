/*
 * Stand-in for Unity's assets and media: TextAsset, Sprite, Font, AudioClip and AudioSource (no
 * audio output: a source plays for its clip's length), Texture2D (reads the stand-in screen, a
 * blank buffer, and encodes real JPEGs with StbImageWriteSharp), Camera, Canvas, the Animator with
 * its parameters and state behaviours, and WWW, the scripts' way to the web, over HttpClient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }

    public class Sprite : Object
    {
    }

    public class Font : Object
    {
    }

    public class AudioClip : Object
    {
        internal AudioClip() { }

        /// <summary>Reads the length from a WAV file's header; a blank placeholder lasts no time.</summary>
        internal AudioClip(byte[] wav)
        {
            int byteRate = BitConverter.ToInt32(wav, 28);
            length = byteRate == 0 ? 0 : (wav.Length - 44) / (float)byteRate;
        }

        public float length { get; private set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public float time;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            time = 0;
            isPlaying = clip != null;
        }

        public void Stop() { isPlaying = false; }

        internal override void OnEngineUpdate()
        {
            if (!isPlaying)
                return;
            time += Time.deltaTime;
            if (time >= clip.length && !loop)
                isPlaying = false;
        }
    }

    public class Texture2D : Object
    {
        private readonly byte[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new byte[width * height * 3];
        }

        public int width { get; private set; }
        public int height { get; private set; }

        /// <summary>The stand-in screen has no renderer: its pixels are black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Array.Clear(_pixels, 0, _pixels.Length);
        }

        public void Apply() { }

        public byte[] EncodeToJPG(int quality = 75)
        {
            using MemoryStream stream = new MemoryStream();
            new ImageWriter().WriteJpg(_pixels, width, height, ColorComponents.RedGreenBlue, stream, quality);
            return stream.ToArray();
        }
    }

    public class Camera : Behaviour
    {
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// Keeps parameters, and one state at a time: Play enters a state, whose behaviours get enter,
    /// update each frame (normalized time rising by deltaTime / stateLength) and exit.
    /// </summary>
    public class Animator : Behaviour
    {
        [SerializeField]
        private StateMachineBehaviour[] _behaviours = new StateMachineBehaviour[0];
        [SerializeField]
        private float _stateLength = 1;
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private AnimatorStateInfo _state;

        public string currentState { get; private set; }

        // As in Unity, each animator gets its own copies of the state behaviours.
        internal override void OnEngineAwake()
        {
            _behaviours = _behaviours.Select(b => Instantiate(b)).ToArray();
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour { return _behaviours.OfType<T>().ToArray(); }

        public void SetBool(string name, bool value) { _bools[name] = value; }
        public void SetTrigger(string name) { _bools[name] = true; }

        public void Play(string stateName)
        {
            if (currentState != null)
            {
                foreach (StateMachineBehaviour b in _behaviours)
                    b.OnStateExit(this, _state, 0);
            }
            currentState = stateName;
            _state = new AnimatorStateInfo();
            foreach (StateMachineBehaviour b in _behaviours)
                b.OnStateEnter(this, _state, 0);
        }

        internal override void OnEngineUpdate()
        {
            if (currentState == null)
                return;
            _state.normalizedTime += Time.deltaTime / _stateLength;
            foreach (StateMachineBehaviour b in _behaviours)
                b.OnStateUpdate(this, _state, 0);
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    /// <summary>GET, or POST with a form; done when the answer or the error is in.</summary>
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient _client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task _task;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            _task = Send(form);
        }

        public string url { get; private set; }
        public string text { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return _task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        private async Task Send(WWWForm form)
        {
            try
            {
                HttpResponseMessage response = form == null
                    ? await _client.GetAsync(url)
                    : await _client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                text = string.Empty;
                error = e.Message;
            }
        }
    }
}
