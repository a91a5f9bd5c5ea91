/*
 * Checks the two helpers the activation link depends on: the round trip through security.Encrip
 * and security.DesEncrip, and the five-minute window that GetTimeResult.GetDiferenceFiveMinutes
 * accepts.
 */
using System;
using Insurance.Utils;
using Xunit;

namespace Insurance.Tests
{
    // The activation link (Asociados/Active?m=..&d=..) rests on these two rules.
    public class ActivationLinkTests
    {
        [Fact]
        public void EncryptedTextIsUrlSafeAndComesBack()
        {
            // The "o" format gives a full round-trip timestamp, and Assert.Equal compares the
            // exact text, so any lost character fails the test.
            var sent = DateTime.Now.ToString("o");
            var cipher = security.Encrip(sent);

            Assert.DoesNotContain(sent, cipher);
            // The cipher may hold only letters, digits, underscore and hyphen, so it fits in a
            // query string unescaped.
            Assert.Matches("^[A-Za-z0-9_-]+$", cipher);
            Assert.Equal(sent, security.DesEncrip(cipher));
        }

        [Fact]
        public void LinkIsValidForFiveMinutesOnly()
        {
            // Four and six minutes back sit one minute either side of the limit; five exactly is
            // not tried.
            Assert.True(GetTimeResult.GetDiferenceFiveMinutes(DateTime.Now.AddMinutes(-4)));
            Assert.False(GetTimeResult.GetDiferenceFiveMinutes(DateTime.Now.AddMinutes(-6)));
        }
    }
}
