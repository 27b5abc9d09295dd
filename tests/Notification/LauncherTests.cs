extern alias notification;

using System;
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
            string program = Environment.GetCommandLineArgs()[0];
            string cmdline = notification::Notification.Launcher.GetCmdLine();

            Assert.DoesNotContain(program, cmdline);
            Assert.EndsWith(cmdline, Environment.CommandLine);
        }
    }
}
