// Stand-in for SCCM's SrsResources.Localization (the message texts of srvmsgs.dll, climsgs.dll,
// provmsgs.dll can't be had here): plain text built from the ids and the insert strings.
using System;
using System.Linq;

namespace SrsResources
{
    public static class Localization
    {
        /// <summary>
        /// "Message 10021 (severity 1073741824, srvmsgs.dll): a, b" - the insert strings that are given, in order.
        /// </summary>
        public static string GetStatusMessage(int messageID, int severity, string moduleDll, string languageTag, params string[] insertStrings)
        {
            var inserts = (insertStrings ?? new string[0]).Where(x => !string.IsNullOrEmpty(x)).ToArray();
            var text = string.Format("Message {0} (severity {1}, {2})", messageID, severity, moduleDll);
            return inserts.Length > 0 ? text + ": " + string.Join(", ", inserts) : text;
        }

        /// <summary>
        /// "State 2 of topic type 1702".
        /// </summary>
        public static string GetStateMessage(int topicType, int stateID, string languageTag)
        {
            return string.Format("State {0} of topic type {1}", stateID, topicType);
        }

        /// <summary>
        /// "Error 0x80070005 (-2147024891)" for a decimal error code; other text is given back as "Error text".
        /// </summary>
        public static string GetErrorMessage(string errorCode, string languageTag)
        {
            long code;
            if (long.TryParse(errorCode, out code))
                return string.Format("Error 0x{0:X8} ({1})", unchecked((uint)code), errorCode);
            return string.Format("Error {0}", errorCode);
        }
    }
}
