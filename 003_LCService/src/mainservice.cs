/*
 * Runs a Windows service that, in session 0, starts a WCF host and an engine on a pool thread,
 * then keeps one helper copy of this executable, launched with --backend, alive in the current
 * user session. Main picks the mode from its arguments: with none it runs under the service
 * control manager, or as a console debug host when interactive; the install switches go through
 * the managed installer; --backend claims a named semaphore and creates a SessionProxy. The static
 * session id, known-session dictionary and session count are shared by OnSessionChange,
 * IsProxyAvailable and the keeper loop. The keeper loop polls every five seconds to launch or stop
 * the helper.
 */
using CoreLib;
using LCService.Common;
using LCService.ControlMgr;
using LCService.WcfService;
using LCService.Wcf.Contract;
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;

namespace LCService
{
    public class MainService : ServiceBase
    {
        public static string MainServiceDescription = "Smartphone Connectivity Service";
        public static string MainServiceDisplayName = "Info.Board CONNECT Service";
        /// <summary>
        /// The installer registers the service under this name, and OnPowerEvent uses it to send
        /// this service a stop command.
        /// </summary>
        public static string MainServiceServiceName = "InfoBoardCONNECTService";
        /// <summary>
        /// Read by ProjectInstaller.OnBeforeUninstall; only the --uninstall_override path sets it
        /// to false, so that uninstall keeps the settings folder and config file.
        /// </summary>
        public static bool NeedClearSetting = true;

        /// <summary>
        /// Guards StartSessionKeeperThread against a second polling loop; the loop sets it true
        /// when it begins and false when it exits.
        /// </summary>
        private static bool _sessionKeeperThreadIsRunning = false;

        /// <summary>
        /// uint.MaxValue means no current session is known; IsProxyAvailable then reloads the
        /// session list, and a logoff of the current session puts it back to this value.
        /// </summary>
        private static uint _currentSessionId = uint.MaxValue;
        /// <summary>
        /// Starts at 1 so the keeper's first pass looks for or launches a helper before any session
        /// list is loaded; the keeper only acts while this is above zero.
        /// </summary>
        private static int _sessionCount = 1;
        private static Dictionary<uint, SessionChangeReason> _userSessions = new Dictionary<uint, SessionChangeReason>();

        private static bool createdNew;
        /// <summary>
        /// Held in a static field for the life of the --backend process, so the semaphore name
        /// stays in use while that process runs.
        /// </summary>
        private static Semaphore singleProcessWatcher;

        /// <summary>
        /// Set on RemoteConnect and cleared on SessionLogon; while set, a Suspend power event makes
        /// the service stop itself.
        /// </summary>
        private bool _faststartupShutdown = false;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// These flags ask the service control manager to deliver power, session change and
        /// shutdown notifications to the overrides below.
        /// </summary>
        public MainService()
        {
            InitializeComponent();

            CanHandlePowerEvent = true;
            CanHandleSessionChangeEvent = true;
            CanShutdown = true;
            
            // Only custom the name for EventLog.
            EventLog.Source = MainServiceDisplayName;
        }

        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                // Not interactive means the service control manager launched the process, so the
                // instance is handed to ServiceBase.Run.
                if (!Environment.UserInteractive)
                {
                    SimpleLogger.LogInfo("Start to run service.");
                    Run(new MainService());
                }
                else
                {
                    // Running as console for debug.
                    using (var ms = new MainService())
                    {
                        // With a real console, a key press ends the debug run and calls OnStop;
                        // with redirected input the process blocks for good on an event that
                        // nothing signals.
                        if (!Console.IsInputRedirected)
                        {
                            // running as console app
                            ms.OnStart(args);

                            Console.Read();
                            ms.OnStop();
                        }
                        else
                        {
                            ms.OnStart(args);
                            SimpleLogger.LogInfo("Start to run service.");
                            new System.Threading.AutoResetEvent(false).WaitOne();
                        }
                    }
                }
            }
            else
            {
                // The arguments are joined before matching, and text that matches no case does
                // nothing, so Main simply returns.
                switch (string.Concat(args))
                {
                    // Instal service.
                    case "--install":
                        InstallService();
                        break;
                    // Uninstal service.
                    case "--uninstall":
                        // Both uninstall paths run InstallHelper with /u; the override path first
                        // clears NeedClearSetting so OnBeforeUninstall keeps the settings.
                        InstallService(true, true);
                        break;
                    // Uninstal service.
                    case "--uninstall_override":
                        InstallService(true, false);
                        break;
                    // Run WCF service host and engine.
                    // As session child process, must make sure it's the only process when run.
                    case "--backend":
                        // Exits with code -2 if the semaphore name already exists; a name without
                        // a Global prefix lives in the caller's session namespace, so this allows
                        // one helper per user session.
                        EnsureSingleProcess();
                        var proxy = new SessionProxy();
                        break;
                }
            }
        }

        /// <summary>
        /// Runs the managed installer on this assembly, which picks up ProjectInstaller; any
        /// exception is logged and not rethrown, so Main returns normally.
        /// </summary>
        private static void InstallService(bool uninstall = false, bool clearSetting = true)
        {
            try
            {
                if (uninstall)
                {
                   if(clearSetting)
                         ManagedInstallerClass.InstallHelper(new string[] { "/u", Assembly.GetExecutingAssembly().Location });
                   else
                    {
                        NeedClearSetting = false;
                        ManagedInstallerClass.InstallHelper(new string[] { "/u", Assembly.GetExecutingAssembly().Location });
                    }
                }
                else
                {
                    ManagedInstallerClass.InstallHelper(new string[] { Assembly.GetExecutingAssembly().Location });
                }
            }
            catch (Exception e)
            {
                SimpleLogger.LogError(e);
            }
        }

        public static void EnsureSingleProcess()
        {
            // Initial count 0 and maximum 1; createdNew is false whenever the name already exists,
            // whichever process created it.
            singleProcessWatcher = new Semaphore(0, 1, Assembly.GetExecutingAssembly().GetName().Name, out createdNew);
            if (!createdNew)
                Environment.Exit(-2);
        }
        
        #region Override of ServiceBase
        /// <summary>
        /// Returns at once; the WCF host and engine start on a pool thread so the start request is
        /// not held up by that work.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            SimpleLogger.LogInfo("Service starting...");

            // Use TASK to avoid doing LONG things in OnStart.
            // Can't avoid the hard apis.
            ThreadPool.QueueUserWorkItem(ServiceWorker);

            SimpleLogger.LogInfo("Response start ok.");
        }

        /// <summary>
        /// Only the session-0 service process or an interactive debug run does this work; a
        /// --backend helper never reaches it.
        /// </summary>
        private void ServiceWorker(object s)
        {
            // Run WCF service host in service process, at session 0.
            // Run engine and settings in service process for PC debug.
            if (Process.GetCurrentProcess().SessionId == 0 || Environment.UserInteractive)
            {
                WcfController.SharedInstance.InitService();

                SimpleLogger.LogInfo("wcf host ok.");

                // Hooked once the WCF host is up, so a terminating exception can run OnStop and
                // tear that host down.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                // Can init engine in OnStart
                ServiceEngine.Theonly.Init();

                // Kill session wcf proxies if existed, each has a unique session id.
                KillUselessSessionWroker();

                // Start session management thread in service process.
                if (!Environment.UserInteractive)
                {
                    // Only an SCM-launched process polls for session helpers; the interactive
                    // branch instead gives the engine the folders and name of the account running
                    // the debug console.
                    StartSessionKeeperThread();
                }
                else
                {
                    // Settings operation in service process must be called first, to let settings operation work case by case.
                    ServiceEngine.Theonly.SetUserSessionInfo(
                           new UserSessionInfo
                           {
                               MyPictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                               MyVideos = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
                               MyDoc = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                               MyMusic = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
                               AppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                               UserName = Environment.UserName,
                           });
                    
                }
            }
        }

        // When start wcf proxy first time, old useless process may be existed, kill them.
        private static void KillUselessSessionWroker()
        {
            // Kills every process with this executable's name outside session 0; in an interactive
            // run the condition is false for every process, so nothing is killed.
            Process[] processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            foreach (var p in processes)
            {
                if (p.SessionId != 0 && !Environment.UserInteractive)
                {
                    SimpleLogger.LogInfo("Kill session proxy useless.");
                    p.Kill();
                }
            }
        }

        public static void StartSessionKeeperThread()
        {
            // A second call while the loop runs only logs, so logon and console-connect events can
            // call this freely.
            if (_sessionKeeperThreadIsRunning)
            {
                SimpleLogger.LogInfo("Session keeper thread is running, abort function.");
                return;
            }

            // Write a thread to keep wcf proxy running, in each user session.
            ThreadPool.QueueUserWorkItem(p =>
            {
                SimpleLogger.LogInfo("Session keeper thread start.");
                _sessionKeeperThreadIsRunning = true;

                // Its process name is what helper copies run under, since they are the same
                // executable.
                var myself = Process.GetCurrentProcess();

                var shouldRun = true;
                
                while (true)
                {
                    if (SettingConfigure.SettingConf.ClipboardTransferNotificationEnabled &&
                        !string.IsNullOrWhiteSpace(SettingConfigure.SettingConf.LastPairedDevice))
                    {
                        if (!shouldRun)
                            shouldRun = true;
                    }
                    // With no known user session the loop only sleeps and polls again.
                    if (shouldRun && _sessionCount > 0)
                    {
                        // Besides reporting, this call kills helpers left in any session other
                        // than the current one.
                        var isProxyAvailable = IsProxyAvailable(myself.ProcessName);
                        if (!isProxyAvailable)
                        {
                            try
                            {
                                // A false result ends the loop after the sleep; an exception
                                // leaves shouldRun as it was, so the next pass retries the launch.
                                shouldRun = RunProxy();
                            }
                            catch (Exception e)
                            {
                                SimpleLogger.LogInfo("cannot start session proxy: " + e);
                            }
                        }
                        else
                        {
                            // A helper is running but the settings no longer call for one, so this
                            // pass ends the loop, which then kills it.
                            if (!SettingConfigure.SettingConf.ClipboardTransferNotificationEnabled ||
                                string.IsNullOrWhiteSpace(SettingConfigure.SettingConf.LastPairedDevice))
                            {
                                shouldRun = false;
                            }
                        }
                    }

                    // Example: with notifications on and a paired device, pass one launches a
                    // helper, pass two five seconds later finds it and keeps going; once the
                    // device is cleared, the next pass sets shouldRun false.
                    Thread.Sleep(5000);

                    // On exit the helpers outside session 0 are killed and the flag is cleared, so
                    // a later logon can start a new loop.
                    if (!shouldRun)
                    {
                        KillUselessSessionWroker();
                        break;
                    }
                }

                _sessionKeeperThreadIsRunning = false;
                SimpleLogger.LogInfo("Session keeper thread stop.");
            });
        }

        /// <summary>
        /// Launches this executable from the base directory with --backend as the current user; it
        /// returns false only when the launch succeeded and the settings no longer need a helper,
        /// and true otherwise, so a failed launch is retried.
        /// </summary>
        private static bool RunProxy()
        {
            bool ret = true;
            if (ProcessEx.StartProcessAsCurrentUser(
                AppDomain.CurrentDomain.BaseDirectory + @"iBCONNECTService.exe",
                " --backend", null, false))
            {
                if (!SettingConfigure.SettingConf.ClipboardTransferNotificationEnabled ||
                    string.IsNullOrWhiteSpace(SettingConfigure.SettingConf.LastPairedDevice))
                {
                    ret = false;
                }
            }
            return ret;
        }
        
        /// <summary>
        /// Returns true when a process with this name runs in the current user session, or in any
        /// non-zero session while no current session is known.
        /// </summary>
        private static bool IsProxyAvailable(string name)
        {
            var isProxyAvailable = false;

            Process[] processes = Process.GetProcessesByName(name);

            // Initialize user sessions
            if (_currentSessionId == uint.MaxValue)
            {
                // GetUserSessions sets _currentSessionId by reference; if it stays uint.MaxValue,
                // this reload runs again on the next poll.
                var sessions = ProcessEx.GetUserSessions(ref _currentSessionId);
                foreach (var se in sessions)
                {
                    if (!_userSessions.ContainsKey(se))
                    {
                        _userSessions.Add(se, SessionChangeReason.SessionLogon);

                        SimpleLogger.LogInfo("Retrieved user session, id: " + se);
                    }
                }
                // The count comes from the dictionary, so an id returned twice counts once, and
                // this overwrites any count kept by OnSessionChange.
                _sessionCount = _userSessions.Count;
                SimpleLogger.LogInfo(String.Format("Retrieved current session id: {0}. Session count: {1}", _currentSessionId, _sessionCount));
            }
            
            foreach (var p in processes)
            {
                if (p.SessionId != 0)
                {
                    if (_currentSessionId != uint.MaxValue && p.SessionId != _currentSessionId)
                    {
                        // Kill instead of reset.
                        SimpleLogger.LogInfo("User changed, close previous proxy.");
                        // Another user's helper would serve the wrong session, so it is killed and
                        // the keeper starts a new one in the current session.
                        p.Kill();
                    }
                    else
                    {
                        isProxyAvailable = true;
                        break;
                    }
                }
            }
            return isProxyAvailable;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            SimpleLogger.LogInfo(new StringBuilder().AppendFormat("CurrentDomain_UnhandledException: {0}", e.ExceptionObject));
            // Only when the runtime is terminating does the handler call OnStop, to tear down the
            // WCF host before the process ends.
            if (e.IsTerminating)
            {
                SimpleLogger.LogError(new StringBuilder().AppendFormat("Terminating: {0}", e.IsTerminating));
                OnStop();
            }
        }

        protected override void OnStop()
        {
            SimpleLogger.LogInfo("Service stop requsted.");
            
            // Stop backend but not worker proxy.
            var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            // Only the session-0 or interactive process owns the WCF host; the handler is unhooked
            // first because it also calls OnStop.
            if (currentProcess.SessionId == 0 || Environment.UserInteractive)
            {
                AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
                WcfController.SharedInstance.UnInitService();
                
                // Session helpers are killed here, so stopping the service also ends the --backend
                // copies in user sessions.
                KillUselessSessionWroker();
            }
        }

        private bool FastStartupShutdown
        {
            get
            {
                return _faststartupShutdown;
            }
            set
            {
                // Logs only real changes, so repeated logon or remote events don't fill the log.
                if (_faststartupShutdown != value)
                {
                    _faststartupShutdown = value;
                    SimpleLogger.LogInfo("Set fast startup indicator: " + value);
                }
            }
        }

        // https://technet.microsoft.com/en-us/library/cc709640(v=ws.10).aspx#BKMK_shutdown
        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            SimpleLogger.LogInfo("OnPowerEvent: " + powerStatus);

            // Suspend while the flag is set means no logon followed a RemoteConnect; the service
            // then stops itself through the service controller, and every other power event is
            // only logged.
            if (powerStatus == PowerBroadcastStatus.Suspend)
            {
                if (FastStartupShutdown)
                {
                    SimpleLogger.LogInfo("System shutdown, Stop service manually.");

                    new ServiceController(MainServiceServiceName).Stop();
                    SimpleLogger.LogInfo("Stop service command ok.");
                }
            }

            return base.OnPowerEvent(powerStatus);
        }
        
        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            SimpleLogger.LogInfo("OnSessionChange, " + changeDescription.Reason + ": " + changeDescription.SessionId);

            // Removing the current session resets its id, so the next IsProxyAvailable call
            // reloads the session list.
            if (changeDescription.Reason == SessionChangeReason.SessionLogoff)
            {
                _userSessions.Remove((uint)changeDescription.SessionId);
                if (_currentSessionId == changeDescription.SessionId)
                {
                    // Reset
                    _currentSessionId = uint.MaxValue;
                }
                // Decremented whether or not the id was known; at zero the keeper stops launching
                // helpers but keeps polling.
                _sessionCount--;
                SimpleLogger.LogInfo(String.Format("User logoff, session count: {0}, current session id: {1}", _sessionCount, _currentSessionId));
            }
            else if (changeDescription.Reason == SessionChangeReason.SessionLogon)
            {
                // The new session becomes current so IsProxyAvailable kills helpers elsewhere; Add
                // throws if this id is already present.
                _currentSessionId = (uint)changeDescription.SessionId;
                _userSessions.Add(_currentSessionId, changeDescription.Reason);
                FastStartupShutdown = false;
                _sessionCount++;
                // Restarts the keeper if it had ended; if it is still running the call only logs.
                StartSessionKeeperThread();
                SimpleLogger.LogInfo(String.Format("User logon, session count: {0}, current session id: {1}", _sessionCount, _currentSessionId));
            }
            else if (changeDescription.Reason == SessionChangeReason.ConsoleConnect)
            {
                // Applies only to known sessions: the helper is launched at once, errors ignored,
                // and a helper already running there exits through the semaphore check.
                if (_userSessions.ContainsKey((uint)changeDescription.SessionId))
                {
                    // Change current proxy
                    _currentSessionId = (uint)changeDescription.SessionId;
                    try
                    {
                        RunProxy();
                    }
                    catch { }
                    
                    StartSessionKeeperThread();
                    SimpleLogger.LogInfo(String.Format("User switch between sessions, session count: {0}, current session id: {1}", _sessionCount, _currentSessionId));
                }
            }
            else if (changeDescription.Reason == SessionChangeReason.RemoteConnect)
            {
                // Marks the state that a Suspend event treats as a shutdown, until the next logon
                // clears it.
                FastStartupShutdown = true;
            }

            base.OnSessionChange(changeDescription);
        }
        
        /// <summary>
        /// Pause, continue and shutdown only log and defer to ServiceBase.
        /// </summary>
        protected override void OnPause()
        {
            SimpleLogger.LogInfo("OnPause.");
            base.OnPause();
        }
        protected override void OnContinue()
        {
            SimpleLogger.LogInfo("OnContinue.");
            base.OnContinue();
        }
        protected override void OnShutdown()
        {
            SimpleLogger.LogInfo("OnShutdown.");
            base.OnShutdown();
        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            // 
            // MainService
            // 
            this.ServiceName = "MainService";
        }
        #endregion

        /// <summary>
        /// Disposes the designer container before the base class releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
