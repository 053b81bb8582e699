// Stand-in for Add-in Express (AddinExpress.MSO): the add-in module, its events and its registration.
// Outlook (the host) calls OnConnection, OnStartupComplete and OnBeginShutdown as it would through
// IDTExtensibility2; the module then hands the host to its components and raises its own events.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Stubs.Office;

namespace AddinExpress.MSO
{
    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);

    public enum ADXOfficeHostApp { ohaOutlook = 4 }

    /// <summary>A component that takes part once Outlook has loaded the module.</summary>
    internal interface IADXHostComponent
    {
        void Connect(ADXAddinModule module, OutlookApplication app);
    }

    public class ADXAddinModule : Component
    {
        public const string OutlookAddinsKey = @"Software\Microsoft\Office\Outlook\Addins\";

        public string AddinName { get; set; }
        public bool RegisterForAllUsers { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        public List<ADXOlFolderPage> FolderPages { get; } = new List<ADXOlFolderPage>();
        public object HostApplication { get; private set; }
        public int HostMajorVersion { get; private set; }

        public event ADXEvents_EventHandler AddinInitialize;
        public event ADXEvents_EventHandler AddinStartupComplete;
        public event ADXEvents_EventHandler AddinBeginShutdown;

        public virtual IContainer GetContainer() { return null; }

        /// <summary>
        /// This does nothing in this stub. In Add-in Express it removes the add-in's command bars
        /// and controls from the host application.
        /// </summary>
        public virtual void UninstallControls() { }

        /// <summary>Writes Outlook's add-in key for the module's ProgId, as regasm runs it.</summary>
        public static void ADXRegister(Type t)
        {
            using (var module = (ADXAddinModule)Activator.CreateInstance(t))
            using (RegistryKey key = Hive(module).CreateSubKey(OutlookAddinsKey + ProgId(t)))
            {
                key.SetValue("FriendlyName", module.AddinName);
                key.SetValue("LoadBehavior", 3);
            }
        }

        public static void ADXUnregister(Type t)
        {
            using (var module = (ADXAddinModule)Activator.CreateInstance(t))
                Hive(module).DeleteSubKeyTree(OutlookAddinsKey + ProgId(t), false);
        }

        static RegistryKey Hive(ADXAddinModule module)
        {
            return module.RegisterForAllUsers ? Registry.LocalMachine : Registry.CurrentUser;
        }

        static string ProgId(Type t)
        {
            return t.GetCustomAttribute<ProgIdAttribute>()?.Value ?? t.FullName;
        }

        /// <summary>
        /// This takes only the host application, not the connect mode, add-in instance and custom
        /// array that IDTExtensibility2.OnConnection passes.
        /// </summary>
        public void OnConnection(object application)
        {
            HostApplication = application;
            string version = (string)application.GetType().InvokeMember("Version", BindingFlags.GetProperty, null, application, null);
            HostMajorVersion = int.Parse(version.Split('.')[0]);
            var app = (OutlookApplication)application;
            app.OptionPagesAdd += (pages, folder) =>
            {
                foreach (ADXOlFolderPage page in FolderPages)
                    pages.Add(Activator.CreateInstance(GetType().Assembly.GetType(page.PageType, true)), page.PageTitle);
            };
            foreach (IADXHostComponent c in (GetContainer()?.Components.Cast<object>() ?? new object[0]).OfType<IADXHostComponent>())
                c.Connect(this, app);
            AddinInitialize?.Invoke(this, EventArgs.Empty);
        }

        public void OnStartupComplete()
        {
            AddinStartupComplete?.Invoke(this, EventArgs.Empty);
        }

        public void OnBeginShutdown()
        {
            AddinBeginShutdown?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ADXOlFolderPage : Component
    {
        public ADXOlFolderPage(IContainer container) { container.Add(this); }
        public ADXOlPropertyPage PageControl { get; set; }
        public string PageTitle { get; set; }
        public string PageType { get; set; }
    }
}
