/*
 * Speaks an announcement for each new mail in the Inbox, built from a generated phrase, the user's
 * preferences and, if chosen, the subject and sender. The constructor creates an OutSpoken folder
 * under the roaming application data folder. It loads the saved preferences and speech model from
 * that folder with BinaryFormatter, then subscribes to the Inbox ItemAdd event. Each added item is
 * handled on a new thread that reads the shared _speech and _preferences objects. Setting
 * ReadSubject or ReadSender saves the preferences at once, while Mute lives only in memory.
 * RetrainModel rebuilds the model from a text file in the user's documents folder and loads it
 * again.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Security.Policy;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Outlook;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using RalreDor.OutSpoken.PhraseGenerator;

namespace RalreDor.OutSpoken
{   
    /// <summary>
    /// Class that handles the speech synthesis for reading
    /// emails.
    /// </summary>
    internal partial class NewMailHandler
    {
        /// <summary>
        /// This stays null until a model file exists, and ReadModel replaces it after each retrain.
        /// </summary>
        private SpeechModel _speech;
        private string _dataFile;
        private string _preferencesFile;
        private Preferences _preferences;
        /// <summary>
        /// Mute is not persisted, so each new handler starts unmuted.
        /// </summary>
        private bool _mute;

        /// <summary>
        /// Holds the Items collection whose ItemAdd event the constructor subscribes to, and keeps
        /// that wrapper reachable for as long as the handler lives.
        /// </summary>
        private Items _inboxItems;

        /// <summary>
        /// Loads the saved preferences and speech model and listens for mail added to the Inbox.
        /// </summary>
        public NewMailHandler(OutlookHandler application)
        {
            string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "OutSpoken");
            // CreateDirectory does nothing when the folder already exists, so repeated starts do
            // not fail here.
            Directory.CreateDirectory(dataFolder);
            _preferencesFile = Path.Combine(dataFolder, "Preferences.dat");
            _dataFile = Path.Combine(dataFolder, "SpeechModel.dat");
            // Preferences and the model are loaded before the Inbox subscription below, so they
            // are in place before Speak can run.
            InitializePreferences();
            ReadModel();
            _inboxItems = application.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Items;
            _inboxItems.ItemAdd += new ItemsEvents_ItemAddEventHandler(InboxFolderItemAdded);
        }

        /// <summary>
        /// Returns user preferences.
        /// </summary>
        public Preferences UserPreferences
        {
            get
            {
                return _preferences;
            }
        }

        /// <summary>
        /// Determines if subject data will be read.
        /// </summary>
        public bool ReadSubject
        {
            get
            {
                return _preferences.ReadSubject;
            }
            set
            {
                _preferences.ReadSubject = value;
                SavePreferences();
            }
        }

        /// <summary>
        /// Determines if notifications are muted.
        /// </summary>
        public bool Mute
        {
            get
            {
                return _mute;
            }
            set
            {
                _mute = value;
            }
        }

        /// <summary>
        /// Toggle the Read Sender preference setting.
        /// </summary>
        public bool ReadSender
        {
            get
            {
                return _preferences.ReadSender;
            }
            set
            {
                _preferences.ReadSender = value;
                SavePreferences();
            }
        }

        /// <summary>
        /// Call the train method and then
        /// rebind the speech model
        /// </summary>
        public void RetrainModel()
        {
            // Train writes the model file and ReadModel loads it back. If the sample file is
            // missing, Train writes nothing and the existing model file is loaded again unchanged.
            Train();
            ReadModel();
        }

        /// <summary>
        /// Trains a speech model from the sample text and saves it.
        /// </summary>
        private void Train()
        {            
            // The sample text is read from EmailNotification.txt in the Personal folder, which is
            // the user's documents folder.
            string emailData = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            emailData = System.IO.Path.Combine(emailData, "EmailNotification.txt");

            if (System.IO.File.Exists(emailData))
            {
                System.IO.StreamReader reader = new System.IO.StreamReader(emailData);
                string text = "";

                try
                {
                    text = reader.ReadToEnd();
                }
                finally
                {
                    reader.Close();
                }

                SpeechModel speechSynth = new SpeechModel();
                speechSynth.Train(text);
                BinaryFormatter formatter = new BinaryFormatter();
                // File.Create replaces any earlier model file with the newly trained one.
                Stream stream = File.Create(_dataFile);

                try
                {
                    formatter.Serialize(stream, speechSynth);
                }
                finally
                {
                    stream.Close();
                }
            }

        }

        private void ReadModel()
        {
            // When no file exists, _speech keeps whatever value it already had.
            if (System.IO.File.Exists(_dataFile))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                Stream stream = File.Open(_dataFile, FileMode.Open);

                try
                {
                    _speech = (SpeechModel)formatter.Deserialize(stream);
                }
                finally
                {
                    stream.Close();
                }
            }
        }
    
        private void InboxFolderItemAdded(object addedItem)
        {
            // Each added item gets its own thread, so the ItemAdd handler returns at once and
            // several mails can be spoken at the same time.
            Thread thread = new Thread(Speak);
            thread.Start(addedItem);
        }

        private void Speak(object item)
        {
            // Items that are not mail, such as other Outlook item types, cast to null and are
            // skipped.
            MailItem mailItem = item as MailItem;

            if (!Mute && mailItem != null)
            {
                StringBuilder phrase = new StringBuilder();
                phrase.Append("Demo version of Out Spoken.  ");
                phrase.Append(_speech.GeneratePhrase());
                // For example, with NickName "Sam" and a male user, a generated "Hello %title%
                // %name%" becomes "Hello sir Sam".
                phrase = phrase.Replace("%name%", _preferences.NickName);
                if (_preferences.UserSex == Sex.Male)
                    phrase = phrase.Replace("%title%", "sir");
                else
                    phrase = phrase.Replace("%title%", "mam");
                phrase.Append(". ");

                if (_preferences.ReadSubject)
                {
                    // Every "FW:" in the subject is replaced, so "FW: Report" is spoken as
                    // "Forward,  Report".
                    string subject = "The subject is " + mailItem.Subject.Replace("FW:", "Forward, ");
                    phrase.Append(subject);
                    phrase.Append(". ");
                }

                if (_preferences.ReadSender)
                {
                    string sender = "It is from " + mailItem.SenderName;
                    phrase.Append(sender);
                    phrase.Append(". ");
                }
                phrase.Append("Visit w w w dot vendor dot example to purchase.");
                // The finished text goes to the static SpeechModel.Speek, not to the loaded
                // _speech instance.
                SpeechModel.Speek(phrase.ToString());
            }
        }

        private void InitializePreferences()
        {
            if (System.IO.File.Exists(_preferencesFile))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // With this binder, a file holding any type other than Preferences or Sex fails
                // with a SerializationException.
                formatter.Binder = new PreferencesBinder();
                Stream stream = File.Open(_preferencesFile, FileMode.Open);

                try
                {
                    _preferences = (Preferences)formatter.Deserialize(stream);                    
                }
                finally
                {
                    stream.Close();
                }
            }
            else
                _preferences = new Preferences();
        }

        /// <summary>
        /// This is called from the property setters above and after the User Info dialog returns
        /// OK. Each call rewrites the whole file.
        /// </summary>
        internal void SavePreferences()
        {
            BinaryFormatter formatter = new BinaryFormatter();
            Stream stream = File.Create(_preferencesFile);

            try
            {
                formatter.Serialize(stream, _preferences);
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// Restricts the preferences file to the preference types.
        /// </summary>
        private sealed class PreferencesBinder : SerializationBinder
        {
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                // The type name is looked up in the assembly that defines Preferences, and
                // assemblyName is ignored.
                System.Type type = typeof(Preferences).Assembly.GetType(typeName);
                if (type == null || (type != typeof(Preferences) && type != typeof(Sex)))
                    throw new SerializationException("Unexpected type in preferences file: " + typeName);
                return type;
            }
        }

    }
}
