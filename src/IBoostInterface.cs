/*
 * Matches Unity's trigger callback signatures, so implementing MonoBehaviours receive these calls
 * from physics.
 */
using UnityEngine;

namespace TELRELOR
{
    public interface IBoostInterface
    {
        void OnTriggerEnter(Collider collider);
        void OnTriggerExit(Collider collider);
    }
}
