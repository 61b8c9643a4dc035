using FluentEmail.Core;
using FluentEmail.Smtp;
using System;
using System.Net;
using System.Net.Mail;

using System.Threading.Tasks;

namespace Send_mail
{
    public class Send_
    {


        public async Task <bool> Envio(string smtp, string body, string mail, string pass, int port, bool ssl, string to, string re, string subject, string attch1, string attch2)
        {
            var sender = new SmtpSender(() => new SmtpClient(smtp)
            {
                EnableSsl = true,
                DeliveryMethod = SmtpDeliveryMethod.Network,
                Port = port,
                Credentials = new NetworkCredential(mail, pass)
            });
            // DefaultSender is static, so this replaces the sender for every FluentEmail send in
            // the process, including concurrent calls to this method.
            Email.DefaultSender = sender;
            try
            {
                // The body goes through the template renderer with an empty model and is sent as
                // HTML.
                await Email.From(mail)
                                .To(to, re)
                                .Subject(subject)
                                .UsingTemplate(body, "", true)
                                .AttachFromFilename(attch1)
                                .AttachFromFilename(attch2)
                                .SendAsync();

                return true;
            }

            catch (Exception)
            {
                // Any failure gives false with the exception dropped, including a missing
                // attachment file or a rejected login.
                return false;
            }






        }
    }
}
