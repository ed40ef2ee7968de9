// Stand-in for Unity's API: log, application, input, resources, sorting layers and the scripts' attributes.
// Not Unity's code; written from the game's calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public enum KeyCode
    {
        Escape = 27,
        BackQuote = 96
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message, null);

        public static void LogWarning(object message) => Write(LogType.Warning, message, null);

        public static void LogError(object message) => Write(LogType.Error, message, null);

        internal static void Write(LogType type, object message, string stackTrace)
        {
            string condition = message?.ToString() ?? "Null";
            stackTrace ??= new StackTrace(2, true).ToString();
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(type == LogType.Log ? condition : type + ": " + condition);
            Application.Raise(condition, stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceivedThreaded;

        // The host sets it (the save folder).
        public static string persistentDataPath { get; set; } = ".";

        internal static void Raise(string condition, string stackTrace, LogType type) => logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
    }

    public static class Input
    {
        /// <summary>
        /// A button the host has not pressed gives false here, even one that was never set up;
        /// Unity throws an ArgumentException for a button missing from its input settings.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => Host.pressed.Contains(buttonName);

        public static bool GetKeyDown(KeyCode key) => Host.pressed.Contains(key.ToString());
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Host.Resource(path) as T;
    }

    public struct SortingLayer
    {
        private static readonly List<string> names = new List<string>();

        public static int NameToID(string name)
        {
            lock (names)
            {
                if (!names.Contains(name))
                {
                    names.Add(name);
                }
                return names.IndexOf(name);
            }
        }
    }

    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped here; Unity keeps it in the attribute's header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }

        public string menuName { get; set; }

        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }
}
