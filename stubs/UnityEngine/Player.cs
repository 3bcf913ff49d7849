// Stands in for the Unity player's host services: Debug (log to standard error), Application, Screen, Input,
// SystemInfo, the Android Java bridge (absent off Android) and the enums/attributes the game names.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write(message + string.Empty, string.Empty, LogType.Log); }
        public static void LogWarning(object message) { Write(message + string.Empty, string.Empty, LogType.Warning); }
        public static void LogError(object message) { Write(message + string.Empty, new System.Diagnostics.StackTrace(1).ToString(), LogType.Error); }
        public static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace + string.Empty, LogType.Exception);
        }

        static void Write(string text, string stackTrace, LogType type)
        {
            string prefix = type == LogType.Log ? string.Empty : type + ": ";
            Console.Error.WriteLine(prefix + text + (type == LogType.Exception ? "\n" + stackTrace : string.Empty));
            Application.Raise(text, stackTrace, type);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        // The desktop player.
        public static RuntimePlatform platform { get; } = RuntimePlatform.WindowsPlayer;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// A fixed string in this stub; Unity returns the version set in the player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }

        // Nothing is opened and the process goes on; Quit only saves the preferences.
        public static void OpenURL(string url) { }
        public static void Quit()
        {
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Both events run on the caller's thread, the threaded one first. In Unity,
        /// logMessageReceived is raised only on the main thread.
        /// </summary>
        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// Takes effect at once here, while Unity applies a resolution change at the end of the
        /// frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum KeyCode { None = 0, Return = 13, Escape = 27, KeypadEnter = 271 }

    public static class Input
    {
        // No keyboard is read: no key is ever down.
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyDown(string name) { return false; }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "PC"; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
    }

    // The Java bridge exists only on Android; elsewhere making one fails, as in Unity off the device.
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new PlatformNotSupportedException("AndroidJavaObject is only available on Android (" + className + ")");
        }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { throw new PlatformNotSupportedException(); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { throw new PlatformNotSupportedException(); }
        public FieldType GetStatic<FieldType>(string fieldName) { throw new PlatformNotSupportedException(); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }
}
