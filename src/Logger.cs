/*
 * Static logging hub: the severity helpers capture the caller's file, line and member through
 * compiler attributes and pass them to Log. Log sends each message to every registered
 * LoggerListener, or to Unity's console when none are registered. Catch logs each message in an
 * exception's inner chain. The file helpers write or append text and report failures through the
 * same logging path. The listener list is static, shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace IXNOREN
{
    // Logging methods
    public static class Logger
    {
        // This is where all the listeners about log events will register themselves
        private static List<LoggerListener> _listeners = new List<LoggerListener>();
    
        public enum Severity
        {
            [Description("Info")] Info,
            [Description("Warning")] Warning,
            [Description("Error")] Error,
            [Description("Fatal")] Fatal,
            [Description("Debug")] Debug
        }

        /// <summary>
        /// Nothing prevents duplicates: a listener added twice receives each message twice. Remove
        /// takes out one instance and returns false if the listener is not registered.
        /// </summary>
        public static void AddListener(LoggerListener listener) => _listeners.Add(listener);
        public static bool RemoveListener(LoggerListener listener) => _listeners.Remove(listener);
    
        // Some helpers to make logging a bit easier
        public static void Info(string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string method = "")
            => Log(Severity.Info, message, file, line, method);

        public static void Warning(string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string method = "")
            => Log(Severity.Warning, message, file, line, method);

        public static void Error(string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string method = "")
            => Log(Severity.Error, message, file, line, method);

        public static void Fatal(string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string method = "")
            => Log(Severity.Fatal, message, file, line, method);

        public static void Debug(string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string method = "")
            => Log(Severity.Debug, message, file, line, method);

        public static void Catch(Exception exception, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string method = "")
        {
            // A null exception logs nothing.
            if (exception == null)
            {
                return;
            }
            
            // Each level of the inner-exception chain is logged as its own Error, outermost first.
            Error("Caught exception: " + exception.Message);
            if (exception.InnerException != null)
            {
                // The recursion ends at the first exception whose InnerException is null.
                Catch(exception.InnerException, file, line, method);
            }
        }
        
        public static void CatchMessage(Exception exception, string additional, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string method = "")
        {
            Catch(exception, file, line, method);
            // The extra text is logged after the whole exception chain.
            Error(additional, file, line, method);
        }
        
        public static void Log(Severity severity, string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string method = "")
        {
            string fileName = Path.GetFileName(file);
            string logLine = $"[{severity.ToString()}] [{fileName}:{line}:{method}]: {message}";
            
            // Unity's console is used only when no listener is registered. Otherwise each listener
            // receives the severity and the raw message.
            if (_listeners.Count == 0)
            {
                // There is no listener, we'll just log it to Unity
                UnityEngine.Debug.Log(message);
            }

            // Dispatch the logging message across our listeners
            foreach (var listener in _listeners)
            {
                listener.Log(severity, message);
            }
        }

        public static bool AppendToFile(string filename, string contents)
        {
            // The file must already exist; this method never creates it and returns false instead.
            if (!File.Exists(filename))
            {
                return false;
            }

            try
            {
                File.AppendAllText(filename, contents);
            }
            catch (Exception e)
            {
                // A failed append is logged and reported as false instead of being thrown.
                Logger.Catch(e);
                return false;
            }

            return true;
        }

        public static string WriteToFile(string filename, string contents, bool addTimestamp = true)
        {
            if (addTimestamp)
            {
                // The local time, in yyyyMMddTHHmmss format, is prefixed with an underscore
                // separator, so repeated writes under the same name get distinct files unless they
                // happen in the same second.
                filename = DateTime.Now.ToString("yyyyMMddTHHmmss") + "_" + filename;
            }

            // The relative Debug folder resolves against the process's current directory and is
            // created on first use. The returned value is this combined path, or null if the write
            // fails.
            filename = Path.Combine("Debug", filename);
            if (!Directory.Exists("Debug"))
            {
                Directory.CreateDirectory("Debug");
            }

            try
            {
                File.WriteAllText(filename, contents);
            }
            catch (Exception e)
            {
                Logger.Catch(e);
                return null;
            }

            return filename;
        }
    }
}
