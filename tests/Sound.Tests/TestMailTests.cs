using System.Net.Mail;
using MelraRel.Remote.Control;
using Xunit;

namespace Sound.Tests
{
    // The maintenance page's test mail (RemoteControlMail). SendTestMail opens a progress dialog (WPF), so its
    // worker, sendTestMail, is run here.
    public class TestMailTests
    {
        private class Mail : RemoteControlMail
        {
            public Result Send() => sendTestMail(null);
        }

        [Fact]
        public void SendTestMail_NoSender_IsAParameterError()
        {
            // The page passes null for an empty or invalid sender; it is refused before any connection.
            var mail = new Mail { SmtpAddress = "127.0.0.1", SmtpPort = 25, Recipient = new[] { new MailAddress("to@example.com") } };

            Assert.Equal(RemoteControlMail.Result.ResultCode.ParameterError, mail.Send().Code);
        }
    }
}
