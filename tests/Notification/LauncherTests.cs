extern alias notification;

using System;
using System.Linq;
using Xunit;

namespace InfoBoard.Tests.Notification
{
    public class LauncherTests
    {
        /// <summary>
        /// The command line handed to the pop-ups (or over the pipe) is the process's own one
        /// without the program path.
        /// </summary>
        [Fact]
        public void GetCmdLine_DropsTheProgramPathAndKeepsTheArguments()
        {
            // The test host's arguments hold no spaces or quotes, so its command line is them joined by spaces.
            string arguments = string.Join(" ", Environment.GetCommandLineArgs().Skip(1));

            Assert.NotEmpty(arguments);
            Assert.Equal(arguments, notification::Notification.Launcher.GetCmdLine());
        }
    }
}
