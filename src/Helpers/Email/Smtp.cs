/*
 * Sends mail through an SMTP server whose host, port, credentials and SSL setting are held on the
 * instance, either passed to the constructor or assigned to the properties before any Send call.
 * Each of the four Send overloads builds a new message and client, fills in recipients, subject
 * and body, applies the stored settings and sends synchronously, disposing both when done. The
 * overloads differ only in whether the body is marked as HTML and whether file attachments are
 * added.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Collections.Generic;

namespace ItsATrap.Helpers.Email
{
    public class Smtp
    {
        public string Server { get; set; }
        public string SmtpUser { get; set; }
        public string SmtpPass { get; set; }
        public int SmtpPort { get; set; }
        public bool UseSsl { get; set; }

        /// <summary>
        /// Leaves every setting unset, so Server, SmtpPort and the rest must be assigned before
        /// Send, since the client is built from them.
        /// </summary>
        public Smtp() { }

        public Smtp(string server, string user, string pass, int port, bool ssl)
        {
            Server = server;
            SmtpUser = user;
            SmtpPass = pass;
            SmtpPort = port;
            UseSsl = ssl;
        }

        /// <summary>
        /// Sends a plain text message; the using blocks dispose the message and client even when
        /// sending throws.
        /// </summary>
        public void Send(string to, string from, string subject, string body)
        {
            using (MailMessage email = new MailMessage())
            using (SmtpClient server = new SmtpClient(Server, SmtpPort))
            {
                email.From = new MailAddress(from);

                // A semicolon means a list: "first;second;" splits into two recipients and the
                // trailing empty entry is dropped; a null to throws here, before anything is sent.
                if (to.Contains(";"))
                {
                    foreach (string _to in to.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        email.To.Add(_to);
                }
                else {
                    email.To.Add(to);
                }

                email.Subject = subject;
                email.Body = body;
                email.IsBodyHtml = false;
                server.Port = SmtpPort;
                // Credentials are set on every send from SmtpUser and SmtpPass, even when those
                // were never assigned.
                server.Credentials = new NetworkCredential(SmtpUser, SmtpPass);
                server.EnableSsl = UseSsl;
                server.Send(email);
            }
        }

        /// <summary>
        /// Same as the plain text overload, except that html decides whether the body is treated as
        /// HTML.
        /// </summary>
        public void Send(string to, string from, string subject, string body, bool html)
        {
            using (MailMessage email = new MailMessage())
            using (SmtpClient server = new SmtpClient(Server, SmtpPort))
            {
                email.From = new MailAddress(from);

                if (to.Contains(";"))
                {
                    foreach (string _to in to.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        email.To.Add(_to);
                }
                else
                {
                    email.To.Add(to);
                }

                email.Subject = subject;
                email.Body = body;
                email.IsBodyHtml = html;
                server.Port = SmtpPort;
                server.Credentials = new NetworkCredential(SmtpUser, SmtpPass);
                server.EnableSsl = UseSsl;
                server.Send(email);
            }
        }

        /// <summary>
        /// Each path in attachments is opened as an attachment before sending, so a missing file
        /// fails the call before anything goes out, and a null list throws.
        /// </summary>
        public void Send(string to, string from, string subject, string body, List<string> attachments)
        {
            using (MailMessage email = new MailMessage())
            using (SmtpClient server = new SmtpClient(Server, SmtpPort))
            {
                email.From = new MailAddress(from);
                email.Subject = subject;
                email.Body = body;

                if (to.Contains(";"))
                {
                    foreach (string _to in to.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        email.To.Add(_to);
                }
                else
                {
                    email.To.Add(to);
                }

                foreach (string path in attachments)
                    email.Attachments.Add(new Attachment(path));

                email.IsBodyHtml = false;
                server.Port = SmtpPort;
                server.Credentials = new NetworkCredential(SmtpUser, SmtpPass);
                server.EnableSsl = UseSsl;
                server.Send(email);
            }
        }

        /// <summary>
        /// Combines attachment handling with the html flag; the attachments are released when the
        /// message is disposed at the end of the using block.
        /// </summary>
        public void Send(string to, string from, string subject, string body, List<string> attachments, bool html)
        {
            using (MailMessage email = new MailMessage()) 
            using (SmtpClient server = new SmtpClient(Server, SmtpPort))
            { 
                email.From = new MailAddress(from);
                email.Subject = subject;
                email.Body = body;

                if (to.Contains(";"))
                {
                    foreach (string _to in to.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        email.To.Add(_to);
                }
                else
                {
                    email.To.Add(to);
                }

                foreach (string path in attachments)
                    email.Attachments.Add(new Attachment(path));

                email.IsBodyHtml = html;
                server.Port = SmtpPort;
                server.Credentials = new NetworkCredential(SmtpUser, SmtpPass);
                server.EnableSsl = UseSsl;
                server.Send(email);
            }
        }
    }
}
