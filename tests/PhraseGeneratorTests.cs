using System;
using RalreDor.OutSpoken.PhraseGenerator;
using Xunit;

namespace RalreDor.OutSpoken.Tests
{
    public class PhraseGeneratorTests
    {
        [Fact]
        public void ParseSplitsPunctuationMarksLineBreaksAndLowersCase()
        {
            Assert.Equal(new[] { "*", "hello", ",", "world", "!", "~", "*", "bye", "?" },
                Tokenizer.Parse("Hello, World!\r\nBye?"));
        }

        [Fact]
        public void ModelTrainedOnOneLineGeneratesThatLine()
        {
            SpeechModel model = new SpeechModel();
            Assert.Throws<InvalidOperationException>(() => model.GeneratePhrase());
            model.Train("Good day %name%, new mail for you.\n");
            Assert.Equal(" good day %name% , new mail for you .", model.GeneratePhrase());
        }
    }
}
