using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.Extensions.Configuration;
using MimeKit;

namespace DataLayer.EmailConfigurations
{
    public class EmailServices : IEmailServices
    {
        private readonly IConfiguration _configuration;

        public EmailServices(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public async Task<bool> SendEmailAsync(string to, string subject, string html)
        {
            var message = new MimeMessage();
            message.From.Add(MailboxAddress.Parse(_configuration["Smtp:From"]));
            message.To.Add(MailboxAddress.Parse(to));
            message.Subject = subject;
            message.Body = new TextPart("html") { Text = html };

            using var client = new SmtpClient();
            await client.ConnectAsync(_configuration["Smtp:Host"], int.Parse(_configuration["Smtp:Port"]), SecureSocketOptions.None);
            if (!string.IsNullOrEmpty(_configuration["Smtp:UserName"]))
            {
                await client.AuthenticateAsync(_configuration["Smtp:UserName"], _configuration["Smtp:Password"]);
            }
            await client.SendAsync(message);
            await client.DisconnectAsync(true);
            return true;
        }
    }
}
