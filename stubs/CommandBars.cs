// Stand-in for the Office command bars (Microsoft.Office.Core): a menu bar of captioned controls,
// popups that hold controls and buttons whose Click runs when they are executed.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoControlType
    {
        msoControlButton = 1,
        msoControlPopup = 10
    }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBars
    {
        private CommandBar _activeMenuBar = new CommandBar();

        public CommandBar ActiveMenuBar
        {
            get { return _activeMenuBar; }
        }
    }

    public class CommandBar
    {
        private CommandBarControls _controls = new CommandBarControls();

        public CommandBarControls Controls
        {
            get { return _controls; }
        }
    }

    public class CommandBarControls : IEnumerable
    {
        private List<CommandBarControl> _controls = new List<CommandBarControl>();

        /// <summary>
        /// Adds a popup or a button; the other arguments may be Type.Missing.
        /// </summary>
        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            CommandBarControl control;
            if (Type is MsoControlType && (MsoControlType)Type == MsoControlType.msoControlPopup)
                control = new CommandBarPopup();
            else
                control = new CommandBarButton();
            control.Parent = this;
            // Before and Temporary are ignored and the control is always appended at the end,
            // unlike Office, where Before inserts it ahead of the control at that position and a
            // true Temporary deletes it when the application closes.
            _controls.Add(control);
            return control;
        }

        internal void Remove(CommandBarControl control)
        {
            _controls.Remove(control);
        }

        public IEnumerator GetEnumerator()
        {
            return _controls.GetEnumerator();
        }
    }

    public abstract class CommandBarControl
    {
        private string _caption = "";
        internal CommandBarControls Parent;

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        public void Delete(object Temporary)
        {
            Parent.Remove(this);
        }
    }

    public class CommandBarPopup : CommandBarControl
    {
        private CommandBarControls _controls = new CommandBarControls();

        public CommandBarControls Controls
        {
            get { return _controls; }
        }
    }

    public class CommandBarButton : CommandBarControl
    {
        private int _faceId;

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public int FaceId
        {
            get { return _faceId; }
            set { _faceId = value; }
        }

        public void Execute()
        {
            bool cancelDefault = false;
            if (Click != null)
                Click(this, ref cancelDefault);
        }
    }
}
