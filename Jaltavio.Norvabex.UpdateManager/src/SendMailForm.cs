/*
 * Shows a Windows Forms dialog that sends sender, subject, body and a list of attached files by
 * SMTP to one fixed recipient. The SMTP host, port, credentials and SSL flag come from the
 * dialog's fields. The constructor starts with an empty attachment list, and SetAttachments can
 * replace it while also filling the read-only display box. Clicking Send builds a MailMessage,
 * configures an SmtpClient and sends, then closes the dialog. The message and the client are
 * disposed whether or not sending succeeds.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Jaltavio.Norvabex.UpdateManager
{
	public class SendMailForm : Form
	{
		/// <summary>
		/// SetAttachments replaces this reference rather than copying the list, so until it is
		/// called the send loop runs zero times.
		/// </summary>
		List<string> m_Attachments;

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Button m_BtnSend;
		private System.Windows.Forms.Label m_LblFrom;
		private System.Windows.Forms.Label m_LblSubject;
		private System.Windows.Forms.TextBox m_TxtFrom;
		private System.Windows.Forms.TextBox m_TxtSubject;
		private System.Windows.Forms.RichTextBox m_TxtBody;
		private System.Windows.Forms.Label m_LblServer;
		private System.Windows.Forms.Label m_LblPort;
		private System.Windows.Forms.Label m_LblAttachments;
		private System.Windows.Forms.TextBox m_TxtHost;
		private System.Windows.Forms.TextBox m_TxtPort;
		private System.Windows.Forms.TextBox m_TxtAttached;
		private System.Windows.Forms.Label m_LblUsername;
		private System.Windows.Forms.Label m_LblPassword;
		private System.Windows.Forms.TextBox m_TxtUsername;
		private System.Windows.Forms.TextBox m_TxtPassword;
		private System.Windows.Forms.CheckBox m_ChkUseSSL;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public SendMailForm()
		{
			InitializeComponent();
			m_Attachments = new List<string>();
		}

		/// <summary>
		/// Sends to the fixed support address. On success the form closes; on any failure the
		/// exception text is shown and the form stays open with its fields intact.
		/// </summary>
		private void m_BtnSend_Click(object sender, EventArgs e)
		{
			// Declared outside the try so that the finally block can dispose whatever was created
			// before a failure; if an attachment path throws, smtp is still null.
			MailMessage message = null;
			SmtpClient smtp = null;
			try
			{
				// Create a message and set up the recipients.
				message = new MailMessage(
					m_TxtFrom.Text,
					"support@mailhost.example",
					m_TxtSubject.Text,
					m_TxtBody.Text);

				// Each entry is a file path and Attachment opens the file here, so a missing file
				// throws into the catch before anything is sent.
				foreach(string attach in m_Attachments)
				{
					message.Attachments.Add(new Attachment(attach));
				}

				// Send the message.
				smtp = new SmtpClient();
				// The host is used exactly as typed, and an empty host makes Send throw, which is
				// reported by the catch.
				smtp.Host = m_TxtHost.Text;
				smtp.EnableSsl = m_ChkUseSSL.Checked;
				int port;
				// An empty or non-numeric port leaves SmtpClient's default port in place.
				if (!string.IsNullOrEmpty(m_TxtPort.Text))
				{
					// For example, "587" sets port 587, while a parsed value of 0 or less makes
					// the Port setter throw into the catch.
					if (int.TryParse(m_TxtPort.Text, out port))
						smtp.Port = port;
				}
				// Explicit credentials are used only when both user name and password are filled.
				// Otherwise the logged-on Windows account's credentials are used.
				if (!string.IsNullOrEmpty(m_TxtUsername.Text)
					&& !string.IsNullOrEmpty(m_TxtPassword.Text))
					smtp.Credentials = new NetworkCredential(m_TxtUsername.Text, m_TxtPassword.Text);
				else
					smtp.UseDefaultCredentials = true;
				smtp.Send(message);
				// Reached only when Send returns without throwing, and the finally block still
				// runs after Close.
				this.Close();
			}
			catch(Exception ex)
			{
				// Only the exception's message text is shown, not its inner exception.
				MessageBox.Show(ex.Message, "Error while sending mail");
			}
			finally
			{
				// The attachments are disposed by themselves too, as Mono's MailMessage.Dispose leaves
				// the attached files open.
				if (smtp != null)
					smtp.Dispose();
				if (message != null)
				{
					message.Attachments.Dispose();
					message.Dispose();
				}
			}
		}

		/// <summary>
		/// Stores the caller's list itself, so later changes to that list change what is sent. The
		/// display is appended to, so files "a.log" and "b.txt" show as "a.log;b.txt;".
		/// </summary>
		public void SetAttachments(List<string> attachments)
		{
			m_Attachments = attachments;
			foreach(string attach in attachments)
			{
				// An empty list leaves the box unchanged, and a second call appends its files
				// after the first list's, although only the second list is sent.
				m_TxtAttached.Text += attach + ";";
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// InitializeComponent never assigns components, so it stays null and this branch is
			// skipped.
			if( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Jaltavio.Norvabex.UpdateManager.SendMailForm));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.m_BtnSend = new System.Windows.Forms.Button();
			this.m_LblFrom = new System.Windows.Forms.Label();
			this.m_LblSubject = new System.Windows.Forms.Label();
			this.m_TxtFrom = new System.Windows.Forms.TextBox();
			this.m_TxtSubject = new System.Windows.Forms.TextBox();
			this.m_TxtBody = new System.Windows.Forms.RichTextBox();
			this.m_LblServer = new System.Windows.Forms.Label();
			this.m_LblPort = new System.Windows.Forms.Label();
			this.m_TxtHost = new System.Windows.Forms.TextBox();
			this.m_TxtPort = new System.Windows.Forms.TextBox();
			this.m_LblUsername = new System.Windows.Forms.Label();
			this.m_LblPassword = new System.Windows.Forms.Label();
			this.m_TxtUsername = new System.Windows.Forms.TextBox();
			this.m_TxtPassword = new System.Windows.Forms.TextBox();
			this.m_ChkUseSSL = new System.Windows.Forms.CheckBox();
			this.m_LblAttachments = new System.Windows.Forms.Label();
			this.m_TxtAttached = new System.Windows.Forms.TextBox();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 6;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 75F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 75F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 75F));
			this.tableLayoutPanel1.Controls.Add(this.m_BtnSend, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.m_LblFrom, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.m_LblSubject, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.m_TxtFrom, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.m_TxtSubject, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.m_TxtBody, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.m_LblServer, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.m_LblPort, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.m_TxtHost, 2, 2);
			this.tableLayoutPanel1.Controls.Add(this.m_TxtPort, 2, 3);
			this.tableLayoutPanel1.Controls.Add(this.m_LblUsername, 3, 2);
			this.tableLayoutPanel1.Controls.Add(this.m_LblPassword, 3, 3);
			this.tableLayoutPanel1.Controls.Add(this.m_TxtUsername, 4, 2);
			this.tableLayoutPanel1.Controls.Add(this.m_TxtPassword, 4, 3);
			this.tableLayoutPanel1.Controls.Add(this.m_ChkUseSSL, 5, 2);
			this.tableLayoutPanel1.Controls.Add(this.m_LblAttachments, 0, 5);
			this.tableLayoutPanel1.Controls.Add(this.m_TxtAttached, 1, 5);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 6;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(647, 402);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// m_BtnSend
			// 
			this.m_BtnSend.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_BtnSend.Location = new System.Drawing.Point(3, 3);
			this.m_BtnSend.Name = "m_BtnSend";
			this.tableLayoutPanel1.SetRowSpan(this.m_BtnSend, 2);
			this.m_BtnSend.Size = new System.Drawing.Size(54, 54);
			this.m_BtnSend.TabIndex = 10;
			this.m_BtnSend.Text = "Send";
			this.m_BtnSend.UseVisualStyleBackColor = true;
			this.m_BtnSend.Click += new System.EventHandler(this.m_BtnSend_Click);
			// 
			// m_LblFrom
			// 
			this.m_LblFrom.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_LblFrom.Location = new System.Drawing.Point(63, 0);
			this.m_LblFrom.Name = "m_LblFrom";
			this.m_LblFrom.Size = new System.Drawing.Size(69, 30);
			this.m_LblFrom.TabIndex = 1;
			this.m_LblFrom.Text = "From:";
			this.m_LblFrom.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_LblSubject
			// 
			this.m_LblSubject.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_LblSubject.Location = new System.Drawing.Point(63, 30);
			this.m_LblSubject.Name = "m_LblSubject";
			this.m_LblSubject.Size = new System.Drawing.Size(69, 30);
			this.m_LblSubject.TabIndex = 3;
			this.m_LblSubject.Text = "Subject:";
			this.m_LblSubject.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_TxtFrom
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.m_TxtFrom, 4);
			this.m_TxtFrom.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TxtFrom.Location = new System.Drawing.Point(138, 3);
			this.m_TxtFrom.Name = "m_TxtFrom";
			this.m_TxtFrom.Size = new System.Drawing.Size(506, 20);
			this.m_TxtFrom.TabIndex = 0;
			// 
			// m_TxtSubject
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.m_TxtSubject, 4);
			this.m_TxtSubject.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TxtSubject.Location = new System.Drawing.Point(138, 33);
			this.m_TxtSubject.Name = "m_TxtSubject";
			this.m_TxtSubject.Size = new System.Drawing.Size(506, 20);
			this.m_TxtSubject.TabIndex = 2;
			// 
			// m_TxtBody
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.m_TxtBody, 6);
			this.m_TxtBody.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TxtBody.Location = new System.Drawing.Point(3, 123);
			this.m_TxtBody.Name = "m_TxtBody";
			this.m_TxtBody.Size = new System.Drawing.Size(641, 246);
			this.m_TxtBody.TabIndex = 9;
			this.m_TxtBody.Text = "";
			// 
			// m_LblServer
			// 
			this.m_LblServer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_LblServer.Location = new System.Drawing.Point(63, 60);
			this.m_LblServer.Name = "m_LblServer";
			this.m_LblServer.Size = new System.Drawing.Size(69, 30);
			this.m_LblServer.TabIndex = 8;
			this.m_LblServer.Text = "Smtp Host:";
			this.m_LblServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_LblPort
			// 
			this.m_LblPort.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_LblPort.Location = new System.Drawing.Point(63, 90);
			this.m_LblPort.Name = "m_LblPort";
			this.m_LblPort.Size = new System.Drawing.Size(69, 30);
			this.m_LblPort.TabIndex = 9;
			this.m_LblPort.Text = "Smtp Port:";
			this.m_LblPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_TxtHost
			// 
			this.m_TxtHost.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TxtHost.Location = new System.Drawing.Point(138, 63);
			this.m_TxtHost.Name = "m_TxtHost";
			this.m_TxtHost.Size = new System.Drawing.Size(175, 20);
			this.m_TxtHost.TabIndex = 3;
			// 
			// m_TxtPort
			// 
			this.m_TxtPort.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TxtPort.Location = new System.Drawing.Point(138, 93);
			this.m_TxtPort.Name = "m_TxtPort";
			this.m_TxtPort.Size = new System.Drawing.Size(175, 20);
			this.m_TxtPort.TabIndex = 4;
			// 
			// m_LblUsername
			// 
			this.m_LblUsername.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_LblUsername.Location = new System.Drawing.Point(319, 60);
			this.m_LblUsername.Name = "m_LblUsername";
			this.m_LblUsername.Size = new System.Drawing.Size(69, 30);
			this.m_LblUsername.TabIndex = 14;
			this.m_LblUsername.Text = "Username:";
			this.m_LblUsername.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_LblPassword
			// 
			this.m_LblPassword.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_LblPassword.Location = new System.Drawing.Point(319, 90);
			this.m_LblPassword.Name = "m_LblPassword";
			this.m_LblPassword.Size = new System.Drawing.Size(69, 30);
			this.m_LblPassword.TabIndex = 15;
			this.m_LblPassword.Text = "Password:";
			this.m_LblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_TxtUsername
			// 
			this.m_TxtUsername.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TxtUsername.Location = new System.Drawing.Point(394, 63);
			this.m_TxtUsername.Name = "m_TxtUsername";
			this.m_TxtUsername.Size = new System.Drawing.Size(175, 20);
			this.m_TxtUsername.TabIndex = 5;
			// 
			// m_TxtPassword
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.m_TxtPassword, 2);
			this.m_TxtPassword.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TxtPassword.Location = new System.Drawing.Point(394, 93);
			this.m_TxtPassword.Name = "m_TxtPassword";
			this.m_TxtPassword.Size = new System.Drawing.Size(250, 20);
			this.m_TxtPassword.TabIndex = 6;
			this.m_TxtPassword.UseSystemPasswordChar = true;
			// 
			// m_ChkUseSSL
			// 
			this.m_ChkUseSSL.AutoSize = true;
			this.m_ChkUseSSL.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_ChkUseSSL.Location = new System.Drawing.Point(575, 63);
			this.m_ChkUseSSL.Name = "m_ChkUseSSL";
			this.m_ChkUseSSL.Size = new System.Drawing.Size(69, 24);
			this.m_ChkUseSSL.TabIndex = 7;
			this.m_ChkUseSSL.Text = "Use SSL";
			this.m_ChkUseSSL.UseVisualStyleBackColor = true;
			// 
			// m_LblAttachments
			// 
			this.m_LblAttachments.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_LblAttachments.Location = new System.Drawing.Point(3, 372);
			this.m_LblAttachments.Name = "m_LblAttachments";
			this.m_LblAttachments.Size = new System.Drawing.Size(54, 30);
			this.m_LblAttachments.TabIndex = 10;
			this.m_LblAttachments.Text = "Attached:";
			this.m_LblAttachments.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_TxtAttached
			// 
			this.tableLayoutPanel1.SetColumnSpan(this.m_TxtAttached, 5);
			this.m_TxtAttached.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_TxtAttached.Enabled = false;
			this.m_TxtAttached.Location = new System.Drawing.Point(63, 375);
			this.m_TxtAttached.Name = "m_TxtAttached";
			this.m_TxtAttached.ReadOnly = true;
			this.m_TxtAttached.Size = new System.Drawing.Size(581, 20);
			this.m_TxtAttached.TabIndex = 8;
			// 
			// SendMailForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(647, 402);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SendMailForm";
			this.Text = "Contact us";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
