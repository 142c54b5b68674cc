/*
 * Sends one e-mail over SMTP in two forms: one that can be awaited and one that blocks. Both
 * follow the same steps and differ only in the final send call. Each builds an SmtpClient and a
 * MailMessage from its arguments, adds To, Cc and Bcc addresses and in-memory attachments, then
 * sends. It reports the outcome as a bool instead of throwing. Attachment streams are gathered in
 * a list that a finally block disposes on every exit path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;

namespace com.galnotia.sw.core.system.net
{
    public static class Smtp
    {
        /// <summary>
        /// Returns true only when the message was handed to the server without an exception;
        /// invalid input, malformed addresses, null attachment data and send errors all come back
        /// as false.
        /// </summary>
        public static async Task<bool> SendAsync(string[] Tos,
                                              string Subject,
                                              string Message = null,
                                              string[] Ccs = null,
                                              string[] Bccs = null,
                                              string From = "root@localhost",
                                              string Host = "localhost",
                                              int Port = 25,
                                              List<SmtpAttachment> SmtpAttachments = null,
                                              string Username = null,
                                              string Password = null)
        {
            // msl keeps every attachment stream created so far, so the finally block can dispose
            // them even when building or sending fails partway.
            List<MemoryStream> msl = null;
            MemoryStream ms = null;

            try
            {
                // A null or empty recipient list or a blank subject throws here, before any client
                // exists, and the outer catch turns it into false.
                if (Tos == null || Tos.Length < 1 || string.IsNullOrWhiteSpace(Subject))
                    throw new Exception("No input parameter(s) received");

                MailAddress fromAddress = null;
                IEnumerable<MailAddress> toAddress = null, ccAddress = null, bccAddress = null;

                // Client and message sit in using blocks, so both are disposed before any return
                // made inside them.
                using (SmtpClient client = new SmtpClient(Host, Port))
                {
                    // Credentials are necessary if the server requires the client 
                    // to authenticate before it will send e-mail on the client's behalf.
                    if (!string.IsNullOrWhiteSpace(Username) &&
                        !string.IsNullOrWhiteSpace(Password))
                        client.Credentials = new NetworkCredential(Username, Password);

                    // Addresses
                    fromAddress = new MailAddress(From, From);
                    // Select is deferred, so each MailAddress is built only when the loops below
                    // enumerate it, with the address doubling as its display name. A malformed
                    // address throws there and ends as false.
                    toAddress = Tos.Select(x => new MailAddress(x, x));
                    ccAddress = Ccs != null ? Ccs.Select(x => new MailAddress(x, x)) : null;
                    bccAddress = Bccs != null ? Bccs.Select(x => new MailAddress(x, x)) : null;

                    using (var mail = new MailMessage())
                    {
                        mail.From = fromAddress;
                        mail.Subject = Subject;
                        // A null or whitespace-only message becomes an empty body rather than
                        // null.
                        mail.Body = string.IsNullOrWhiteSpace(Message) ? "" : Message;

                        foreach (var ad in toAddress) mail.To.Add(ad);
                        if (ccAddress != null) foreach (var ad in ccAddress) mail.CC.Add(ad);
                        if (bccAddress != null) foreach (var ad in bccAddress) mail.Bcc.Add(ad);

                        if (SmtpAttachments != null)
                        {
                            msl = new List<MemoryStream>();

                            foreach (var a in SmtpAttachments)
                            {
                                // Each attachment is read from a MemoryStream over its Data bytes
                                // and named Name + "." + Extension; for example, Name "report" and
                                // Extension "pdf" give "report.pdf". Null Data throws and yields
                                // false.
                                ms = new MemoryStream(a.Data);

                                mail.Attachments.Add(
                                    new Attachment(ms, a.Name + "." + a.Extension)
                                );

                                msl.Add(ms);
                            }
                        }

                        // The inner catch returns false from inside the usings, so the message and
                        // client are still disposed and the finally still runs; the result matches
                        // the outer catch.
                        try
                        {
                            await client.SendMailAsync(mail);
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }
                }

                // Reached only after the send call returned without throwing.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Runs after the using blocks have closed, disposing each collected stream on
                // success and failure alike.
                if (msl != null)
                {
                    foreach (var m in msl)
                        if (m != null) m.Dispose();
                }
                msl = null;
            }
        }

        /// <summary>
        /// Blocking counterpart of SendAsync with the same parameters, checks and results; only the
        /// send at the end runs synchronously on the calling thread.
        /// </summary>
        public static bool Send(string[] Tos,
                                  string Subject,
                                  string Message = null,
                                  string[] Ccs = null,
                                  string[] Bccs = null,
                                  string From = "root@localhost",
                                  string Host = "localhost",
                                  int Port = 25,
                                  List<SmtpAttachment> SmtpAttachments = null,
                                  string Username = null,
                                  string Password = null)
        {
            List<MemoryStream> msl = null;
            MemoryStream ms = null;

            try
            {
                if (Tos == null || Tos.Length < 1 || string.IsNullOrWhiteSpace(Subject))
                    throw new Exception("No input parameter(s) received");

                MailAddress fromAddress = null;
                IEnumerable<MailAddress> toAddress = null, ccAddress = null, bccAddress = null;

                using (SmtpClient client = new SmtpClient(Host, Port))
                {
                    // Credentials are necessary if the server requires the client 
                    // to authenticate before it will send e-mail on the client's behalf.
                    if (!string.IsNullOrWhiteSpace(Username) &&
                        !string.IsNullOrWhiteSpace(Password))
                        client.Credentials = new NetworkCredential(Username, Password);

                    // Addresses
                    fromAddress = new MailAddress(From, From);
                    toAddress = Tos.Select(x => new MailAddress(x, x));
                    ccAddress = Ccs != null ? Ccs.Select(x => new MailAddress(x, x)) : null;
                    bccAddress = Bccs != null ? Bccs.Select(x => new MailAddress(x, x)) : null;

                    using (var mail = new MailMessage())
                    {
                        mail.From = fromAddress;
                        mail.Subject = Subject;
                        mail.Body = string.IsNullOrWhiteSpace(Message) ? "" : Message;

                        foreach (var ad in toAddress) mail.To.Add(ad);
                        if (ccAddress != null) foreach (var ad in ccAddress) mail.CC.Add(ad);
                        if (bccAddress != null) foreach (var ad in bccAddress) mail.Bcc.Add(ad);

                        if (SmtpAttachments != null)
                        {
                            msl = new List<MemoryStream>();

                            foreach (var a in SmtpAttachments)
                            {
                                ms = new MemoryStream(a.Data);

                                mail.Attachments.Add(
                                    new Attachment(ms, a.Name + "." + a.Extension)
                                );

                                msl.Add(ms);
                            }
                        }

                        try
                        {
                            client.Send(mail);
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (msl != null)
                {
                    foreach (var m in msl)
                        if (m != null) m.Dispose();
                }
                msl = null;
            }
        }

        /// <summary>
        /// Holds one attachment: Data becomes the attachment's content, and Name and Extension,
        /// joined by a dot, become its file name.
        /// </summary>
        public class SmtpAttachment
        {
            public byte[] Data { get; set; }
            public string Extension { get; set; }
            public string Name { get; set; }
        }

    }
}
