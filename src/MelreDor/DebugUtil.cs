/*
 * Passes messages and exceptions straight to Unity's Debug log, adding nothing of its own.
 */
using System;
using UnityEngine;

namespace MelreDor
{
    public static class DebugUtil
    {
        public static void Log(string message)
        {
            Debug.Log(message);
        }

        public static void LogException(Exception exception)
        {
            Debug.LogException(exception);
        }
    }
}
