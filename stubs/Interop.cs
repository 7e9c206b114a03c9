// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): an application with one
// explorer and a session whose default folders have items; delivering an item raises ItemAdd.
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders
    {
        olFolderInbox = 6
    }

    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    public class Application
    {
        private NameSpace _session = new NameSpace();
        private Explorer _explorer = new Explorer();

        public NameSpace Session
        {
            get { return _session; }
        }

        public Explorer ActiveExplorer()
        {
            return _explorer;
        }
    }

    public class NameSpace
    {
        private Dictionary<OlDefaultFolders, MAPIFolder> _folders = new Dictionary<OlDefaultFolders, MAPIFolder>();

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folderType)
        {
            if (!_folders.ContainsKey(folderType))
                _folders[folderType] = new MAPIFolder();
            return _folders[folderType];
        }
    }

    public class MAPIFolder
    {
        private Items _items = new Items();

        public Items Items
        {
            get { return _items; }
        }
    }

    public class Items
    {
        public event ItemsEvents_ItemAddEventHandler ItemAdd;

        /// <summary>
        /// Raises ItemAdd for an item arriving in the folder, as a mail from the server does.
        /// </summary>
        public void Deliver(object item)
        {
            if (ItemAdd != null)
                ItemAdd(item);
        }
    }

    public class MailItem
    {
        private string _subject;
        private string _senderName;

        public string Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }

        public string SenderName
        {
            get { return _senderName; }
            set { _senderName = value; }
        }
    }

    public class Explorer
    {
        private CommandBars _commandBars = new CommandBars();

        public CommandBars CommandBars
        {
            get { return _commandBars; }
        }
    }
}
