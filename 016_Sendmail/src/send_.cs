using FluentEmail.Core;
using FluentEmail.Smtp;
using System;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;

using System.Threading.Tasks;

namespace Send_mail
{
    public class Send_
    {


        public async Task <bool> Envio(string smtp, string body, string mail, string pass, int port, bool ssl, string to, string re, string subject, string attch1, string attch2)
        {
            var sender = new SmtpSender(() => new SmtpClient(smtp)
            {
                EnableSsl = ssl,
                DeliveryMethod = SmtpDeliveryMethod.Network,
                Port = port,
                Credentials = new NetworkCredential(mail, pass)
            });
            // DefaultSender is static, so this replaces the sender for every FluentEmail send in
            // the process, including concurrent calls to this method.
            Email.DefaultSender = sender;
            try
            {
                // The body is sent as HTML.
                var correo = Email.From(mail)
                                .To(to, re)
                                .Subject(subject)
                                .Body(body, true)
                                .AttachFromFilename(attch1, MediaTypeNames.Application.Octet)
                                .AttachFromFilename(attch2, MediaTypeNames.Application.Octet);
                // System.Net.Mail de Mono exige tipo de contenido e identificador en cada adjunto.
                correo.Data.Attachments.ForEach(a => a.ContentId = Guid.NewGuid().ToString("N"));
                await correo.SendAsync();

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
