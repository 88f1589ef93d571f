/*
 * Sends mail through Smtp to a local netDumbster server and checks the parsed message: recipients,
 * subject, body, HTML flag, and attachment names and contents. SendTo owns the server for a single
 * send and also checks that the client left no open connection. ErrorsReachTheCaller checks that
 * failures surface as exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using ItsATrap.Helpers.Email;
using netDumbster.smtp;
using Xunit;

namespace ItsATrap.Tests
{
    public class SmtpTests
    {
        private static MailMessage SendTo(Action<Smtp> send)
        {
            // Loopback and a random port keep the tests from clashing, and disposing the server
            // ends it once the message has been read.
            using (SimpleSmtpServer server = Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build())
            {
                send(new Smtp("127.0.0.1", "", "", server.Configuration.Port, false));
                // Asserts that Smtp closed its connection after sending: no established TCP
                // connection to the server's port may remain.
                Assert.DoesNotContain(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(), c => c.RemoteEndPoint.Port == server.Configuration.Port && c.State == TcpState.Established);
                Assert.Equal(1, server.ReceivedEmailCount);
                // ReceivedEmail[0] is the only mail, since the count was just checked to be 1.
                return MailMessageMimeParser.ParseMessage(server.ReceivedEmail[0].Data);
            }
        }

        private static List<string> TwoFiles()
        {
            // Each call makes a fresh temp directory, so repeated calls don't overwrite each
            // other's files.
            string dir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(dir, "app.log"), "first");
            File.WriteAllText(Path.Combine(dir, "trace.txt"), "second");
            return new List<string> { Path.Combine(dir, "app.log"), Path.Combine(dir, "trace.txt") };
        }

        private static string[] Attached(MailMessage mail)
        {
            // Pairs each attachment name with its text, so one array comparison checks names,
            // contents and their order.
            return mail.Attachments.Select(a => a.Name + ":" + new StreamReader(a.ContentStream).ReadToEnd()).ToArray();
        }

        [Fact]
        public void PlainTextGoesOnceToEveryRecipient()
        {
            // The trailing semicolon must not yield an empty third recipient; exactly two
            // addresses are expected.
            MailMessage mail = SendTo(s => s.Send("dev@example.test;ops@example.test;", "app@example.test", "Crash", "It broke"));
            Assert.Equal(new[] { "dev@example.test", "ops@example.test" }, mail.To.Select(a => a.Address));
            Assert.Equal("Crash", mail.Subject);
            Assert.Equal("It broke", mail.Body.Trim());
            Assert.False(mail.IsBodyHtml);
        }

        [Fact]
        public void HtmlFlagSendsHtml()
        {
            Assert.True(SendTo(s => s.Send("dev@example.test", "app@example.test", "Crash", "<b>It broke</b>", true)).IsBodyHtml);
        }

        [Fact]
        public void AttachmentsGoWithTheirNamesAndContents()
        {
            MailMessage mail = SendTo(s => s.Send("dev@example.test", "app@example.test", "Crash", "It broke", TwoFiles()));
            Assert.Equal(new[] { "app.log:first", "trace.txt:second" }, Attached(mail));
            Assert.False(mail.IsBodyHtml);
        }

        [Fact]
        public void AttachmentsWithHtmlFlagSendHtml()
        {
            MailMessage mail = SendTo(s => s.Send("dev@example.test", "app@example.test", "Crash", "<b>It broke</b>", TwoFiles().Take(1).ToList(), true));
            Assert.Equal(new[] { "app.log:first" }, Attached(mail));
            Assert.True(mail.IsBodyHtml);
        }

        [Fact]
        public void ErrorsReachTheCaller()
        {
            // Binding to port 0 and then stopping the listener yields a port that nothing listens
            // on, so the connection fails.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Assert.Throws<SmtpException>(() => new Smtp("127.0.0.1", "", "", port, false).Send("dev@example.test", "app@example.test", "Crash", "It broke"));
            // An empty recipient string fails with ArgumentException instead.
            Assert.Throws<ArgumentException>(() => new Smtp("127.0.0.1", "", "", port, false).Send("", "app@example.test", "Crash", "It broke"));
        }
    }
}
