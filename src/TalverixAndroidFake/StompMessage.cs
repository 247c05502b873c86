using System;
using System.Collections.Generic;
using System.Text;

namespace TalverixAndroidFake
{
    /// <summary>
    /// One STOMP frame: the command, a line for each header, a blank line, the body and a NUL.
    /// </summary>
    internal class StompMessage
    {
        internal readonly string Command;
        internal readonly IDictionary<string, string> Headers;
        internal readonly string Body;

        internal StompMessage(string command, IDictionary<string, string> headers, string body)
        {
            Command = command;
            Headers = headers;
            Body = body;
        }

        public override string ToString()
        {
            var frame = new StringBuilder(Command).Append('\n');
            foreach (var header in Headers)
                frame.Append(header.Key).Append(':').Append(header.Value).Append('\n');
            return frame.Append('\n').Append(Body).Append('\0').ToString();
        }

        /// <summary>
        /// Reads a frame written with '\n' line ends. Where a header repeats, its first value
        /// counts, as STOMP 1.2 says.
        /// </summary>
        internal static StompMessage Parse(string frame)
        {
            frame = frame.TrimStart('\n');
            var headersEnd = frame.IndexOf("\n\n", StringComparison.Ordinal);
            var lines = frame.Substring(0, headersEnd).Split('\n');
            var headers = new Dictionary<string, string>();
            for (var i = 1; i < lines.Length; i++)
            {
                var colon = lines[i].IndexOf(':');
                var name = lines[i].Substring(0, colon);
                if (!headers.ContainsKey(name))
                    headers.Add(name, lines[i].Substring(colon + 1));
            }

            var body = frame.Substring(headersEnd + 2);
            var nul = body.IndexOf('\0');
            return new StompMessage(lines[0], headers, nul < 0 ? body : body.Substring(0, nul));
        }
    }
}
