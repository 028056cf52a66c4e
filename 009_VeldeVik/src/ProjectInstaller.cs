/*
 * Registers the Windows service with the installer framework and hooks into its install lifecycle.
 * Before installing, any existing service with the same name is stopped and uninstalled so a
 * reinstall does not collide with the old registration. After installing, the service is started,
 * and on commit the installed assembly path is handed to AssistenteDoCofre. Before uninstalling, a
 * running service is stopped. InitializeComponent sets the service to run as LocalSystem with
 * automatic start.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using VeldeVik.cofre;

namespace VeldeVik {
    /// <summary>
    /// RunInstaller(true) lets the installer tools discover this class in the assembly and run it.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private ServiceProcessInstaller serviceProcessInstaller;
        private ServiceInstaller serviceInstaller;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void OnAfterInstall(IDictionary savedState) {
            // This runs after the child installers have registered the service, so the name now
            // resolves to an installed service that can be started.
            var sc = new ServiceController(serviceInstaller.ServiceName);
            sc.Start();            
        }

        protected override void OnCommitted(IDictionary savedState) {
            base.OnCommitted(savedState);
            // The null-conditional yields null when no install context is set. Otherwise the value
            // is the path the installer tools pass for the installed assembly.
            var caminhoDoAssembly = Context?.Parameters["assemblypath"];
            AssistenteDoCofre.AbreSeNaoConfigurado(caminhoDoAssembly);
        }

        protected override void OnBeforeUninstall(IDictionary savedState) {
            var sc = new ServiceController(serviceInstaller.ServiceName);
            if (sc.Status == ServiceControllerStatus.Running) {
                sc.Stop();
            }
        }

        protected override void OnBeforeInstall(IDictionary savedState) {
            string companyName = ((AssemblyCompanyAttribute)(Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute), false))).Company;
            string commonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string basePath = Path.Combine(commonApplicationData, companyName);
            basePath = Path.Combine(basePath, Assembly.GetExecutingAssembly().GetName().Name);

            // The name is first looked up among installed services. On a first install nothing
            // matches, and the method returns without changing anything.
            var sc = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName.Equals(serviceInstaller.ServiceName));
            if (sc == null) {
                return;
            }

            // A running service is stopped before its registration is removed.
            if (sc.Status == ServiceControllerStatus.Running) {
                sc.Stop();
            }

            // A separate ServiceInstaller with its own context removes the old registration. This
            // leaves this installer's child installers and Context untouched for the install that
            // follows.
            ServiceInstaller ServiceInstallerObj = new ServiceInstaller();
            InstallContext Context = new InstallContext(basePath, null);
            ServiceInstallerObj.Context = Context;
            ServiceInstallerObj.ServiceName = serviceInstaller.ServiceName;
            ServiceInstallerObj.Uninstall(null);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller
            // 
            this.serviceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller.Password = null;
            this.serviceProcessInstaller.Username = null;
            // 
            // serviceInstaller
            // 
            this.serviceInstaller.Description = "Serviço da aplicação SelleZa";
            this.serviceInstaller.DisplayName = "SelleZa Service";
            this.serviceInstaller.ServiceName = "SelleZaService";
            this.serviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller,
            this.serviceInstaller});

        }

        #endregion
    }
}
