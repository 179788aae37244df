/*
 * Entry point and installer. Run with /install or /uninstall (in any case), it registers or
 * removes the service through a TransactedInstaller that wraps ProjectInstaller. Run with anything
 * else, it hands msDorralioRenderService to the service control manager. ProjectInstaller sets up
 * a LocalSystem process and the service name.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Reflection;
using System.ComponentModel;

namespace msDorralioRender
{
    static class Program
    {

        static void Main(string[] args)
        {
            string testparam = null;
            if (args.Length >= 1)
            {
                testparam = args[0].ToLower();
            }

            if (testparam == "/install" || testparam == "/uninstall")
            {
                TransactedInstaller ti = new TransactedInstaller();
                ProjectInstaller pi = new ProjectInstaller();
                ti.Installers.Add(pi);
                // The assemblypath parameter points the installer at this executable, which
                // becomes the registered service binary.
                String path = String.Format("/assemblypath={0}", System.Reflection.Assembly.GetExecutingAssembly().Location);
                String[] cmdline = { path };
                InstallContext ctx = new InstallContext("", cmdline);
                ti.Context = ctx;
                if (testparam == "/install")
                {
                    Console.WriteLine("Installing");
                    try
                    {
                        // TransactedInstaller rolls back if installation fails. Only
                        // InstallException is caught and printed; any other exception ends the
                        // program.
                        ti.Install(new Hashtable());
                    }
                    catch (InstallException iex)
                    {
                        Console.WriteLine(iex.ToString());
                    }
                }
                else if (testparam == "/uninstall")
                {
                    Console.WriteLine("Uninstalling");
                    try
                    {
                        // The saved-state argument may be null for an uninstall.
                        ti.Uninstall(null);
                    }
                    catch (InstallException iex)
                    {
                        Console.WriteLine(iex.ToString());
                    }
                }

            }
            else
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[] 
			          { 
				            new msDorralioRenderService() 
			          };

                // Blocks while the service control manager runs the service.
                ServiceBase.Run(ServicesToRun);
            }
        }
    }

    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.Description = "msDorralioDescription";
            this.serviceInstaller1.DisplayName = "msDorralioRenderDisplayName";
            this.serviceInstaller1.ServiceName = "msDorralioRenderSrvc";
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});

        }

        private System.ComponentModel.IContainer components;
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;
    }

}
