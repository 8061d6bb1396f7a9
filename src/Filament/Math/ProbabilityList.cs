/*
 * Holds a serialized list of named elements, each with a probability and a lock flag, and reads
 * probabilities back by position or by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Filament.Math {
    /// <summary>
    /// A list of weighted values.
    /// </summary>
    [Serializable]
    [AddComponentMenu("Filament/Math/Probablity List")]
    public class ProbabilityList {
        [Serializable]
        public class Element {
            public string name;
            public float probability;
            public bool isLocked;

            public Element() {
                name = string.Empty;
                probability = 0;
                isLocked = false;
            }
        }

        [SerializeField]
        private float _min;
        [SerializeField]
        private float _max = 1;
        [HideInInspector]
        [SerializeField]
        private List<Element> _values;

        /// <summary>
        /// Gets the probability of an element at a given index.
        /// </summary>
        /// <returns>The probability.</returns>
        /// <param name="index">The index of the value.</param>
        public float Get(int index) {
            // An index outside the list throws ArgumentOutOfRangeException.
            return _values [index].probability;
        }

        /// <summary>
        /// Gets the probability of an element with a given name.
        /// </summary>
        /// <returns>The probability.</returns>
        /// <param name="name">The name of the value.</param>
        public float Get(string name) {
            // A linear search in which the first element with an equal name wins.
            foreach (Element element in _values) {
                if (element.name == name) {
                    return element.probability;
                }
            }
            // NaN marks an absent name; because NaN compares unequal to everything, callers must
            // test for it with float.IsNaN.
            return float.NaN;
        }
    }
}
