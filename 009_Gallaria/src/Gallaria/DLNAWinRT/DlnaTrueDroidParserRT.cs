using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// Turns what the phone sends into the data classes, and the data classes the PC sends into text.
    ///
    /// The two formats, written by the .NET data-contract serializers over the data classes as they
    /// stand (every public field and property, [IgnoreDataMember] ones left out; a date travels in
    /// its DateString, UTC in the "s" form 2020-01-02T03:04:05):
    ///
    /// 1. An action's Result string (and a contact sent with AddContact or UpdateContact) is XML as
    ///    DataContractSerializer writes it, without an XML declaration: one object is an element
    ///    named after its class (DlnaContactRT, DlnaPhoneStateRT, DlnaDeviceInformationRT ...), a
    ///    list is "ArrayOf" and the class name (ArrayOfDlnaCallLogRT, ArrayOfDlnaContactGroupRT ...)
    ///    holding one such element per entry, all in the namespace
    ///    http://schemas.datacontract.org/2004/07/Gallaria.DLNAWinRT; inside an object each member
    ///    is a child element of its own name, in alphabetical order (a base class's members
    ///    first), a null one marked i:nil="true" (i = http://www.w3.org/2001/XMLSchema-instance).
    ///    Example: &lt;ArrayOfDlnaAccountRT xmlns="..."&gt;&lt;DlnaAccountRT&gt;&lt;AccountName&gt;a@b.c&lt;/AccountName&gt;
    ///    &lt;AccountType&gt;com.google&lt;/AccountType&gt;&lt;IsMailAvailable&gt;true&lt;/IsMailAvailable&gt;&lt;/DlnaAccountRT&gt;&lt;/ArrayOfDlnaAccountRT&gt;.
    ///    An empty Result is an empty list, or no object.
    /// 2. A session frame (one UTF-8 text message of the session websocket) is SessionEventArgs as
    ///    DataContractJsonSerializer writes it: {"EventArgs":...,"EventType":200}, where EventArgs
    ///    is a plain JSON value or an object that names its class first, as one of SessionEventArgs'
    ///    known types: {"__type":"DlnaSMSMessageRT:#Gallaria.DLNAWinRT","Address":"123",...}.
    /// </summary>
    internal static class DlnaTrueDroidParserRT
    {
        public static DlnaDeviceInformationRT BuildDeviceInformation(string xml) { return Read<DlnaDeviceInformationRT>(xml); }

        public static IList<DlnaRingtoneRT> BuildRingtones(string xml) { return ReadList<DlnaRingtoneRT>(xml); }

        public static DlnaRingtoneRT BuildRingtone(string xml) { return Read<DlnaRingtoneRT>(xml); }

        public static IList<DlnaAppInfoRT> BuildAppInfos(string xml) { return ReadList<DlnaAppInfoRT>(xml); }

        public static DlnaPhoneStateRT BuildPhoneState(string xml) { return Read<DlnaPhoneStateRT>(xml); }

        public static IList<DlnaCallLogRT> BuildCallLogs(string xml) { return ReadList<DlnaCallLogRT>(xml); }

        public static IList<DlnaContactGroupRT> BuildContactGroups(string xml) { return ReadList<DlnaContactGroupRT>(xml); }

        public static DlnaContactRT BuildContact(string xml) { return Read<DlnaContactRT>(xml); }

        public static IList<DlnaContactRT> BuildContacts(string xml) { return ReadList<DlnaContactRT>(xml); }

        public static IList<DlnaAccountRT> BuildAccount(string xml) { return ReadList<DlnaAccountRT>(xml); }

        public static IList<DlnaSMSMessageRT> BuildMessages(string xml) { return ReadList<DlnaSMSMessageRT>(xml); }

        public static DlnaSMSConversationRT BuildConversation(string xml) { return Read<DlnaSMSConversationRT>(xml); }

        public static IList<DlnaSMSConversationRT> BuildConversations(string xml) { return ReadList<DlnaSMSConversationRT>(xml); }

        public static string GenerateContact(DlnaContactRT contact)
        {
            StringBuilder text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                new DataContractSerializer(typeof(DlnaContactRT)).WriteObject(writer, contact);
            }
            return text.ToString();
        }

        public static SessionEventArgs BuildEventArgs(string json)
        {
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (SessionEventArgs)new DataContractJsonSerializer(typeof(SessionEventArgs)).ReadObject(stream);
            }
        }

        public static string GenerateEventArgs(SessionEventArgs args)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(SessionEventArgs)).WriteObject(stream, args);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static T Read<T>(string xml)
        {
            if (String.IsNullOrEmpty(xml)) return default(T);
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
            }
        }

        private static IList<T> ReadList<T>(string xml)
        {
            return Read<List<T>>(xml) ?? new List<T>();
        }
    }
}
