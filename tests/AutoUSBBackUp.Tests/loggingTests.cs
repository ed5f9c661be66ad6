/*
 * Tests that logging.Log adds each message to the shared singleton's loglist, as a line ending in
 * four spaces plus the message, and that the list is capped at 2000 lines.
 */
using System.Linq;
using Xunit;

namespace AutoUSBBackUp.Tests
{
    public class loggingTests
    {
        [Fact]
        public void LogAddsLineEndingWithMessage()
        {
            logging.Log("BackUp Stick erkannt");

            Assert.EndsWith("    BackUp Stick erkannt", logging.Instance.loglist.Last());
        }

        [Fact]
        public void LogDropsOldestLinePast2000()
        {
            // The loop makes 2001 calls, one past the cap, so "Zeile 0" and any older lines are
            // pushed out and "Zeile 1" comes first.
            for (int i = 0; i <= 2000; i++)
                logging.Log("Zeile " + i);

            Assert.Equal(2000, logging.Instance.loglist.Count);
            Assert.EndsWith("    Zeile 1", logging.Instance.loglist.First());
            Assert.EndsWith("    Zeile 2000", logging.Instance.loglist.Last());
        }
    }
}
