/*
 * Holds one status message for display. The message text is split at the "Action output:" marker
 * into a description part and an action-output part. ConvertFromServiceObject HTML-encodes the
 * service description and turns Environment.NewLine into "<br />". It then passes the result to
 * the constructor. The constructor derives both MessageDescription and ActionOutput from that same
 * text.
 */
using System;
using System.Web;
using Velvenor.ZenveVik.Management.Lang;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class StatusViewerMessage
    {
        private const string ActionOutputPrefix = "Action output:";

        public StatusViewerMessage(long recordID, string component, int messageID, string messageDescription, StatusViewerMessageType type,
                                   StatusViewerMessageSeverity severity, string siteCode, string deviceName, DateTime messageTime)
        {
            RecordID = recordID;
            Component = component;
            MessageID = messageID;
            // The description must not be null, because both helpers call Contains on it and
            // Contains on null throws.
            MessageDescription = PrepareMessageDescription(messageDescription);
            Type = type;
            Severity = severity;
            SiteCode = siteCode;
            DeviceName = deviceName;
            MessageTime = messageTime;
            ActionOutput = PrepareActionOutput(messageDescription);
        }

        [LocalizedDisplayName("RECORD_ID", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public long RecordID { get; private set; }

        [LocalizedDisplayName("COMPONENT", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public string Component { get; private set; }

        [LocalizedDisplayName("MESSAGE_ID", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public int MessageID { get; private set; }

        [LocalizedDisplayName("DESCRIPTION", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public string MessageDescription { get; private set; }

        public string ActionOutput { get; private set; }

        [LocalizedDisplayName("MESSAGE_TYPE", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public StatusViewerMessageType Type { get; private set; }

        [LocalizedDisplayName("SEVERITY", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public StatusViewerMessageSeverity Severity { get; private set; }

        [LocalizedDisplayName("SITE_CODE", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public string SiteCode { get; private set; }

        [LocalizedDisplayName("DEVICE_NAME", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public string DeviceName { get; private set; }

        [LocalizedDisplayName("DATE_TIME", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public DateTime MessageTime { get; private set; }

        public static StatusViewerMessage ConvertFromServiceObject(Common.Devices.StatusMessage statusMessage)
        {
            // Encoding happens before the split, so the later "<br />" replacements stay as
            // markup. The marker contains no characters that HTML encoding changes, so it can
            // still be found after encoding.
            return new StatusViewerMessage(statusMessage.RecordID, statusMessage.Component, statusMessage.MessageID, HttpUtility.HtmlEncode(statusMessage.Description).Replace(Environment.NewLine, "<br />"),
                EnumConverter.ConvertToWebpageEnum(statusMessage.MessageType), EnumConverter.ConvertToWebpageEnum(statusMessage.Severity), statusMessage.SiteCode, statusMessage.DeviceName,
                statusMessage.DateTime);
        }

        /// <summary>
        /// Keeps the text before the first marker and turns any remaining "\n" into "&lt;br /&gt;".
        /// Without a marker, the text is returned unchanged with no newline replacement. For
        /// example, "Done\nAction output: ok" gives "Done&lt;br /&gt;".
        /// </summary>
        private string PrepareMessageDescription(string messageDescription)
        {
            var result = messageDescription;

            if (messageDescription.Contains(ActionOutputPrefix))
            {
                result = messageDescription.Substring(0, messageDescription.IndexOf(ActionOutputPrefix)).Replace("\n", "<br />");
            }

            return result;
        }

        /// <summary>
        /// Returns null when there is no marker. Otherwise it takes the text from the first marker
        /// onwards and removes every occurrence of the marker. It then converts "\n" and trims, so
        /// "Done\nAction output: ok" gives "ok".
        /// </summary>
        private string PrepareActionOutput(string messageDescription)
        {
            string result = null;
            if (messageDescription.Contains(ActionOutputPrefix))
            {
                result = messageDescription.Substring(messageDescription.IndexOf(ActionOutputPrefix)).Replace(ActionOutputPrefix, string.Empty)
                    .Replace("\n", "<br />").Trim();
            }

            return result;
        }
    }
}
