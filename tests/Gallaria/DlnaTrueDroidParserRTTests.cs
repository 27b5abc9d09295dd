using System;
using System.Collections.Generic;
using Gallaria.DLNAWinRT;
using Xunit;

namespace InfoBoard.Tests.Gallaria
{
    /// <summary>
    /// The phone's action results (XML) and session frames (JSON) as DlnaTrueDroidParserRT's
    /// header describes them, read into the data classes the services hand out.
    /// </summary>
    public class DlnaTrueDroidParserRTTests
    {
        /// <summary>
        /// The root attributes each test reply carries, in the namespace form that
        /// DataContractSerializer writes.
        /// </summary>
        const string Ns = "xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns=\"http://schemas.datacontract.org/2004/07/Gallaria.DLNAWinRT\"";

        [Fact]
        public void GenerateContact_IsReadBackWhole()
        {
            // Every list is filled with one entry so that each list kind is checked to survive the
            // round trip. The note's < and & check escaping.
            var contact = new DlnaContactRT
            {
                AccountName = "a@b.c", AccountType = "com.google", Id = 42, LookupKey = "0r42", DisplayName = "Ann Lee",
                PhotoId = 7, AvatarUri = new Uri("http://127.0.0.1:4321/avatar?id=42"),
                ContactGroupList = new List<DlnaContactGroupRT> { new DlnaContactGroupRT { GroupId = 3, Title = "Friends" } },
                PhoneList = new List<DlnaPhoneDataItemRT> { new DlnaPhoneDataItemRT { Type = DlnaPhoneDataItemRT.TYPE_MOBILE, Number = "+81 90 1234" } },
                EmailList = new List<DlnaEmailDataItemRT> { new DlnaEmailDataItemRT { Type = DlnaDataItemRT.TYPE_CUSTOM, Label = "club", Address = "ann@x.jp" } },
                ImList = new List<DlnaImDataItemRT> { new DlnaImDataItemRT { Protocol = DlnaImDataItemRT.PROTOCOL_SKYPE, Address = "ann.l" } },
                WebsiteList = new List<DlnaWebsiteDataItemRT> { new DlnaWebsiteDataItemRT { Url = "http://ann.example" } },
                NoteList = new List<DlnaNoteDataItemRT> { new DlnaNoteDataItemRT { Note = "<met & greeted>" } },
                OrganizationList = new List<DlnaOrganizationDataItemRT> { new DlnaOrganizationDataItemRT { Company = "Acme", Title = "CTO" } },
                StructureNameList = new List<DlnaStructureNameDataItemRT> { new DlnaStructureNameDataItemRT { GivenName = "Ann", FamilyName = "Lee", GivenNamePhonetic = "アン" } },
                StructurePostalList = new List<DlnaStructurePostalDataItemRT> { new DlnaStructurePostalDataItemRT { City = "Tokyo", Postcode = "100-0001" } },
            };

            DlnaContactRT back = DlnaTrueDroidParserRT.BuildContact(DlnaTrueDroidParserRT.GenerateContact(contact));

            // Id and PhotoId come back as long. The boxed values are compared, so 42 without the L
            // suffix would not equal 42L.
            Assert.Equal(new object[] { "a@b.c", "com.google", 42L, "0r42", "Ann Lee", 7L, contact.AvatarUri },
                new object[] { back.AccountName, back.AccountType, back.Id, back.LookupKey, back.DisplayName, back.PhotoId, back.AvatarUri });
            Assert.Equal("Friends", back.ContactGroupList[0].Title);
            Assert.Equal(new object[] { DlnaPhoneDataItemRT.TYPE_MOBILE, "+81 90 1234" }, new object[] { back.PhoneList[0].Type, back.PhoneList[0].Number });
            // The custom email type is read back as 0, together with its label.
            Assert.Equal(new object[] { 0, "club", "ann@x.jp" }, new object[] { back.EmailList[0].Type, back.EmailList[0].Label, back.EmailList[0].Address });
            // The Skype protocol is read back as 3.
            Assert.Equal(new object[] { 3, "ann.l" }, new object[] { back.ImList[0].Protocol, back.ImList[0].Address });
            Assert.Equal("http://ann.example", back.WebsiteList[0].Url);
            Assert.Equal("<met & greeted>", back.NoteList[0].Note);
            Assert.Equal("CTO", back.OrganizationList[0].Title);
            Assert.Equal(new[] { "Ann", "Lee", "アン" }, new[] { back.StructureNameList[0].GivenName, back.StructureNameList[0].FamilyName, back.StructureNameList[0].GivenNamePhonetic });
            Assert.Equal("100-0001", back.StructurePostalList[0].Postcode);
        }

        [Fact]
        public void ContactReplies_GroupsContactsAndAccounts()
        {
            // Children are listed alphabetically, the order DataContractSerializer writes by
            // default. The second group omits AccountName and ContactCount, and only its Title is
            // checked.
            var groups = DlnaTrueDroidParserRT.BuildContactGroups("<ArrayOfDlnaContactGroupRT " + Ns + "><DlnaContactGroupRT><AccountName>a@b.c</AccountName>"
                + "<ContactCount>12</ContactCount><GroupId>6</GroupId><Title>Family</Title></DlnaContactGroupRT>"
                + "<DlnaContactGroupRT><GroupId>9</GroupId><Title>Work</Title></DlnaContactGroupRT></ArrayOfDlnaContactGroupRT>");
            var contacts = DlnaTrueDroidParserRT.BuildContacts("<ArrayOfDlnaContactRT " + Ns + "><DlnaContactRT><DisplayName>Bo</DisplayName><Id>8</Id>"
                + "<PhoneList><DlnaPhoneDataItemRT><Type>1</Type><Number>0311</Number></DlnaPhoneDataItemRT></PhoneList></DlnaContactRT></ArrayOfDlnaContactRT>");
            var accounts = DlnaTrueDroidParserRT.BuildAccount("<ArrayOfDlnaAccountRT " + Ns + "><DlnaAccountRT><AccountName>a@b.c</AccountName>"
                + "<AccountType>com.google</AccountType><IsMailAvailable>true</IsMailAvailable></DlnaAccountRT></ArrayOfDlnaAccountRT>");

            Assert.Equal(new object[] { 2, "a@b.c", 12, 6L, "Work" }, new object[] { groups.Count, groups[0].AccountName, groups[0].ContactCount, groups[0].GroupId, groups[1].Title });
            Assert.Equal(new object[] { "Bo", 8L, 1, "0311" }, new object[] { contacts[0].DisplayName, contacts[0].Id, contacts[0].PhoneList[0].Type, contacts[0].PhoneList[0].Number });
            // A list element that is missing from the reply stays null rather than empty, so
            // callers must check for null.
            Assert.Null(contacts[0].EmailList);
            Assert.Equal(new object[] { "com.google", true }, new object[] { accounts[0].AccountType, accounts[0].IsMailAvailable });
        }

        [Fact]
        public void SmsReplies_ConversationAndMessagesWithUtcDates()
        {
            var conversation = DlnaTrueDroidParserRT.BuildConversation("<DlnaSMSConversationRT " + Ns + "><Address>090</Address>"
                + "<DateString>2020-01-02T03:04:05</DateString><MessageCount>4</MessageCount><Snippet>See you</Snippet><ThreadId>31</ThreadId>"
                + "<UnreadMessageCount>1</UnreadMessageCount></DlnaSMSConversationRT>");
            var messages = DlnaTrueDroidParserRT.BuildMessages("<ArrayOfDlnaSMSMessageRT " + Ns + "><DlnaSMSMessageRT><Body>Hi</Body><DateString>2021-12-31T23:59:58</DateString>"
                + "<Id>5</Id><ThreadId>31</ThreadId><Type>INBOX</Type></DlnaSMSMessageRT><DlnaSMSMessageRT><Body>Oops</Body><DateString></DateString><Id>6</Id>"
                + "<Type>FAILED</Type></DlnaSMSMessageRT></ArrayOfDlnaSMSMessageRT>");

            Assert.Equal(new object[] { 31L, "090", 4, 1, "See you" }, new object[] { conversation.ThreadId, conversation.Address, conversation.MessageCount, conversation.UnreadMessageCount, conversation.Snippet });
            // DateTime equality ignores Kind, so the Utc kind is asserted separately on the next
            // line.
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), conversation.Date);
            Assert.Equal(DateTimeKind.Utc, conversation.Date.Kind);
            // The message date is compared without a Kind. Because equality ignores Kind, only the
            // clock value is checked here.
            Assert.Equal(new object[] { 5L, "Hi", MESSAGE_TYPE.INBOX, new DateTime(2021, 12, 31, 23, 59, 58) }, new object[] { messages[0].Id, messages[0].Body, messages[0].Type, messages[0].Date });
            // An empty DateString gives DateTime.MinValue. A missing ThreadId does not stop the
            // message from being read. Types are given as enum names.
            Assert.Equal(new object[] { MESSAGE_TYPE.FAILED, DateTime.MinValue }, new object[] { messages[1].Type, messages[1].Date });
        }

        [Fact]
        public void PhoneReplies_CallLogsAndPhoneState()
        {
            // Duration is an xs:duration: PT1M5S is 65 seconds. Id and ContactId are numbers in
            // the XML but come back as strings "77" and "8".
            var logs = DlnaTrueDroidParserRT.BuildCallLogs("<ArrayOfDlnaCallLogRT " + Ns + "><DlnaCallLogRT><Address>0311</Address><ContactId>8</ContactId>"
                + "<DateString>2020-06-01T10:00:00</DateString><DisplayName>Bo</DisplayName><Duration>PT1M5S</Duration><Id>77</Id><IsNew>true</IsNew>"
                + "<Type>CALL_TYPE_MISSED</Type></DlnaCallLogRT></ArrayOfDlnaCallLogRT>");
            var state = DlnaTrueDroidParserRT.BuildPhoneState("<DlnaPhoneStateRT " + Ns + "><BlueToothEnabled>true</BlueToothEnabled><PhoneCallInfo>"
                + "<Address>0311</Address><DateString>2020-06-01T10:00:00</DateString><Id>78</Id><Type>CALL_TYPE_INCOMING</Type></PhoneCallInfo>"
                + "<PhoneState>1</PhoneState></DlnaPhoneStateRT>");

            Assert.Equal(new object[] { "77", "0311", "Bo", "8", CALL_TYPE.CALL_TYPE_MISSED, TimeSpan.FromSeconds(65), true, new DateTime(2020, 6, 1, 10, 0, 0) },
                new object[] { logs[0].Id, logs[0].Address, logs[0].DisplayName, logs[0].ContactId, logs[0].Type, logs[0].Duration, logs[0].IsNew, logs[0].Date });
            // PhoneState 1 is read as CALL_STATE_RINGING.
            Assert.Equal(new object[] { DlnaPhoneStateRT.CALL_STATE_RINGING, true, "78", CALL_TYPE.CALL_TYPE_INCOMING },
                new object[] { state.PhoneState, state.BlueToothEnabled, state.PhoneCallInfo.Id, state.PhoneCallInfo.Type });
            // RefreshPhoneCallLog reads Count of an empty reply.
            Assert.Empty(DlnaTrueDroidParserRT.BuildCallLogs(""));
        }

        [Fact]
        public void DeviceInformationReply()
        {
            // 5000000000 is beyond int range, so ExternalAvailableSize must be a long.
            // IsSupportCellar is absent from the reply and reads as false.
            var info = DlnaTrueDroidParserRT.BuildDeviceInformation("<DlnaDeviceInformationRT " + Ns + "><ApiLevel>19</ApiLevel><BatteryLevel>80</BatteryLevel>"
                + "<DeviceManufacturer>Maker</DeviceManufacturer><DeviceModel>M1</DeviceModel><ExternalAvailableSize>5000000000</ExternalAvailableSize>"
                + "<IsBatteryCharging>true</IsBatteryCharging><IsSupportMiracast>true</IsSupportMiracast><OSName>Android</OSName><OSVersion>4.4</OSVersion>"
                + "</DlnaDeviceInformationRT>");

            Assert.Equal(new object[] { 19, 80, "Maker", "M1", 5000000000L, true, true, false, "Android", "4.4" },
                new object[] { info.ApiLevel, info.BatteryLevel, info.DeviceManufacturer, info.DeviceModel, info.ExternalAvailableSize,
                    info.IsBatteryCharging, info.IsSupportMiracast, info.IsSupportCellar, info.OSName, info.OSVersion });
        }

        [Fact]
        public void SessionFrames_PhoneEventReadAndHeartbeatReplyWritten()
        {
            // JSON frames give the concrete type in "__type" as "Name:#Namespace", which must come
            // first in the object. The message Type is numeric here (1 is INBOX), unlike the names
            // used in the XML replies.
            SessionEventArgs received = DlnaTrueDroidParserRT.BuildEventArgs("{\"EventArgs\":{\"__type\":\"DlnaSMSMessageRT:#Gallaria.DLNAWinRT\","
                + "\"Address\":\"090\",\"Body\":\"Hello\",\"DateString\":\"2022-03-04T05:06:07\",\"Id\":12,\"ThreadId\":31,\"Type\":1},\"EventType\":200}");
            var message = (DlnaSMSMessageRT)received.EventArgs;
            Assert.Equal(new object[] { SessionEventArgs.EVENT_TYPE_SMS_RECEIVED, "090", "Hello", 12L, MESSAGE_TYPE.INBOX, new DateTime(2022, 3, 4, 5, 6, 7) },
                new object[] { received.EventType, message.Address, message.Body, message.Id, message.Type, message.Date });

            // The heartbeat that DlnaSessionServiceRT sends and echoes, and 002's magic text, travel as EventArgs too.
            var heartbeat = new SessionEventArgs { EventType = SessionEventArgs.EVENT_TYPE_HEARTBEAT_REPLY, EventArgs = new HeartbeatEvent { HeartbeatId = 99, HeartbeatTime = 99 } };
            // The cast holds only if GenerateEventArgs writes the type hint that lets
            // BuildEventArgs rebuild a HeartbeatEvent.
            var echoed = (HeartbeatEvent)DlnaTrueDroidParserRT.BuildEventArgs(DlnaTrueDroidParserRT.GenerateEventArgs(heartbeat)).EventArgs;
            Assert.Equal(99, echoed.HeartbeatId);
            var magic = new SessionEventArgs { EventType = SessionEventArgs.EVENT_TYPE_MAGIC_URL, EventArgs = new MagicTextTransferNotificationInfoRT { Transfertype = 2, Content = "http://x" } };
            Assert.Equal("http://x", ((MagicTextTransferNotificationInfoRT)DlnaTrueDroidParserRT.BuildEventArgs(DlnaTrueDroidParserRT.GenerateEventArgs(magic)).EventArgs).Content);
        }
    }
}
