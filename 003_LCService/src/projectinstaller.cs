/*
 * Registers the service when the managed installer runs this assembly: LocalSystem account, the
 * names and description from MainService, automatic start with delayed auto-start. After install
 * it starts the service; before uninstall, unless MainService.NeedClearSetting is false, it
 * deletes a per-service folder under the system profile and a config file beside the assembly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.ServiceProcess;
using System.Text;
using System.Reflection;
using LCService.Wcf.Contract;

namespace LCService
{
    /// <summary>
    /// RunInstaller(true) lets InstallHelper find this class when it runs on the assembly.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;
        private IContainer components = null;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;

            this.serviceInstaller1.Description = MainService.MainServiceDescription;
            this.serviceInstaller1.DisplayName = MainService.MainServiceDisplayName;
            this.serviceInstaller1.ServiceName = MainService.MainServiceServiceName;
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            this.serviceInstaller1.DelayedAutoStart = true;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});
        }
        
        protected override void OnAfterInstall(IDictionary savedState)
        {
            base.OnAfterInstall(savedState);
            // Runs only after registration succeeds, since the controller needs the registered
            // name.
            ServiceController service = new ServiceController(MainService.MainServiceServiceName);
            service.Start();
        }

        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            base.OnBeforeUninstall(savedState);
            if (MainService.NeedClearSetting)
            {
                // SysWOW64 on a 64-bit OS, else system32; e.g.
                // C:\Windows\SysWOW64\config\systemprofile\AppData\Local\LCService.
                string folder = Environment.Is64BitOperatingSystem ? "SysWOW64" : "system32";

                string sysPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

                sysPath += new StringBuilder().AppendFormat(@"\{0}\config\systemprofile\AppData\Local\LCService", folder);

                DirectoryInfo serviceFolderDirectory = new DirectoryInfo(sysPath);

                if (serviceFolderDirectory.Exists)
                {
                    try
                    {
                        serviceFolderDirectory.Delete(true);
                    }
                    catch { }
                }

                string myPath = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;
                // Delete failures here and for the folder are swallowed, so uninstall goes on.
                string configFile = Path.Combine(myPath, Wcf.Contract.WcfConfig.Constants._configPath[1]);
                if (File.Exists(configFile))
                {
                    try
                    {
                        File.Delete(configFile);
                    }
                    catch { }
                }
            }
        }
    }
}
