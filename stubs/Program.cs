// Stand-in for Outlook itself, the program that loads the add-in: it starts the add-in named on its
// command line as the VSTO runtime does, then takes typed commands that deliver mail and click the
// add-in's menu buttons.
using System;
using System.Reflection;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace OutlookStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Application outlook = new Application();
            IStartup addIn = Start(args[0], outlook);
            PrintMenu(outlook);
            string line;
            CommandBarButton button;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                line = line.Trim();
                if (line.StartsWith("mail ") && line.Contains("|"))
                {
                    MailItem mail = new MailItem();
                    mail.SenderName = line.Substring(5, line.IndexOf('|') - 5).Trim();
                    mail.Subject = line.Substring(line.IndexOf('|') + 1).Trim();
                    outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Items.Deliver(mail);
                }
                else if (line.StartsWith("click ") && (button = FindButton(outlook.ActiveExplorer().CommandBars.ActiveMenuBar.Controls, line.Substring(6))) != null)
                    button.Execute();
                else if (line == "menu")
                    PrintMenu(outlook);
                else
                    Console.WriteLine("Commands: mail SENDER | SUBJECT, click CAPTION, menu, quit");
            }
            addIn.OnShutdown();
            PrintMenu(outlook);
        }

        /// <summary>
        /// Creates the add-in's class marked with StartupObjectAttribute and runs its start-up steps.
        /// </summary>
        public static IStartup Start(string addInPath, Application outlook)
        {
            foreach (Type type in Assembly.LoadFrom(addInPath).GetTypes())
            {
                if (type.IsDefined(typeof(StartupObjectAttribute), false))
                {
                    IStartup addIn = (IStartup)Activator.CreateInstance(type, new RuntimeServices(outlook));
                    addIn.Initialize();
                    addIn.FinishInitialization();
                    addIn.InitializeDataBindings();
                    return addIn;
                }
            }
            throw new ArgumentException("No startup object in " + addInPath);
        }

        private static CommandBarButton FindButton(CommandBarControls controls, string caption)
        {
            foreach (CommandBarControl control in controls)
            {
                CommandBarPopup popup = control as CommandBarPopup;
                CommandBarButton button = popup != null ? FindButton(popup.Controls, caption) : control as CommandBarButton;
                if (button != null && button.Caption == caption)
                    return button;
            }
            return null;
        }

        private static void PrintMenu(Application outlook)
        {
            Console.WriteLine("Menu bar:");
            PrintControls(outlook.ActiveExplorer().CommandBars.ActiveMenuBar.Controls, "  ");
        }

        private static void PrintControls(CommandBarControls controls, string indent)
        {
            foreach (CommandBarControl control in controls)
            {
                if (control is CommandBarButton)
                    Console.WriteLine(indent + control.Caption + " (FaceId " + ((CommandBarButton)control).FaceId + ")");
                else
                {
                    Console.WriteLine(indent + control.Caption);
                    PrintControls(((CommandBarPopup)control).Controls, indent + "  ");
                }
            }
        }

        /// <summary>
        /// The runtime's services: the host item provider, which hands out the Outlook application.
        /// No cached data provider is offered.
        /// </summary>
        private sealed class RuntimeServices : IRuntimeServiceProvider, IHostItemProvider
        {
            private Application _outlook;

            public RuntimeServices(Application outlook)
            {
                _outlook = outlook;
            }

            public object GetService(Type serviceType)
            {
                return serviceType == typeof(IHostItemProvider) ? this : null;
            }

            public object GetHostObject(Type primaryType, string primaryCookie)
            {
                return primaryType.IsInstanceOfType(_outlook) ? _outlook : null;
            }
        }
    }
}
