using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using RalreDor.OutSpoken.PhraseGenerator;
using Xunit;

namespace RalreDor.OutSpoken.Tests
{
    /// <summary>
    /// Each run starts the add-in in the Outlook stand-in program, in a process of its own with a
    /// temporary HOME and XDG_CONFIG_HOME, and types the given lines, then quit.
    /// </summary>
    public class AddInTests : IDisposable
    {
        /// <summary>
        /// This is written to EmailNotification.txt for training; the expected phrases show %name%
        /// spoken as the nickname and %title% as mam or sir.
        /// </summary>
        private const string Sample = "Good day %name%, you have mail %title%\n";
        private const string Purchase = "Visit w w w dot vendor dot example to purchase.\n";
        /// <summary>
        /// A random name gives each test instance its own home, which Dispose deletes.
        /// </summary>
        private readonly string _home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _dataFolder;

        public AddInTests()
        {
            // This lies under the XDG_CONFIG_HOME given to the child, so the files Save writes
            // here reach the add-in.
            _dataFolder = Path.Combine(_home, ".config", "OutSpoken");
            Directory.CreateDirectory(_dataFolder);
            File.WriteAllText(Path.Combine(_home, "EmailNotification.txt"), Sample);
        }

        public void Dispose()
        {
            Directory.Delete(_home, true);
        }

        private string Run(params string[] lines)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "Outlook.exe") + "\" \"" + Path.Combine(folder, "OutSpoken.dll") + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardInput = start.RedirectStandardOutput = start.RedirectStandardError = true;
            start.EnvironmentVariables["HOME"] = _home;
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(_home, ".config");
            using (Process process = Process.Start(start))
            {
                // Standard error is drained in the background while standard output is read, so
                // neither pipe can fill up and stall the child.
                Task<string> errors = process.StandardError.ReadToEndAsync();
                foreach (string line in lines)
                    process.StandardInput.WriteLine(line);
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                return errors.Result + output;
            }
        }

        private void Save(string file, object value)
        {
            using (Stream stream = File.Create(Path.Combine(_dataFolder, file)))
                new BinaryFormatter().Serialize(stream, value);
        }

        [Fact]
        public void StartupBuildsThePopupAndShutdownRemovesIt()
        {
            // The menu prints after start-up and again after shutdown; the final bare Menu bar:
            // shows that the popup was deleted.
            Assert.EndsWith("Menu bar:\n  OutSpoken\n    Read Subject (FaceId 1664)\n    Read Sender (FaceId 1664)\n"
                + "    Mute (FaceId 1)\n    User Info (FaceId 0)\n    Train Model (FaceId 0)\nMenu bar:\n", Run());
        }

        [Fact]
        public void TrainedModelSpeaksMailWithNicknameTitleSubjectAndSender()
        {
            Preferences preferences = new Preferences();
            preferences.NickName = "Bob";
            preferences.UserSex = Sex.Femail;
            Save("Preferences.dat", preferences);
            // After Train Model, the mail is spoken with the saved nickname, mam for Femail, and
            // FW: Report read as Forward, Report.
            Assert.Contains("[voice] Demo version of Out Spoken.   good day Bob , you have mail mam. "
                + "The subject is Forward,  Report. It is from Ann Smith. " + Purchase,
                Run("click Train Model", "mail Ann Smith | FW: Report"));
        }

        [Fact]
        public void ReadTogglesAreSavedAndLeaveOutSubjectAndSender()
        {
            // The second run's start-up menu shows FaceId 1 for both toggles, so the first run's
            // clicks outlived its process.
            Run("click Read Subject", "click Read Sender");
            string output = Run("click Train Model", "mail Ann Smith | Report");
            Assert.Contains("    Read Subject (FaceId 1)\n    Read Sender (FaceId 1)\n", output);
            Assert.Contains("[voice] Demo version of Out Spoken.   good day  , you have mail sir. " + Purchase, output);
        }

        [Fact]
        public void MuteSpeaksNothing()
        {
            string output = Run("click Train Model", "click Mute", "mail Ann Smith | Report", "menu");
            Assert.Contains("    Mute (FaceId 1664)\n", output);
            Assert.DoesNotContain("[voice]", output);
        }

        [Fact]
        public void TrainModelWithoutSampleKeepsTheModelInUse()
        {
            // The first run keeps a trained model. With the sample gone, the second Train Model
            // finds no text and the old model still speaks.
            Run("click Train Model");
            File.Delete(Path.Combine(_home, "EmailNotification.txt"));
            Assert.Contains("good day  , you have mail sir.", Run("click Train Model", "mail Ann Smith | Report"));
        }

        [Fact]
        public void PreferencesFileNamingAnotherTypeIsRefusedAtStartup()
        {
            Save("Preferences.dat", new Hashtable());
            Assert.Contains("Unexpected type in preferences file: System.Collections.Hashtable", Run());
        }

        /// <summary>
        /// Starts the add-in in this test's own process, the only start it makes, to deliver an
        /// item that the stand-in program's commands cannot.
        /// </summary>
        [Fact]
        public void ItemThatIsNotMailIsIgnored()
        {
            SpeechModel model = new SpeechModel();
            model.Train(Sample);
            Save("SpeechModel.dat", model);
            // The add-in started below runs in this process and reads the data folder from this
            // process's environment.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_home, ".config"));
            StringWriter spoken = new StringWriter();
            Console.SetOut(spoken);
            Microsoft.Office.Interop.Outlook.Application outlook = new Microsoft.Office.Interop.Outlook.Application();
            Program.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OutSpoken.dll"), outlook);
            Items inbox = outlook.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Items;
            inbox.Deliver(new object());
            MailItem mail = new MailItem();
            mail.SenderName = "Ann Smith";
            mail.Subject = "Report";
            inbox.Deliver(mail);
            string text = "";
            // Speaking may finish on another thread, so the output is polled up to 100 times at
            // 100 ms, about ten seconds in all.
            for (int wait = 0; wait < 100 && !text.Contains("[voice]"); wait++)
            {
                Thread.Sleep(100);
                // Console.SetOut installs a wrapper that locks on itself, so this lock keeps reads
                // and writes from overlapping.
                lock (Console.Out)
                    text = spoken.ToString();
            }
            // Splitting gives one part more than the marker occurs. One spoken line gives two
            // parts and a count of 1, so only the mail spoke.
            Assert.Equal(1, text.Split(new[] { "[voice]" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void UserInfoWritesEditsIntoItsPreferences()
        {
            Preferences preferences = new Preferences();
            preferences.NickName = "Ann";
            preferences.UserSex = Sex.Femail;
            using (UserInfo form = new UserInfo())
            {
                // Setting UserPreferences fills the controls. The edits below reach preferences
                // without OK being pressed, and are checked after the form is disposed.
                form.UserPreferences = preferences;
                TextBox nickName = (TextBox)form.Controls["nickNameTextBox"];
                Assert.Equal("Ann", nickName.Text);
                Assert.True(((RadioButton)form.Controls["femaleRadioButton"]).Checked);
                nickName.Text = "Bob";
                ((RadioButton)form.Controls["maleRadioButton"]).Checked = true;
            }
            Assert.Equal("Bob", preferences.NickName);
            Assert.Equal(Sex.Male, preferences.UserSex);
        }
    }
}
