/*
 * Checks that PDF.WordWrap breaks text at spaces or after punctuation within the width, splits at
 * CR LF, and cuts a word longer than the width into full-width pieces.
 */
using Xunit;

namespace GarraNia.Tests
{
    public class WordWrapTests
    {
        [Fact]
        public void BreaksAfterTheLastBreakCharacterWithinTheLimit()
        {
            Assert.Equal(new[] { "one", "two", "three" }, PDF.WordWrap("one two three", 5));
            // "Valve," and "stuck-" are each 6 characters, so a width of 7 breaks right after the
            // comma and the hyphen.
            Assert.Equal(new[] { "Valve,", "stuck-", "open" }, PDF.WordWrap("Valve,stuck-open", 7));
        }

        [Fact]
        public void SplitsAtCrLf()
        {
            Assert.Equal(new[] { "abc", "", "def" }, PDF.WordWrap("abc\r\ndef", 50));
        }

        [Fact]
        public void SplitsALongWordHard()
        {
            var lines = PDF.WordWrap(new string('a', 120), 50);
            // 120 characters at width 50 give 50 + 50 + 20.
            Assert.Equal(new[] { 50, 50, 20 }, lines.ConvertAll(l => l.Length));
        }
    }
}
