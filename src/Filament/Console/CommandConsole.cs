/*
 * Runs a text command console in Unity UI. Typed input goes through CommandParserUtility, and each
 * result, error or captured engine log becomes a new Text object under the results container; one
 * frame later the scroll view moves to the bottom. Awake builds the case-insensitive parser, wires
 * the optional buttons and toggles, and subscribes to Application.logMessageReceived, and Start
 * then hides the console. Update always reads the toggle key, but Return, the arrow keys and Tab
 * work only while the console is shown. The arrow keys walk the parser's history list, which
 * stores the newest command first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Filament.Console {
    public class CommandConsole : MonoBehaviour {
        [Header("References")]
        [SerializeField]
        [Tooltip("The parent game object of the console. This object is enabled/disabled with the toggle key.")]
        private Transform _console;
        [SerializeField]
        [Tooltip("The text where command results will be printed.")]
        private ScrollRect _scrollRect;
        [SerializeField]
        [Tooltip("The container to place new text.")]
        private Transform _results;
        [SerializeField]
        [Tooltip("The input field where the user enters commands.")]
        private InputField _inputField;
        [SerializeField]
        [Tooltip("Button used to submit commands.")]
        private Button _submitButton;
        [SerializeField]
        [Tooltip("Optional button that shows/hides the console.")]
        private Button _toggleButton;
        [SerializeField]
        [Tooltip("Optional button that clears the console.")]
        private Button _clearButton;
        [SerializeField]
        [Tooltip("Optional button that toggles the printing of unity logs.")]
        private Toggle _logsToggle;
        [SerializeField]
        [Tooltip("Optional button that toggles the printing of unity warnings.")]
        private Toggle _warningsToggle;
        [SerializeField]
        [Tooltip("Optional button that toggles the printing of unity errors.")]
        private Toggle _errorsToggle;
        [SerializeField]
        [Tooltip("Enables/disables showing of logs.")]
        private bool _printLogs;
        [SerializeField]
        [Tooltip("Enables/disables showing of warnings.")]
        private bool _printWarnings;
        [SerializeField]
        [Tooltip("Enables/disables showing of errors.")]
        private bool _printErrors;
        [SerializeField]
        [Tooltip("If true, the toggle button must be double tapped in order to be opened.")]
        private bool _doubleTapToggle;
        [Header("Settings")]
        [SerializeField]
        [Tooltip("The number of commands to keep in history.")]
        private int _commandHistory = 100;
        [SerializeField]
        [Tooltip("The key used to toggle the console.")]
        private KeyCode _toggleKey = KeyCode.BackQuote;
        public CommandParserUtility commands { get; private set; }
        public Action onShow;
        public Action onHide;
        /// <summary>
        /// The longest text given to one Text object; AddMessage splits longer messages across
        /// several objects of at most this many characters.
        /// </summary>
        private readonly int MAX_TEXT_CHARS = 16000;
        /// <summary>
        /// The history entry shown while browsing with the arrow keys; null means the user isn't
        /// browsing, so the next Up press starts from the newest command.
        /// </summary>
        private LinkedListNode<string> _currentNode;
        /// <summary>
        /// Time of the last toggle-button click, read only in double-tap mode.
        /// </summary>
        private float _lastToggleTime;

        private void Awake() {
            // Passing true as the second argument makes command names case-insensitive, because
            // registered names are stored lowercased.
            commands = new CommandParserUtility (_commandHistory, true);
            _submitButton.onClick.AddListener (HandleOnSubmitClick);
            if (_toggleButton != null) {
                _toggleButton.onClick.AddListener (HandleToggleClick);
            }
            if (_clearButton != null) {
                _clearButton.onClick.AddListener (HandleOnClearClick);
            }
            if (_logsToggle != null) {
                _logsToggle.isOn = _printLogs;
                _logsToggle.onValueChanged.AddListener (HandleOnLogsToggled);
            }
            if (_warningsToggle != null) {
                _warningsToggle.isOn = _printWarnings;
                _warningsToggle.onValueChanged.AddListener (HandleOnWarningsToggled);
            }
            if (_errorsToggle != null) {
                _errorsToggle.isOn = _printErrors;
                _errorsToggle.onValueChanged.AddListener (HandleOnErrorsToggled);
            }
            // From here on, engine log messages reach HandleOnLog, but they are printed only for
            // the types whose flag is on.
            Application.logMessageReceived += HandleOnLog;
            // Removes any children the results container already held in the scene, so the console
            // starts empty.
            HandleOnClearClick ();
        }

        private void Start() {
            // The console always starts hidden; ToggleConsole is what shows it.
            _console.gameObject.SetActive (false);
        }

        public void ExecuteCommand(string rawCommand) {
            // Blank or whitespace-only input is dropped before parsing, so it never reaches
            // history.
            if (rawCommand.Trim().Length == 0) {
                return;
            }
            try {
                // Echoes the command after ">" and puts the result on the next line; ParseCommand
                // has already recorded the raw text in history before running the command.
                AddMessage (">" + rawCommand + "\n" + commands.ParseCommand (rawCommand));
            } catch (Exception e) {
                // An unknown command throws KeyNotFoundException in the parser, and a macro with a
                // reserved name throws from SetCommand; both end up here as a printed error
                // instead of escaping.
                AddMessage ("Error executing command! " + e.Message);
            }
        }

        public void AddMessage(string text) {
            List<string> textList = new List<string> ();
            // Example: a 35,000-character message becomes portions of 16,000, 16,000 and 3,000
            // characters, each in its own Text object.
            while (text.Length > MAX_TEXT_CHARS) {
                textList.Add (text.Substring (0, MAX_TEXT_CHARS));
                text = text.Remove (0, MAX_TEXT_CHARS);
            }
            textList.Add (text);

            foreach (var textPortion in textList) {
                GameObject go = new GameObject ("Text");
                Text t = go.AddComponent<Text> ();
                t.font = Resources.GetBuiltinResource<Font> ("Arial.ttf");
                t.fontSize = 30;
                t.text = textPortion;
                // SetParent keeps the world position by default, so local position and scale are
                // reset afterwards to sit the text inside the container's layout.
                go.transform.SetParent (_results);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
            }
            // The scroll waits a frame inside the coroutine so that layout can first grow the
            // content to include the new text.
            StartCoroutine (ScrollToBottom ());
        }

        private void Update() {
            // The toggle key is checked even while the console is hidden, which is how the console
            // gets opened.
            if (Input.GetKeyDown (_toggleKey)) {
                ToggleConsole ();
            }
            if (_console.gameObject.activeSelf) {
                // The else-if chain handles at most one of these keys per frame.
                if (Input.GetKeyDown (KeyCode.Return)) {
                    SubmitCommand ();
                } else if (Input.GetKeyDown (KeyCode.UpArrow)) {
                    PreviousCommand ();
                } else if (Input.GetKeyDown (KeyCode.DownArrow)) {
                    NextCommand ();
                } else if (Input.GetKeyDown (KeyCode.Tab)) {
                    AutoCompleteCommand ();
                }
            }
        }

        private void HandleOnLogsToggled(bool value) {
            _printLogs = value;
        }

        private void HandleOnWarningsToggled(bool value) {
            _printWarnings = value;
        }

        private void HandleOnErrorsToggled(bool value) {
            _printErrors = value;
        }

        private void HandleOnLog(string logString, string stackTrace, LogType type) {
            // Only the Log, Warning and Error types are considered; Assert and Exception messages
            // are never printed.
            if ((_printLogs && type == LogType.Log) ||
                (_printWarnings && type == LogType.Warning) ||
                (_printErrors && type == LogType.Error)) {
                // The fields aren't zero-padded, so 9:05:03 appears as "9:5:3".
                var dateString = DateTime.Now.TimeOfDay.Hours + ":" + DateTime.Now.TimeOfDay.Minutes + ":" + DateTime.Now.TimeOfDay.Seconds;
                AddMessage ("[" + dateString + "] " + type + ": " + logString + "\n" + stackTrace);
            }
        }

        private IEnumerator ScrollToBottom() {
            yield return null; // Wait for next frame
            // Scrolls only when the content is taller than the viewport; a normalized position of
            // 0 is the bottom.
            if (_scrollRect.content.GetComponent<RectTransform> ().rect.height > _scrollRect.GetComponent<RectTransform> ().rect.height) {
                _scrollRect.verticalNormalizedPosition = 0;
            } 
        }

        private void HandleOnClearClick() {
            // Destroy takes effect at the end of the frame, so the children being walked here stay
            // in place during the loop.
            foreach (Transform t in _results) {
                Destroy (t.gameObject);
            }
            // Waits a frame for the removed children to be gone, then moves to the top, where the
            // normalized position is 1.
            StartCoroutine (ResetScroll ());
        }

        private IEnumerator ResetScroll() {
            yield return null; // Wait for next frame
            _scrollRect.verticalNormalizedPosition = 1;
        }

        private void HandleOnSubmitClick() {
            SubmitCommand ();
        }

        private void HandleToggleClick() {
            if (_doubleTapToggle) {
                // A click toggles only when it comes within 0.25 seconds of the previous click,
                // and every click restarts that window. For example, clicks at 0.0 and 0.2 seconds
                // toggle on the second click.
                if (Time.time < _lastToggleTime + 0.25f) {
                    ToggleConsole ();
                }
                _lastToggleTime = Time.time;
            } else {
                ToggleConsole ();
            }
        }

        private void PreviousCommand() {
            if (_currentNode == null) {
                // History holds the newest command first, so the first Up press shows the newest
                // entry. Later presses follow Next toward older entries and stop at the oldest.
                if (commands.history.First != null) {
                    _currentNode = commands.history.First;
                    _inputField.text = _currentNode.Value;
                    _inputField.textComponent.text = _currentNode.Value;
                    // Puts the caret at the end without selecting, so the user can keep typing
                    // after the recalled command.
                    _inputField.MoveTextEnd (false);
                }
            } else {
                if (_currentNode.Next != null) {
                    _currentNode = _currentNode.Next;
                    _inputField.text = _currentNode.Value;
                    _inputField.textComponent.text = _currentNode.Value;
                    _inputField.MoveTextEnd (false);
                }
            }
        }

        private void NextCommand() {
            // Does nothing when the user isn't browsing history.
            if (_currentNode != null) {
                // Pressing Down on the newest entry leaves browsing and clears the field;
                // otherwise it moves back toward newer entries.
                if (_currentNode.Previous == null) {
                    _currentNode = null;
                    _inputField.text = string.Empty;
                    _inputField.textComponent.text = string.Empty;
                    _inputField.MoveTextEnd (false);
                } else {
                    _currentNode = _currentNode.Previous;
                    _inputField.text = _currentNode.Value;
                    _inputField.textComponent.text = _currentNode.Value;
                    _inputField.MoveTextEnd (false);
                }
            }
        }

        private void AutoCompleteCommand() {
            // Empty input would match every command, so it is ignored.
            if (_inputField.text == null || _inputField.text == string.Empty) {
                return;
            }
            
            List<string> lib = commands.FindCommandsStartWith (_inputField.text);

            // A single match replaces the input with the full name, several matches are listed in
            // the output, and no match does nothing.
            if (lib.Count == 1) {
                _inputField.text = lib [0];
                _inputField.MoveTextEnd (false);
            } else if (lib.Count > 1) {
                var result = "Matching commands:";
                foreach (string s in lib) {
                    result += ("\n" + s);
                }
                AddMessage (result);
            }
        }

        private void SubmitCommand() {
            ExecuteCommand (_inputField.text);
            _inputField.text = string.Empty;
            // Resets browsing so the next Up press starts again at the newest entry, which is now
            // the command just submitted when history is enabled.
            _currentNode = null;
        }

        private void ToggleConsole() {
            if (_console.gameObject.activeSelf) {
                _console.gameObject.SetActive (false);
                // Input focus and any typed text are dropped when hiding, so reopening starts with
                // an empty field.
                _inputField.DeactivateInputField ();
                _inputField.text = string.Empty;
                if (onHide != null) {
                    onHide ();
                }
            } else {
                // The scroll coroutine runs on this component and waits a frame before acting, so
                // it scrolls the log once the console is visible.
                StartCoroutine (ScrollToBottom ());
                _console.gameObject.SetActive (true);
                if (onShow != null) {
                    onShow ();
                }
            }
        }
    }
}
