using System;

namespace Talverix.Core.Public
{
    /// <summary>
    /// What the game runs, on Unity's main thread, when a socket opens, closes or fails.
    /// </summary>
    public class TalverixConnectionStatusListener
    {
        public Action OnOpen;
        public Action OnClose;
        public Action<string> OnError;
    }
}
