/*
 * A fixed-size dialog shows a Preferences object's nickname and sex, and writes each change in the
 * text box or radio buttons straight back into that object, so edits stay there whether the dialog
 * closes with OK or Cancel. The constructor builds the controls and hooks their change events to
 * UserInfoChanged. UserPreferences must be set before any control changes, since the handler
 * writes into it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalreDor.OutSpoken
{
    /// <summary>
    /// Dialog that edits the user's nickname and sex.
    /// </summary>
    internal class UserInfo : Form
    {
        /// <summary>
        /// These are fields, unlike the label and buttons, because the UserPreferences setter and
        /// UserInfoChanged use them after construction.
        /// </summary>
        private TextBox _nickNameTextBox = new TextBox();
        private RadioButton _maleRadioButton = new RadioButton();
        private RadioButton _femaleRadioButton = new RadioButton();
        private Preferences _preferences;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public UserInfo()
        {
            Label nickNameLabel = new Label();
            Button okButton = new Button();
            Button cancelButton = new Button();

            nickNameLabel.Text = "Nickname:";
            nickNameLabel.SetBounds(12, 15, 70, 20);
            // These Name values let code look the controls up through Controls by key, as the
            // tests do.
            _nickNameTextBox.Name = "nickNameTextBox";
            _nickNameTextBox.SetBounds(85, 12, 150, 20);
            _maleRadioButton.Name = "maleRadioButton";
            _maleRadioButton.Text = "Male";
            _maleRadioButton.SetBounds(85, 40, 70, 20);
            _femaleRadioButton.Name = "femaleRadioButton";
            _femaleRadioButton.Text = "Female";
            _femaleRadioButton.SetBounds(160, 40, 75, 20);
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(79, 72, 75, 23);
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(160, 72, 75, 23);

            this.Text = "User Info";
            this.ClientSize = new Size(247, 107);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            // Enter and Esc press OK and Cancel, and their DialogResult values close a modal
            // dialog with that result.
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
            this.Controls.AddRange(new Control[] { nickNameLabel, _nickNameTextBox, _maleRadioButton, _femaleRadioButton, okButton, cancelButton });

            _nickNameTextBox.TextChanged += new EventHandler(UserInfoChanged);
            _maleRadioButton.CheckedChanged += new EventHandler(UserInfoChanged);
            _femaleRadioButton.CheckedChanged += new EventHandler(UserInfoChanged);
        }

        /// <summary>
        /// The preferences shown and edited; each edit is written into this object at once.
        /// </summary>
        public Preferences UserPreferences
        {
            get { return _preferences; }
            set
            {
                // This is stored before the controls are set, since each assignment below raises
                // UserInfoChanged, which writes into _preferences.
                _preferences = value;
                _nickNameTextBox.Text = value.NickName;
                _maleRadioButton.Checked = value.UserSex == Sex.Male;
                _femaleRadioButton.Checked = value.UserSex == Sex.Femail;
            }
        }

        private void UserInfoChanged(object sender, EventArgs e)
        {
            _preferences.NickName = _nickNameTextBox.Text;
            // Sex is written only for a checked button, so with neither checked UserSex keeps its
            // value. Switching from Female to Male ends with only Male checked, which leaves Male.
            if (_maleRadioButton.Checked)
                _preferences.UserSex = Sex.Male;
            if (_femaleRadioButton.Checked)
                _preferences.UserSex = Sex.Femail;
        }
    }
}
