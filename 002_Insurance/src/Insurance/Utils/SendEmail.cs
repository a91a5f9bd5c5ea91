using System.Net;
using System.Net.Mail;
using Insurance.Models.Certificados;

namespace Insurance.Utils
{
    public static class SendEmail
    {
        // Envia el correo con el servidor, puerto, cuenta y password del modelo; la firma va bajo el cuerpo
        public static void SendMail(MailDataModel model, string body, string subject, string firm)
        {
            using (var message = new MailMessage(model.adminEmail, model.email, subject, body + firm))
            using (var client = new SmtpClient(model.server, model.port))
            {
                message.IsBodyHtml = true;
                client.Credentials = new NetworkCredential(model.adminEmail, model.PasswordAccount);
                client.Send(message);
            }
        }
    }
}
