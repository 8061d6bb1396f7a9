/*
 * In Awake, sets the active state of its own object, its children, or both, recursing through each
 * subtree. Any descendant that carries its own ActivateOnAwake is skipped together with everything
 * below it.
 */
using UnityEngine;

namespace Filament.Util {
    [AddComponentMenu("Filament/Util/Activate On Awake")]
    public class ActivateOnAwake : MonoBehaviour {
        [Tooltip("Determines what game objects are affected.")]
        [SerializeField]
        private Mode _mode;
        [Tooltip("Determines if the affected objects are activated or deactivated.")]
        [SerializeField]
        private bool _active = true;

        enum Mode {
            Both,
            Self,
            Children
        }

        private void Awake() {
            // Both changes this object even though it holds the script, because ignoreScript is
            // true only at the root.
            if (_mode == Mode.Both) {
                SetActiveRecursively (gameObject, _active, true);
            } else if (_mode == Mode.Children) {
                // Children handles each direct child and its subtree but never this object.
                foreach (Transform t in gameObject.transform) {
                    SetActiveRecursively (t.gameObject, _active, false);
                }
            } else if (_mode == Mode.Self) {
                gameObject.SetActive (_active);
            }
        }

        /// <summary>
        /// Activates or deactivates a game object and all of its children.
        /// </summary>
        /// <param name="rootObject">The root game object to change.</param>
        /// <param name="active">Set activity of the game object.</param>
        /// <param name="ignoreScript">If set to <c>true</c> the object is changed even if it has this script; otherwise objects with this script are skipped.</param>
        private void SetActiveRecursively(GameObject rootObject, bool active, bool ignoreScript) {
            // Example: take A (mode Both) with child B, whose child C carries its own
            // ActivateOnAwake and has child D. A and B change, while C and D are left as they are.
            if (ignoreScript || rootObject.GetComponent<ActivateOnAwake> () == null) {
                rootObject.SetActive (active);
                foreach (Transform t in rootObject.transform) {
                    SetActiveRecursively (t.gameObject, active, false);
                }
            }
        }
    
    }
}
