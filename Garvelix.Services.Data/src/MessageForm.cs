using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Garvelix.Services.Data
{
    /// <summary>
    /// The version-check dialog WebserviceHandler.ValidateVersion shows when the website says this
    /// version is out of date or must be updated. OK carries on; closing it stops the check with
    /// a failure. A mandatory update can only be closed.
    /// </summary>
    public class MessageForm : Form
    {
        Label m_Message = new Label();
        LinkLabel m_Link = new LinkLabel();
        Button m_OK = new Button();
        Button m_Close = new Button();

        public MessageForm()
        {
            Text = "Garvelix";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(380, 130);

            m_Message.SetBounds(12, 12, 356, 48);
            m_Link.SetBounds(12, 64, 356, 20);
            m_Link.LinkClicked += (sender, e) => Process.Start(m_Link.Text);
            m_OK.Text = "Continue";
            m_OK.DialogResult = DialogResult.OK;
            m_OK.SetBounds(212, 95, 75, 23);
            m_Close.Text = "Close";
            m_Close.DialogResult = DialogResult.Cancel;
            m_Close.SetBounds(293, 95, 75, 23);

            AcceptButton = m_OK;
            CancelButton = m_Close;
            Controls.AddRange(new Control[] { m_Message, m_Link, m_OK, m_Close });
        }

        public void SetData(string version, bool result, bool mandatory, DateTime releaseDate, string url)
        {
            m_Message.Text = result
                ? "Garvelix " + version + " is up to date."
                : "Garvelix " + version + " is out of date. A new version was released on " + releaseDate.ToShortDateString() + ".";
            if (mandatory)
            {
                m_Message.Text += " This update is required before Garvelix can be used.";
                m_OK.Enabled = false;
            }
            m_Link.Text = url;
        }
    }
}
