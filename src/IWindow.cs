/*
 * Declares a window contract covering camera layer setup, showing with a completion callback,
 * hiding, and a hidden notification.
 */
using UnityEngine;
using System;

namespace TELRELOR
{
    public interface IWindow
    {
        void SetCameraLayer();
        void ShowWindow(bool show, System.Action OnActionEnd);
        void HideWindow();
        void OnWindowHidden();
    }
}
