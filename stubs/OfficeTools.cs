// Stand-in for the VSTO 2005 Outlook host item base class (Microsoft.Office.Tools.Outlook.Application):
// it hands ActiveExplorer and Session on to the host's Outlook application object.
using System;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using OutlookInterop = Microsoft.Office.Interop.Outlook;

namespace Microsoft.Office.Tools.Outlook
{
    public class Application
    {
        private OutlookInterop.Application _application;
        private bool _initializing;

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        public Application(IHostItemProvider hostItemProvider, IRuntimeServiceProvider runtimeCallback, string primaryCookie, object container, string identifier)
        {
            _application = (OutlookInterop.Application)hostItemProvider.GetHostObject(typeof(OutlookInterop.Application), primaryCookie);
        }

        public OutlookInterop.NameSpace Session
        {
            get { return _application.Session; }
        }

        public OutlookInterop.Explorer ActiveExplorer()
        {
            return _application.ActiveExplorer();
        }

        public void BeginInit()
        {
            _initializing = true;
        }

        public void EndInit()
        {
            if (!_initializing)
                throw new InvalidOperationException("EndInit called without BeginInit.");
            _initializing = false;
        }

        protected virtual void OnStartup()
        {
            if (Startup != null)
                Startup(this, EventArgs.Empty);
        }

        public virtual void OnShutdown()
        {
            if (Shutdown != null)
                Shutdown(this, EventArgs.Empty);
        }
    }
}
