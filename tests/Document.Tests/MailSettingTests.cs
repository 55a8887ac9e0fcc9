/*
 * Fills the mail page's sender, SMTP password and one recipient address through
 * MailSetting.DataSource, saves the document as binary and loads it back. A fresh DataSource must
 * then read the same values. The test shares the XDocMan.Instance collection, so xUnit does not
 * run it in parallel with other tests that use the same singleton.
 */
using System;
using System.IO;
using MelraRel;
using Xunit;

namespace Document.Tests
{
    /// <summary>
    /// The mail page's sender, SMTP password and recipient address reach the .vx3 file and come back
    /// through the file loader.
    /// </summary>
    [Collection("XDocMan.Instance")]
    public class MailSettingTests : IDisposable
    {
        /// <summary>
        /// A unique file name per instance keeps runs apart; Dispose deletes the file afterwards.
        /// </summary>
        readonly string path_ = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".vx3");

        public void Dispose() { File.Delete(path_); }

        [Fact]
        public void EnteredAddressesAndPassword_SurviveSaveAndOpen()
        {
            // Starts from a newly initialized document so that earlier tests leave no values
            // behind.
            XDocMan.Instance.SetDoc(XDocMan.GetInitializedDoc(AppConst.PowerSupply230V, 1, 0, 0), false, null);
            var page = new MailSetting.DataSource();
            page.Sender = "alarm@example.org";
            page.SMTPPassword = "secret";
            page.Recipients[3].Address = "ops@example.org";

            XDocMan.Instance.BinSave(path_);
            Assert.True(XDocMan.Instance.BinLoad(path_, false));

            // A new DataSource reads from the document that BinLoad just replaced.
            page = new MailSetting.DataSource();
            Assert.Equal("alarm@example.org", page.Sender);
            Assert.Equal("secret", page.SMTPPassword);
            Assert.Equal("ops@example.org", page.Recipients[3].Address);
        }
    }
}
