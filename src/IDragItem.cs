/*
 * Declares a single CheckActivation method that takes a forceSetActive flag.
 */
using UnityEngine;

namespace TELRELOR
{
    public interface IDragItem
    {
        void CheckActivation(bool forceSetActive);
    }
}
