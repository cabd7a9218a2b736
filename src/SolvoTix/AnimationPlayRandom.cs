using UnityEngine;

namespace SolvoTix {
    public class AnimationPlayRandom : StateMachineBehaviour {
        [SerializeField, Tooltip("Název int proměnné udávající identifikátor animace")]
        private string animationId;
        [Tooltip("Počet animací pod SubstateMachine"), SerializeField]
        private int animationsCount;
        [Tooltip("Bez opakování?"), SerializeField]
        private bool withRepeating;
        int lastAnimId;

        public override void OnStateMachineEnter(Animator pAnimator, int pStateMachinePathHash) {
            pAnimator.SetInteger(animationId, GetRandomId());
        }

        public override void OnStateEnter(Animator pAnimator, AnimatorStateInfo pStateInfo, int pLayerIndex) {
            pAnimator.SetInteger(animationId, GetRandomId());
        }

        int GetRandomId() {
            if(withRepeating) {
                lastAnimId = GetNonRepeating();
                return lastAnimId;
            }
            // The max is exclusive: 3 clips give ids 0, 1 or 2.
            return Random.Range(0, animationsCount);
        }

        int GetNonRepeating() {
            // With 0 or 1 clips there is no other id to pick, so re-rolling would never end.
            if(animationsCount <= 1) {
                return Random.Range(0, animationsCount);
            }
            int id = Random.Range(0, animationsCount);
            // When withRepeating is true, the id just played is re-rolled, so two plays in a row
            // never match.
            return id == lastAnimId ? GetNonRepeating() : id;
        }
    }
}
