using System;
using Talverix.Core.Public;
using UnityEngine;

namespace Talverix.Core.Internal
{
    /// <summary>
    /// Tagged logger writing to Unity's console, only while TalverixClient.DebugMode is on and
    /// only from TalverixClient.LogLevel up. Text without arguments is written as it is.
    /// </summary>
    internal class Timber
    {
        private readonly string tag;

        private Timber(string tag)
        {
            this.tag = tag;
        }

        internal static Timber Tag(string tag)
        {
            return new Timber(tag);
        }

        internal void Log(LogLevel level, string format, params object[] args)
        {
            Log(level, null, format, args);
        }

        internal void Log(LogLevel level, Exception exception)
        {
            Log(level, exception, "");
        }

        internal void Log(LogLevel level, Exception exception, string format, params object[] args)
        {
            if (!TalverixClient.DebugMode || level < TalverixClient.LogLevel)
                return;

            var text = args.Length == 0 ? format : string.Format(format, args);
            Debug.Log("[" + tag + "] " + level + ": " + text + (exception == null ? "" : "\n" + exception));
        }
    }
}
