/*
 * Sends one HTML, UTF-8 email through an SMTP server, with an optional file attachment. It returns
 * an empty string on success or the send exception's message on failure.
 */
namespace Melleto.Core;

using System;
using System.Net;
using System.Net.Mail;
using System.Text;

public class FunMSV
{
    public string Send(string sPost, string sName, string sText, string sFile, string sHost, int iPort, bool bSafe, string sUser, string sPass, string sFrom, string sMail)
    {
        // Stays empty unless Send throws, so an empty result means the message was sent.
        var result = string.Empty;
        var mms = new MailMessage();
        mms.SubjectEncoding = Encoding.UTF8;
        mms.IsBodyHtml = true;
        mms.BodyEncoding = Encoding.UTF8;
        // sMail is the sender address and sFrom its display name. A malformed address here or in
        // sPost, or a missing attachment file, throws before the try block instead of becoming a
        // result string.
        mms.From = new MailAddress(sMail, sFrom, Encoding.UTF8);
        mms.To.Add(new MailAddress(sPost));
        mms.Subject = sName;
        mms.Body = sText;
        if (!string.IsNullOrEmpty(sFile))
        {
            mms.Attachments.Add(new Attachment(sFile));
        }

        var sm = new SmtpClient()
        {
            Host = sHost,
            Port = iPort,
            EnableSsl = bSafe,
            UseDefaultCredentials = false,
            Credentials = new NetworkCredential(sUser, sPass)
        };

        try
        {
            try
            {
                sm.Send(mms);
            }
            catch (Exception e)
            {
                result = e.Message;
            }
        }
        finally
        {
            // The finally block closes the attachment's file stream and the client whether or not
            // sending failed.
            mms.Attachments.Dispose();
            mms.Dispose();
            sm.Dispose();
        }

        return result;
    }
}
