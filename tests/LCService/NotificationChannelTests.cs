/*
 * Checks NotificationChannel's long poll through LCWcf_Callback. A client polling GetMessage gets
 * the next pushed message, or a heartbeat once NotificationChannel.timeout passes. Session events
 * raised through the data services' handler reach the client as DlnaMessage. One message worker is
 * started for the process through a Lazy that BatchTransferrerTests also uses.
 */
using System;
using System.Threading;
using Gallaria.DLNAWinRT;
using LCService.Wcf.Contract;
using LCService.WcfService;
using Xunit;

namespace InfoBoard.Tests.LCService
{
    public class NotificationChannelTests
    {
        /// <summary>
        /// Raises a phone session event as the data services receive it from the engine.
        /// </summary>
        private class SessionEvents : global::LCService.DataService.ServiceBase
        {
            public static void Raise(int eventType)
            {
                Engine_OnSessionEvent(new SessionEventArgs { EventType = eventType });
            }
        }

        /// <summary>
        /// Lazy runs the factory at most once even when both test classes call StartWorker, so no
        /// second consumer is started.
        /// </summary>
        private static readonly Lazy<bool> Worker = new Lazy<bool>(() =>
        {
            // One consumer for the process, as CreateJsMessageChannel starts it.
            NotificationChannel.SharedInstance.StartMessageWorker();
            return true;
        });

        internal static void StartWorker()
        {
            _ = Worker.Value;
        }

        static NotificationChannelTests()
        {
            StartWorker();
        }

        /// <summary>
        /// A message is handed only to clients that are waiting when it goes out.
        /// </summary>
        private static CallbackMessage PollWhile(Action push)
        {
            CallbackMessage msg = null;
            var poll = new Thread(() => msg = new LCWcf_Callback().GetMessage("test_client"));
            poll.Start();
            // The half-second sleep lets the polling thread start waiting before push runs,
            // because a message pushed earlier is not handed to it.
            Thread.Sleep(500);
            push();
            poll.Join();
            return msg;
        }

        [Fact]
        public void GetMessage_LongPollGetsThePushedMessageElseAHeartBeatAtTimeout()
        {
            NotificationChannel.timeout = TimeSpan.FromSeconds(5);
            var msg = PollWhile(() => NotificationChannel.SharedInstance.PushMessage(new CallbackMessage(CallbackMessageType.PairStatusChanged, new PairStatus(true))));
            Assert.Equal(CallbackMessageType.PairStatusChanged, msg.MessageType);
            Assert.True(msg.MessageArgs.PairStatus.Paired);

            NotificationChannel.timeout = TimeSpan.FromMilliseconds(300);
            var heartBeat = new LCWcf_Callback().GetMessage("test_client");
            Assert.Equal(CallbackMessageType.HeartBeat, heartBeat.MessageType);
            // The heartbeat carries the same MsgCount as the last message, since no message went
            // out in between.
            Assert.Equal(msg.MsgCount, heartBeat.MsgCount);
        }

        [Theory]
        [InlineData(SessionEventArgs.EVENT_TYPE_SMS_RECEIVED)]
        [InlineData(SessionEventArgs.EVENT_TYPE_PHONE_STATE)]
        public void SessionEvents_TheProgramsHandleAreForwardedAndTheHeartbeatIsNot(int eventType)
        {
            NotificationChannel.timeout = TimeSpan.FromSeconds(5);
            var msg = PollWhile(() =>
            {
                // The heartbeat event is raised first, yet the client's message must be the second
                // event, so the heartbeat produced no message.
                SessionEvents.Raise(SessionEventArgs.EVENT_TYPE_HEARTBEAT);
                SessionEvents.Raise(eventType);
            });
            Assert.Equal(CallbackMessageType.DlnaMessage, msg.MessageType);
            Assert.Equal(eventType, msg.DlnaMessage.EventType);
        }
    }
}
