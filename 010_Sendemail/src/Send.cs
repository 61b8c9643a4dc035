using System;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using FluentEmail.Core;
using FluentEmail.Smtp;
using System.Threading.Tasks;

namespace Send_email
{
    public class Send
    {
        public Send() { }
        public async Task<bool> Envios(string smtp, string body, string mail, string pass, int port, bool ssl, string to, string re, string subject, string attch1, string attch2)
        {

            // DefaultSender is static, so each call replaces the SMTP settings used by every later
            // Email send in the process, not only this one.
            Email.DefaultSender = new SmtpSender(() => new SmtpClient(smtp)
            {//servidor de correo
                EnableSsl = ssl,//verificar conexion segura ssl
                DeliveryMethod = SmtpDeliveryMethod.Network,//metodos de envios red
                Port = port,//puertos del servidor
                Credentials = new NetworkCredential(mail,pass)//credenciales servidor correo
            });
            try
            {//enviar mensajes
                // The sender address is the same account as the login credentials.
                var correo = Email
                .From(mail)//remitente us usar los mismo correo de las credenciales
                .To(to, re)//destinatario y receptor
                .Subject(subject)//asunto
                .Body(body, true)//cuerpo html
                .AttachFromFilename(attch1, MediaTypeNames.Application.Octet)//adjunto
                .AttachFromFilename(attch2, MediaTypeNames.Application.Octet);//los adjuntos que se necesite
                // System.Net.Mail de Mono exige tipo de contenido e identificador en cada adjunto.
                correo.Data.Attachments.ForEach(a => a.ContentId = Guid.NewGuid().ToString("N"));
                await correo.SendAsync();

                return true;//envio correcto
            }
            catch (Exception)
            {
                // Any failure gives false with the exception discarded, including an unreadable
                // attachment path or a rejected login.
                return false;//error de envio
            }

        }
    }

}
