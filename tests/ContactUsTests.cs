/*
 * Drives the update manager window's contact form from start to finish against a real SMTP
 * listener. Each test instance starts a Python aiosmtpd process on a local port, with a Mailbox
 * handler storing mail in a fresh temp folder, and waits until it accepts connections. Dispose
 * kills that process. OpenMailForm and Fill work the window through the shared fixture, and every
 * control access is marshalled onto the window's UI thread. Both tests end by checking that every
 * attachment file can be opened exclusively, which shows the form kept no stream open on it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Jaltavio.Norvabex.UpdateManager;
using Xunit;

namespace Jaltavio.Tests
{
    /// <summary>
    /// Contact us in the running window, sending to a real SMTP server (aiosmtpd) on 127.0.0.1.
    /// </summary>
    [Collection("MainWindow")]
    public class ContactUsTests : IDisposable
    {
        private readonly MainWindowFixture m_Fixture;
        /// <summary>
        /// A unique folder per test instance, so the single message the success test expects under
        /// its "new" subfolder can only come from that test.
        /// </summary>
        private readonly string m_MailDir = Path.Combine(Path.GetTempPath(), "JaltavioMail" + Guid.NewGuid().ToString("N"));
        private readonly int m_Port = CompressionChannelTests.FreePort();
        private readonly Process m_Server;

        public ContactUsTests(MainWindowFixture fixture)
        {
            m_Fixture = fixture;
            // UseShellExecute is false so python3 is started directly. "-l" binds the listener to
            // loopback on m_Port, and "-c" picks the Mailbox handler, which receives m_MailDir as
            // its argument.
            m_Server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m aiosmtpd -n -l 127.0.0.1:" + m_Port + " -c aiosmtpd.handlers.Mailbox " + m_MailDir) { UseShellExecute = false });
            // Polls for up to 30 seconds until a TCP connect succeeds, so the first send doesn't
            // race the server's startup.
            SpinWait.SpinUntil(() => { try { new TcpClient("127.0.0.1", m_Port).Close(); return true; } catch (SocketException) { return false; } }, 30000);
        }

        public void Dispose()
        {
            // xUnit builds and disposes a new instance per test, so each test gets its own server,
            // and it is stopped afterwards.
            m_Server.Kill();
        }

        private SendMailForm OpenMailForm()
        {
            // Posted with BeginInvoke so this thread doesn't wait on the click. The form is then
            // found by polling Application.OpenForms for up to 30 seconds; null is returned if it
            // never appears.
            m_Fixture.Window.BeginInvoke(new MethodInvoker(((Button)m_Fixture.Find(m_Fixture.Window, "m_BtnContactUs")).PerformClick));
            SendMailForm form = null;
            SpinWait.SpinUntil(() => (form = m_Fixture.Ui(() => Application.OpenForms.OfType<SendMailForm>().FirstOrDefault())) != null, 30000);
            return form;
        }

        private string Fill(SendMailForm form, string port, params string[] attachments)
        {
            // All fields are set in one marshalled call. The returned attachment text lists each
            // path followed by ";", e.g. "a;b;" for two files.
            return m_Fixture.Ui(() =>
            {
                m_Fixture.Find(form, "m_TxtFrom").Text = "user@mailhost.example";
                m_Fixture.Find(form, "m_TxtSubject").Text = "Update failed";
                m_Fixture.Find(form, "m_TxtBody").Text = "The log is attached.";
                m_Fixture.Find(form, "m_TxtHost").Text = "127.0.0.1";
                m_Fixture.Find(form, "m_TxtPort").Text = port;
                // Mono's SmtpClient throws NotImplementedException for default credentials.
                m_Fixture.Find(form, "m_TxtUsername").Text = "user";
                m_Fixture.Find(form, "m_TxtPassword").Text = "secret";
                form.SetAttachments(new List<string>(attachments));
                return m_Fixture.Find(form, "m_TxtAttached").Text;
            });
        }

        /// <summary>Throws while a stream that the mail form opened on the file is still open.</summary>
        private static void OpenAlone(string path)
        {
            new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        private bool MailFormOpen()
        {
            return m_Fixture.Ui(() => Application.OpenForms.OfType<SendMailForm>().Any());
        }

        [Fact]
        public void SendDeliversTheMessageWithItsAttachmentsAndCloses()
        {
            var a = Path.GetTempFileName();
            var b = Path.GetTempFileName();
            File.WriteAllText(a, "first log");
            File.WriteAllText(b, "second log");
            var form = OpenMailForm();

            Assert.Equal(a + ";" + b + ";", Fill(form, m_Port.ToString(), a, b));
            // Ui runs the click synchronously on the UI thread; the close is awaited separately
            // below.
            m_Fixture.Ui(() => { ((Button)m_Fixture.Find(form, "m_BtnSend")).PerformClick(); return 0; });

            Assert.True(SpinWait.SpinUntil(() => !MailFormOpen(), 30000));
            // Single fails unless exactly one message landed in the Maildir "new" folder.
            var mail = File.ReadAllText(Directory.GetFiles(Path.Combine(m_MailDir, "new")).Single());
            // The recipient is never filled in by the test, so it comes from the form itself.
            Assert.Contains("To: support@mailhost.example", mail);
            Assert.Contains("Subject: Update failed", mail);
            // Attachments are matched by the Base64 of their raw bytes inside the stored MIME
            // text.
            Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(a)), mail);
            Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(b)), mail);
            OpenAlone(a);
            OpenAlone(b);
        }

        [Fact]
        public void RefusedConnectionShowsTheErrorAndKeepsTheForm()
        {
            var log = Path.GetTempFileName();
            var form = OpenMailForm();
            // A port no server was started on, so the connection is refused.
            Fill(form, CompressionChannelTests.FreePort().ToString(), log);

            // Posted so this thread can go on to find and close the error dialog while the click
            // is still running; EndInvoke then waits for the click to finish.
            var click = m_Fixture.Window.BeginInvoke(new MethodInvoker(((Button)m_Fixture.Find(form, "m_BtnSend")).PerformClick));
            Form error = null;
            // The error dialog is identified only by its caption.
            SpinWait.SpinUntil(() => (error = m_Fixture.Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Error while sending mail"))) != null, 30000);
            Assert.NotNull(error);
            m_Fixture.Ui(() => { error.Close(); return 0; });
            m_Fixture.Window.EndInvoke(click);

            // After the failure the form stays open with its text intact, so the user can retry.
            Assert.True(MailFormOpen());
            Assert.Equal("Update failed", m_Fixture.Ui(() => m_Fixture.Find(form, "m_TxtSubject").Text));
            OpenAlone(log);
            // Closed here because the window is shared across the collection and later tests look
            // up mail forms by type.
            m_Fixture.Ui(() => { form.Close(); return 0; });
        }
    }
}
