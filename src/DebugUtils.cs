/*
 * Log and LogError have empty bodies, so every message is dropped.
 */
using UnityEngine;

namespace TELRELOR
{
    public class DebugUtils
    {
        public static void Log(object message)
        {
        }

        public static void LogError(object message)
        {
        }
    }
}
