using System;

namespace RalreDor.OutSpoken
{
    /// <summary>
    /// Preferences stored from user.
    /// </summary>
    [Serializable]
    class Preferences
    {
        /// <summary>
        /// Empty nickname leaves %name% replaced by nothing in the spoken phrase.
        /// </summary>
        private string _nickName = "";        
        /// <summary>
        /// A new Preferences defaults to male address and reading both subject and sender.
        /// </summary>
        private Sex _sex = Sex.Male;
        private bool _readSubject = true;
        private bool _readSender = true;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public Preferences()
        {

        }

        /// <summary>
        /// Nickname of user from text box.
        /// </summary>
        public string NickName
        {
            get { return _nickName; }
            set { _nickName = value; }
        }

        /// <summary>
        /// User's sex.
        /// </summary>       
        public Sex UserSex
        {
            get { return _sex; }
            set { _sex = value; }
        }

        /// <summary>
        /// Determine if email subject is read.
        /// </summary>
        public bool ReadSubject
        {
            get { return _readSubject; }
            set { _readSubject = value; }
        }

        /// <summary>
        /// Determine if email sender is read
        /// </summary>
        public bool ReadSender
        {
            get { return _readSender; }
            set { _readSender = value; }
        }
    }
}
