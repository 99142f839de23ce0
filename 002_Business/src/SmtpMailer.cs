using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Net;

using Prototype.Business.Model.Lib;

/// <summary>
/// Each send disposes the SMTP client in its finally block, so an instance serves at most one send.
/// Create a new mailer for every message.
/// </summary>
internal sealed class SmtpMailer
{
    private SmtpClient smtpClient = null;
    private string smtpUsername = null;

    private MailMessage mailBoxPush = null;

    /// <summary>
    /// The username also serves as the sender address, so it must be a valid e-mail address.
    /// </summary>
    public SmtpMailer(string smtpHost, int smtpPort, bool enableSSL, string username, string password)
    {
        this.smtpUsername = username;

        this.smtpClient = new SmtpClient(smtpHost, smtpPort);

        this.smtpClient.Credentials = new NetworkCredential(username, password);
        this.smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
        this.smtpClient.EnableSsl = enableSSL;
    }

    public bool SendTestMessage()
    {
        bool retVal = false;

        try
        {
            MailMessage msg = new MailMessage();
            msg.Subject = "TestMail";
            msg.From = new MailAddress(this.smtpUsername);
            msg.Body = "This is a test";
            addUserToMessage(msg, this.smtpUsername);

            this.smtpClient.Send(msg);

            retVal = true;
        }
        catch (Exception)
        {
            retVal = false;
        }
        finally
        {
            this.DisposeOfSmtpConfig();
        }

        return retVal;
    }
    /// <summary>
    /// Send failures are swallowed, so callers get no signal that a message was not delivered.
    /// </summary>
    public void SendEmail(string recipients, string subject, string content)
    {
        try
        {
            MailMessage msg = new MailMessage();
            msg.Subject = subject;
            msg.From = new MailAddress(this.smtpUsername);
            msg.Body = content;
            addUserToMessage(msg, recipients);

            this.smtpClient.Send(msg);
        }
        catch (Exception)
        {
        }
        finally
        {
            this.DisposeOfSmtpConfig();
        }
    }
    public void SendEmailAsync(string recipients, string subject, string content)
    {
        try
        {
            MailMessage msg = new MailMessage();
            msg.Subject = subject;
            msg.From = new MailAddress(this.smtpUsername);
            msg.Body = content;
            addUserToMessage(msg, recipients);

            // The message is kept in a field for the worker thread to read. A second call before
            // that thread sends would replace it.
            this.mailBoxPush = msg;

            System.Threading.ThreadStart threadDelegate = new System.Threading.ThreadStart(this.SendMessageAsyncly);
            System.Threading.Thread newThread =
              new System.Threading.Thread(threadDelegate);
            newThread.Start();

        }
        catch (Exception)
        {
        }
        finally
        {
        }
    }

    private void SendMessageAsyncly()
    {
        try
        {
            this.smtpClient.Send(this.mailBoxPush);
        }
        catch (Exception)
        {
        }
        finally
        {
            this.DisposeOfSmtpConfig();
        }
    }
    private void DisposeOfSmtpConfig()
    {
        try
        {
            this.smtpClient.Dispose();
        }
        catch (Exception)
        {
        }
    }
    private void addUserToMessage(MailMessage msg, string users)
    {
        // Commas and semicolons both separate recipients. They are added in sorted order.
        users = users.Trim().Replace(',', ';');
        List<string> eachUser = TextOption.ParseStringComponentsFromDelimeter(users, ";", true);
        eachUser.Sort();
        for (int idx = 0; idx < eachUser.Count; idx++)
        {
            string pushUser = eachUser[idx];
            msg.To.Add(pushUser);
        }
    }
}
