/*
 * Learns which word follows which from a token sequence, then replays those statistics to build
 * and speak random phrases. Train fills two StatisticalModel slots from each adjacent token pair.
 * One slot is keyed by the last two preceding words held in a WordStack, the other by the last
 * one, and a "~" token resets that context. GeneratePhrase must follow Train; it starts from a "*"
 * context and tries the two-word slot before the one-word slot.
 */
using System;
using System.Collections;
using System.Text;

namespace RalreDor.OutSpoken.PhraseGenerator
{
    [Serializable]
    public class SpeechModel
    {
        /// <summary>
        /// Number of model slots and the longest context length; slot y is keyed by up to _maxGrams
        /// - y words.
        /// </summary>
        private const int	_maxGrams = 2;
        private StatisticalModel[] _models;
        /// <summary>
        /// Set only by Train; GeneratePhrase throws while it is false.
        /// </summary>
        private bool		_ready=false;

        public void Train(string text)
        {
            string[] tokens = RalreDor.OutSpoken.PhraseGenerator.Tokenizer.Parse(text);
            Train(tokens);
        }

        public void Train(string[] tokens)
        {
            // Each call discards earlier training and starts from empty slots.
            _models = new StatisticalModel[_maxGrams];

            for(int x = 0; x < _maxGrams; x++)
                _models[x] = new StatisticalModel();

            WordStack stack = new WordStack();
            string word = "";
			string prev = "";

            // Learn!            
            for(int x = 0; x < tokens.Length - 1; x++) {

                word = tokens[x + 1];
                prev = tokens[x];

                // A "~" ends a run: the context is emptied and the pair starting with it is not
                // recorded.
                if (prev.Equals("~"))
                    stack.Clear();
                else
                {
                    stack.Push(prev);

                    // add to the models
                    for (int y = 0; y < _models.Length; y++)
                    {
                        // For tokens "*", "a", "b", the pair ("a", "b") is stored under "* a" in
                        // slot 0 and "a" in slot 1; the first pair has only "*" for both keys.
                        _models[y].AddToken(stack.Top(_maxGrams - y), word);
                    }
                }
            }

            _ready = true;
        }

        private class WordStack
        {
            private ArrayList _words = new ArrayList();

            public void Push(string token)
            {
                _words.Add(token);
            }

            public string Top(int count)
            {
                StringBuilder sb = new StringBuilder();
                // Starts count words from the end, or at zero when fewer are held, so Top(2) on
                // one word returns that word and on none returns an empty string.
                for (int x = Math.Max(_words.Count - count, 0) ; x < _words.Count; x++)
                {
                    sb.Append(" ");
                    sb.Append((string)_words[x]);
                }

                return sb.ToString().Trim();
            }

            public void Clear()
            {
                _words = new ArrayList();
            }
        }

        public string GeneratePhrase()
        {

            if(!_ready)
                throw new InvalidOperationException("The model needs to be trained before a phrase can be generated");
            
            string token = "";
            
            StringBuilder generated = new StringBuilder();
            
            WordStack stack = new WordStack();
            // Seeds the context so the first lookup uses "*" as its key.
            stack.Push("*");
            
            // Loops until "~" is drawn or neither slot knows the context, as after the last of
            // tokens that do not end with "~".
            while(token != "~")
            {                
                int currentGram = 0;
                token = string.Empty;
                //select next word
                while(string.IsNullOrEmpty(token) && currentGram < _maxGrams)
                {
                    // Slot 0 is tried with the last two words; an empty result moves on to slot 1
                    // with the last word only.
                    token = _models[currentGram].GetToken(stack.Top(_maxGrams - currentGram));
                    currentGram++;
                }                
                                
                if (token == null)
                    break;

                // Blank tokens stay out of the context, while "~" and "*" still enter it.
                if (token.Trim().Length > 0)
                    stack.Push(token);

                if (token != "*" && token != "~" &&	token.Length > 0)
                {
                    generated.Append(" ");
                    generated.Append(token);
                }
                

            }

            // Each word is preceded by a space, so a non-empty result begins with one.
            return generated.ToString();
        }

		public void Speek()
		{
			Speek(GeneratePhrase());
		}

        public static void Speek(string text)
        {
            SpeechLib.SpVoice sv = new SpeechLib.SpVoiceClass();
            sv.Speak(text,SpeechLib.SpeechVoiceSpeakFlags.SVSFlagsAsync);
            // Speak returns at once because of the async flag; this waits up to 5000 ms for speech
            // to finish.
            sv.WaitUntilDone(5000);
        }

    }
}
