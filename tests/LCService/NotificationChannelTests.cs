using System;
using System.Threading;
using LCService.Wcf.Contract;
using LCService.WcfService;
using Xunit;

namespace InfoBoard.Tests.LCService
{
    public class NotificationChannelTests
    {
        [Fact]
        public void GetMessage_LongPollGetsThePushedMessageElseAHeartBeatAtTimeout()
        {
            NotificationChannel.timeout = TimeSpan.FromSeconds(5);
            NotificationChannel.SharedInstance.StartMessageWorker();

            // A message is handed only to clients that are waiting when it goes out.
            CallbackMessage msg = null;
            var poll = new Thread(() => msg = new LCWcf_Callback().GetMessage("test_client"));
            poll.Start();
            Thread.Sleep(500);
            NotificationChannel.SharedInstance.PushMessage(new CallbackMessage(CallbackMessageType.PairStatusChanged, new PairStatus(true)));
            poll.Join();
            Assert.Equal(CallbackMessageType.PairStatusChanged, msg.MessageType);
            Assert.True(msg.MessageArgs.PairStatus.Paired);

            NotificationChannel.timeout = TimeSpan.FromMilliseconds(300);
            var heartBeat = new LCWcf_Callback().GetMessage("test_client");
            Assert.Equal(CallbackMessageType.HeartBeat, heartBeat.MessageType);
            Assert.Equal(msg.MsgCount, heartBeat.MsgCount);
        }
    }
}
