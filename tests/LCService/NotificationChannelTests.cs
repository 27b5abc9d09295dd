using System;
using System.Threading;
using System.Threading.Tasks;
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

            var poll = Task.Run(() => new LCWcf_Callback().GetMessage("test_client"));
            Thread.Sleep(300);
            NotificationChannel.SharedInstance.PushMessage(new CallbackMessage(CallbackMessageType.PairStatusChanged, new PairStatus(true)));
            var msg = poll.Result;
            Assert.Equal(CallbackMessageType.PairStatusChanged, msg.MessageType);
            Assert.True(msg.MessageArgs.PairStatus.Paired);

            NotificationChannel.timeout = TimeSpan.FromMilliseconds(300);
            var heartBeat = new LCWcf_Callback().GetMessage("test_client");
            Assert.Equal(CallbackMessageType.HeartBeat, heartBeat.MessageType);
            Assert.Equal(msg.MsgCount, heartBeat.MsgCount);
        }
    }
}
