/*
 * Registers a Windows service, run as LocalSystem with automatic start, for the installer tooling
 * that honours RunInstaller(true). It stops any existing instance before installing and before
 * uninstalling, and starts the service after installing. The start and stop helpers find the
 * service by the name set in InitializeComponent, which the constructor runs first.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace BrineTia.BuyOut.Licensing
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        /// <summary>
        /// Both are built in InitializeComponent and added to Installers, which then register the
        /// service.
        /// </summary>
        private ServiceProcessInstaller BuyoutLicenseServiceProcessInstaller;
        private ServiceInstaller BuyoutLicenseServiceInstaller;
        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        #region "Constructor"
        public ProjectInstaller()
        {
            InitializeComponent();
        }
        #endregion

        #region "Events"
        protected override void OnBeforeInstall(IDictionary savedState)
        {
            // On a first install the service does not exist yet, so the lookup fails and
            // zzStopService swallows the error.
            zzStopService();
            base.OnBeforeInstall(savedState);
        }

        protected override void OnAfterInstall(IDictionary savedState)
        {
            base.OnAfterInstall(savedState);
            // Runs after base so the service is registered before it is started.
            zzStartService();
        }

        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            zzStopService();
            base.OnBeforeUninstall(savedState);
        }
        #endregion

        #region "Methods"
        private void zzStartService()
        {
            // Any failure is ignored, so install finishes even if the service cannot start.
            try
            {
                using (ServiceController sc = new ServiceController(BuyoutLicenseServiceInstaller.ServiceName))
                {
                    if (sc.Status != ServiceControllerStatus.Running) sc.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        private void zzStopService()
        {
            try
            {
                using (ServiceController sc = new ServiceController(BuyoutLicenseServiceInstaller.ServiceName))
                {
                    // Any state other than Stopped, pending states included, leads to a stop
                    // request.
                    if (sc.Status != ServiceControllerStatus.Stopped) sc.Stop();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.BuyoutLicenseServiceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.BuyoutLicenseServiceInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // BuyoutLicenseServiceProcessInstaller
            // 
            this.BuyoutLicenseServiceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.BuyoutLicenseServiceProcessInstaller.Password = null;
            this.BuyoutLicenseServiceProcessInstaller.Username = null;
            // 
            // BuyoutLicenseServiceInstaller
            // 
            this.BuyoutLicenseServiceInstaller.Description = "License service that controls licensing of Buyout for Sage Estimating";
            this.BuyoutLicenseServiceInstaller.DisplayName = "Buyout License Server";
            this.BuyoutLicenseServiceInstaller.ServiceName = "Buyout License Server";
            this.BuyoutLicenseServiceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {this.BuyoutLicenseServiceProcessInstaller, this.BuyoutLicenseServiceInstaller});

        }
        #endregion
    }
}
