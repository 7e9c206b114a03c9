// Stand-in for the SAPI voice (SpeechLib): each text it is asked to speak is written as one line
// "[voice] <text>" to standard output, and is done speaking when Speak returns.
using System;

namespace SpeechLib
{
    public enum SpeechVoiceSpeakFlags
    {
        SVSFDefault = 0,
        SVSFlagsAsync = 1
    }

    public interface SpVoice
    {
        int Speak(string Text, SpeechVoiceSpeakFlags Flags);
        bool WaitUntilDone(int msTimeout);
    }

    public class SpVoiceClass : SpVoice
    {
        private int _spoken;

        public int Speak(string Text, SpeechVoiceSpeakFlags Flags)
        {
            Console.WriteLine("[voice] " + Text);
            return ++_spoken;
        }

        public bool WaitUntilDone(int msTimeout)
        {
            return true;
        }
    }
}
