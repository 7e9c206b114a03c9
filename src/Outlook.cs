/*
 * Hosts the add-in inside Outlook. Initialize, FinishInitialization and InitializeDataBindings are
 * the IStartup entry points. FinishInitialization wires the Startup and Shutdown handlers before
 * it calls OnStartup. On startup, the handler creates the one NewMailHandler and an OutSpoken
 * popup menu on the active explorer's menu bar. Each menu button toggles a preference or mute,
 * opens the User Info dialog, or retrains the speech model, and all of them work through that
 * handler. The toggle buttons keep their on or off state in their FaceId and flip the matching
 * handler property on each click. On shutdown the menu is deleted and the references are cleared.
 */
using System;
using System.Windows.Forms;
using OfficeTools = Microsoft.Office.Tools;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using System.Reflection;
using Microsoft.Office.Interop.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;
using System.Runtime.Serialization.Formatters.Binary;
using RalreDor.OutSpoken.PhraseGenerator;

namespace RalreDor.OutSpoken
{
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute(0)]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name="FullTrust")]
    public sealed partial class OutlookHandler : OfficeTools.Outlook.Application, IStartup
    {
        /// <summary>
        /// This is the service provider passed to the constructor; Initialize asks it for the host
        /// item and cached data services.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private Microsoft.VisualStudio.Tools.Applications.Runtime.IRuntimeServiceProvider RuntimeCallback;

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private Microsoft.VisualStudio.Tools.Applications.Runtime.IHostItemProvider HostItemHost;

        /// <summary>
        /// This is the cached data provider fetched in Initialize. InitializeCachedData returns
        /// early when it is null.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        private Microsoft.VisualStudio.Tools.Applications.Runtime.ICachedDataProvider DataHost;

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public OutlookHandler(Microsoft.VisualStudio.Tools.Applications.Runtime.IRuntimeServiceProvider RuntimeCallback) : 
                base(((Microsoft.VisualStudio.Tools.Applications.Runtime.IHostItemProvider)(RuntimeCallback.GetService(typeof(Microsoft.VisualStudio.Tools.Applications.Runtime.IHostItemProvider)))), RuntimeCallback, "Application", null, "OutlookHandler")
        {
            this.RuntimeCallback = RuntimeCallback;
        }

        /// <summary>
        /// This is the popup that AddButton puts every button under, and RemoveMenu deletes it on
        /// shutdown.
        /// </summary>
        private CommandBarPopup _addinMenu;
        /// <summary>
        /// The click handlers read the FaceId of these buttons back as their toggle state, so the
        /// fields must stay set while the menu exists.
        /// </summary>
        private CommandBarButton _readSubjectButton;        
        private CommandBarButton _readSenderButton;
        private CommandBarButton _userInfoButton;        
        private CommandBarButton _muteButton;        
        /// <summary>
        /// This is created in the startup handler. Every button handler reaches the preferences and
        /// the model through it, so they all need startup to have run.
        /// </summary>
        private NewMailHandler _eventTracker;

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void Initialize()
        {
            this.HostItemHost = ((Microsoft.VisualStudio.Tools.Applications.Runtime.IHostItemProvider)(this.RuntimeCallback.GetService(typeof(Microsoft.VisualStudio.Tools.Applications.Runtime.IHostItemProvider))));
            this.DataHost = ((Microsoft.VisualStudio.Tools.Applications.Runtime.ICachedDataProvider)(this.RuntimeCallback.GetService(typeof(Microsoft.VisualStudio.Tools.Applications.Runtime.ICachedDataProvider))));
            // Globals.OutlookHandler accepts only one non-null value, so a second Initialize in
            // the same domain throws NotSupportedException here.
            Globals.OutlookHandler = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
            // BeginInit here pairs with the EndInit that InitializeDataBindings calls later.
            this.BeginInitialization();
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void FinishInitialization()
        {
            // The Startup and Shutdown handlers are attached here, before OnStartup is called.
            this.InternalStartup();
            this.OnStartup();
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeDataBindings()
        {
            this.BindToData();
            this.EndInitialization();
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override void OnShutdown()
        {
            base.OnShutdown();
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitializeCachedData()
        {
            if ((this.DataHost == null))
            {
                return;
            }
            // Cached values are filled only after the provider reports its cache as initialized;
            // otherwise nothing is filled.
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }

        /// <summary>
        /// Type.Missing fills the optional COM arguments of Controls.Add that are left at their
        /// defaults.
        /// </summary>
        private object missing = System.Type.Missing;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitializeData()
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void BindToData()
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void StartCaching(string MemberName)
        {
            // This helper and the caching helpers below pass this object as the owner of the named
            // cached member.
            this.DataHost.StartCaching(this, MemberName);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void BeginInitialization()
        {
            this.BeginInit();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void EndInitialization()
        {
            this.EndInit();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitializeControls()
        {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitializeComponents()
        {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }

        private void OutlookHandler_Startup(object sender, System.EventArgs e)
        {
            // The mail handler must exist before CreateMenu, which reads ReadSubject and
            // ReadSender from it to set the faces of the two buttons.
            _eventTracker = new NewMailHandler(this);
            CreateMenu();
        }
        private void OutlookHandler_Shutdown(object sender, System.EventArgs e)
        {
            // The menu is removed while _addinMenu is still set, and the fields are cleared only
            // after that.
            RemoveMenu();
            _readSubjectButton = null;
            _addinMenu = null;
            _eventTracker = null;
        }

        private void CreateMenu()
        {
            // The popup goes on the active explorer's menu bar, and the last argument, true, adds
            // it as a temporary control.
            _addinMenu = (CommandBarPopup)this.ActiveExplorer().CommandBars.ActiveMenuBar.Controls.Add(MsoControlType.msoControlPopup, missing, missing, missing, true);
            _addinMenu.Caption = "OutSpoken";
            // FaceId 1664 shows a saved preference that is on, 1 one that is off.
            _readSubjectButton = AddButton("Read Subject", ReadSubjectButtonClick);
            _readSubjectButton.FaceId = _eventTracker.ReadSubject ? 1664 : 1;
            _readSenderButton = AddButton("Read Sender", ReadSenderButtonClick);
            _readSenderButton.FaceId = _eventTracker.ReadSender ? 1664 : 1;
            _muteButton = AddButton("Mute", ToggleMute);
            // Mute always starts with the off face, matching the handler's in-memory flag, which
            // begins false.
            _muteButton.FaceId = 1;
            _userInfoButton = AddButton("User Info", UserInfoButtonClick);
            // The reference to the Train Model button is not kept because its state is never read.
            AddButton("Train Model", TrainModel);
        }

        private CommandBarButton AddButton(string caption, _CommandBarButtonEvents_ClickEventHandler click)
        {
            // Buttons are added at the end of the popup, so the menu order follows the order of
            // the calls in CreateMenu.
            CommandBarButton button = (CommandBarButton)_addinMenu.Controls.Add(MsoControlType.msoControlButton, missing, missing, missing, true);
            button.Caption = caption;
            button.Click += click;
            return button;
        }

        private void RemoveMenu()
        {
            // This needs CreateMenu to have run, because it uses the popup stored there.
            _addinMenu.Delete(true);
        }

        private void TrainModel(CommandBarButton ctrl, ref Boolean cancelDefault)
        {
            // Retraining runs on the thread that handles the click: the sample file is read, the
            // model is trained and saved, and then it is loaded again before the handler returns.
            _eventTracker.RetrainModel();            
        }

        private void UserInfoButtonClick(CommandBarButton ctrl, ref Boolean cancelDefault)
        {
            using (UserInfo form = new UserInfo())
            {                
                // The dialog is handed the Preferences object that NewMailHandler holds. On OK,
                // that object is written to the preferences file.
                form.UserPreferences = _eventTracker.UserPreferences;
                if (form.ShowDialog() == DialogResult.OK)
                {
                    _eventTracker.SavePreferences();
                }
            }
        }

        private void ReadSubjectButtonClick(CommandBarButton ctrl, ref Boolean cancelDefault)
        {
            // FaceId 1 means off. For example, a click on face 1 switches to 1664 and sets
            // ReadSubject true, and that setter also saves the preferences file.
            if (_readSubjectButton.FaceId == 1)
            {
                _readSubjectButton.FaceId = 1664;
                _eventTracker.ReadSubject = true;
            }
            else
            {
                _readSubjectButton.FaceId = 1;  
                _eventTracker.ReadSubject = false;
            }
        }

        private void ToggleMute(CommandBarButton ctrl, ref Boolean cancelDefault)
        {
            // This is the same toggle as the read buttons, but Mute is not saved, so it is off
            // again on the next start.
            if (_muteButton.FaceId == 1)
            {
                _muteButton.FaceId = 1664;
                _eventTracker.Mute = true;
            }
            else
            {
                _muteButton.FaceId = 1;
                _eventTracker.Mute = false;
            }
        }

        private void ReadSenderButtonClick(CommandBarButton ctrl, ref Boolean cancelDefault)
        {
            // The same toggle controls ReadSender, whose setter saves the preferences file on each
            // click.
            if (_readSenderButton.FaceId == 1)
            {
                _readSenderButton.FaceId = 1664;
                _eventTracker.ReadSender = true;
            }
            else
            {
                _readSenderButton.FaceId = 1;
                _eventTracker.ReadSender = false;
            }
        }

        private void InternalStartup()
        {
            // Both handlers are attached when FinishInitialization runs, just before OnStartup.
            this.Startup += new EventHandler(OutlookHandler_Startup);
            this.Shutdown += new EventHandler(OutlookHandler_Shutdown);
        }
    }

    /// <summary>
    /// Static holder for the OutlookHandler that Initialize sets.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class Globals
    {
        private static OutlookHandler _OutlookHandler;

        internal static OutlookHandler OutlookHandler
        {
            get
            {
                return _OutlookHandler;
            }
            set
            {
                // The first non-null assignment wins. After that, any further set throws
                // NotSupportedException, even with the same value.
                if ((_OutlookHandler == null))
                {
                    _OutlookHandler = value;
                    return;
                }
                throw new System.NotSupportedException();
            }
        }
    }
}
