/*
 * Tests the tokenizer and SpeechModel. Parse lowercases words, splits punctuation into tokens of
 * their own and brackets each line with * and ~. A model throws before training, then yields the
 * one line it learned. Generate bounds a call to five seconds, so a hang fails the test instead of
 * stalling the run.
 */
using System;
using System.Threading.Tasks;
using RalreDor.OutSpoken.PhraseGenerator;
using Xunit;

namespace RalreDor.OutSpoken.Tests
{
    public class PhraseGeneratorTests
    {
        [Fact]
        public void ParseSplitsPunctuationMarksLineBreaksAndLowersCase()
        {
            // The \r\n pair counts as one line break, so the second line opens with its own *.
            Assert.Equal(new[] { "*", "hello", ",", "world", "!", "~", "*", "bye", "?", "~" },
                Tokenizer.Parse("Hello, World!\r\nBye?"));
        }

        [Fact]
        public void ModelTrainedOnOneLineGeneratesThatLine()
        {
            SpeechModel model = new SpeechModel();
            Assert.Throws<InvalidOperationException>(() => model.GeneratePhrase());
            model.Train("Good day %name%, new mail for you.\n");
            Assert.Equal(" good day %name% , new mail for you .", model.GeneratePhrase());
            // A last line with no line break, and a last word that nothing follows, end the phrase.
            model.Train("Good day %name%, new mail for you. ");
            Assert.Equal(" good day %name% , new mail for you .", Generate(model));
            // Tokens given directly, with no closing ~, yield a phrase that stops at mail.
            model.Train(new[] { "*", "new", "mail" });
            Assert.Equal(" new mail", Generate(model));
            // Mails that arrive together each speak on their own thread from the same fresh model.
            for (int run = 0; run < 1000; run++)
            {
                model.Train("Good day %name%, new mail for you.\n");
                // For each of 1000 fresh trainings, eight concurrent calls must each return the
                // full trained line.
                Task<string>[] phrases = new Task<string>[8];
                for (int x = 0; x < phrases.Length; x++)
                    phrases[x] = Task.Run(() => model.GeneratePhrase());
                foreach (Task<string> phrase in phrases)
                    Assert.Equal(" good day %name% , new mail for you .", phrase.Result);
            }
        }

        private static string Generate(SpeechModel model)
        {
            Task<string> phrase = Task.Run(() => model.GeneratePhrase());
            Assert.True(phrase.Wait(5000), "GeneratePhrase did not return");
            return phrase.Result;
        }
    }
}
