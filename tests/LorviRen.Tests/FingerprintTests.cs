using System;
using FingerprintLib;
using Xunit;

namespace LorviRen.Tests
{
    // F1: machine and session fingerprints on this machine (the Windows-only queries fall back to
    // empty values under mono).
    public class FingerprintTests
    {
        [Fact]
        public void The_same_machine_and_user_give_the_same_digests_and_another_user_different_ones()
        {
            var a = new MachineFingerprint();
            var b = new MachineFingerprint();

            string hex = a.GetFingerprintSha256Hex("plain");
            Assert.Matches("^[0-9a-f]{64}$", hex);
            Assert.Equal(hex, b.GetFingerprintSha256Hex("plain"));
            Assert.Equal(Convert.ToBase64String(a.GetFingerprintSha256Bytes("plain")), b.GetFingerprintSha256Base64("plain"));
            Assert.NotEqual(hex, b.GetFingerprintSha256Hex("twofa"));

            string session = a.GetSessionFingerprintSha256Hex("plain");
            Assert.Equal(session, b.GetSessionFingerprintSha256Hex("plain"));
            Assert.Equal(44, b.GetSessionFingerprintSha256Base64("plain").Length);
            Assert.NotEqual(session, b.GetSessionFingerprintSha256Hex("twofa"));
            Assert.NotEqual(session, hex);
        }

        [Fact]
        public void The_strings_name_this_machine_and_session_and_end_with_the_user()
        {
            var f = new MachineFingerprint();
            string machine = f.GetFingerprintString("plain");
            Assert.StartsWith("MachineName=" + Environment.MachineName + ";OSVersion=", machine);
            Assert.Contains(";ProcessorId=", machine);      // a failed WMI query leaves the key with no value
            Assert.EndsWith(";TaldeToUsername=plain;", machine);
            Assert.Equal(machine, f.GetFingerprintString(null) + "TaldeToUsername=plain;");

            string session = f.GetSessionFingerprintString("plain");
            Assert.Contains(";UserName=" + Environment.UserName + ";Scope=Console;", session);
            Assert.EndsWith("TaldeToUsername=plain;", session);
        }
    }
}
