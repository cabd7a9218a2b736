/*
 * Base component that asserts its startObject and effectObject are assigned in Start and has an
 * empty virtual ShowEffect for subclasses.
 */
using UnityEngine;
using Libs;

namespace TELRELOR {
    public class FXGameEffect : MonoBehaviour {
        public GameObject startObject;
        public GameObject effectObject;

        public virtual void Start() {
            Assert.IsAssigned(startObject);
            Assert.IsAssigned(effectObject);
        }

        public virtual void ShowEffect(GameObject toObject, System.Action OnEnd) {
        }
    }
}
