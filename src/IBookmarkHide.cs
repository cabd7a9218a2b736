/*
 * Declares a contract for objects that can be hidden and shown again.
 */
using UnityEngine;

namespace TELRELOR
{
    public interface IBookmarkHide
    {
        void Hide();
        void Show();
    }
}
