/*
 * Checks Smtp against a local SMTP server process and Soap against a fixed envelope. The mail test
 * picks a free port, starts an aiosmtpd server that saves each received message as a file in a
 * maildir, waits until it accepts connections, sends three times and then reads the saved files to
 * check headers, body and attachment; the server is killed whatever the outcome. The Soap test
 * takes the prefix, header, body and inner envelope out of one message and expects null when no
 * SOAP envelope is present.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using com.galnotia.sw.core.system.net;
using Xunit;

namespace com.galnotia.sw.core.tests
{
	public class NetTests
	{
		[Fact]
		public async Task Smtp_SendsMail_ToARealServer()
		{
			String Folder = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));
			// Binding to port 0 lets the system choose a free port, which is read and then
			// released for the server to use.
			TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
			Listener.Start();
			Int32 Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
			Listener.Stop();
			// Debian's aiosmtpd, storing each message it receives in the maildir Folder
			using (Process Server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + Port.ToString() + " -c aiosmtpd.handlers.Mailbox " + Folder) { UseShellExecute = false }))
			{
				try
				{
					// Polls up to about 100 times, 100 ms apart, until a connection succeeds; once
					// i reaches 100 the filter stops matching and the SocketException fails the
					// test.
					for (Int32 i = 0; ; i++)
					{
						try { using (new TcpClient("127.0.0.1", Port)) break; }
						catch (SocketException) when (i < 100) { Thread.Sleep(100); }
					}
					var Attachments = new List<Smtp.SmtpAttachment> { new Smtp.SmtpAttachment { Data = Encoding.UTF8.GetBytes("a,b"), Name = "report", Extension = "csv" } };
					Assert.True(Smtp.Send(new[] { "to@example.org" }, "First", "Hello there", new[] { "cc@example.org" }, null, "from@example.org", "127.0.0.1", Port, Attachments));
					Assert.True(await Smtp.SendAsync(new[] { "other@example.org" }, "Second", null, null, new[] { "bcc@example.org" }, "from@example.org", "127.0.0.1", Port));
					// An empty recipient list makes Send answer false, so only the two messages
					// above reach the maildir's new folder.
					Assert.False(Smtp.Send(new String[0], "None", Host: "127.0.0.1", Port: Port));

					String[] Mails = Directory.GetFiles(Path.Combine(Folder, "new")).Select(System.IO.File.ReadAllText).ToArray();
					Assert.Equal(2, Mails.Length);
					String First = Mails.Single(x => x.Contains("Subject: First")), Second = Mails.Single(x => x.Contains("Subject: Second"));
					Assert.Contains("To: \"to@example.org\"", First);
					Assert.Contains("Cc: \"cc@example.org\"", First);
					Assert.Contains("Hello there", First);
					Assert.Contains("filename=report.csv", First);
					Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("a,b")), First);
					// The server lists every envelope recipient in X-RcptTo, so the blind copy
					// shows there while the message text carries no Bcc header.
					Assert.Contains("X-RcptTo: other@example.org, bcc@example.org", Second);
					Assert.DoesNotContain("\nBcc:", Second);
				}
				finally
				{
					Server.Kill();
				}
			}
		}

		[Fact]
		public async Task Soap_TakesOutThePartsOfAMessage()
		{
			Byte[] Message = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Header><Token>t</Token></s:Header><s:Body><Hello>world</Hello></s:Body></s:Envelope>");
			Assert.Equal("s", Encoding.UTF8.GetString(await Soap.GetPrefixAsync(Message)));
			Assert.Equal("<Hello>world</Hello>", Encoding.UTF8.GetString(Soap.GetBody(Message)));
			Assert.Equal("<Token>t</Token>", Encoding.UTF8.GetString(await Soap.GetHeaderAsync(Message)));
			Assert.Equal("<s:Header><Token>t</Token></s:Header><s:Body><Hello>world</Hello></s:Body>", Encoding.UTF8.GetString(Soap.GetEnvelope(Message)));
			Assert.Null(Soap.GetBody(Encoding.UTF8.GetBytes("<a><Body>b</Body></a>")));
			Assert.Null(await Soap.GetPrefixAsync(Encoding.UTF8.GetBytes("<a><Body>b</Body></a>")));
		}
	}
}
