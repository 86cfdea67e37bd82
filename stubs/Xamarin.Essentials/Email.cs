// Stand-in for Xamarin.Essentials.Email, EmailMessage and EmailAttachment (Xamarin.Essentials): prints the mail it would compose.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android;

namespace Xamarin.Essentials
{
    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public class EmailAttachment
    {
        internal string FullPath;

        public EmailAttachment(string fullPath)
        {
            FullPath = fullPath;
        }
    }

    public static class Email
    {
        /// <summary>
        /// Prints only; Xamarin.Essentials opens the device's mail composer.
        /// </summary>
        public static Task ComposeAsync(EmailMessage message)
        {
            Host.Print("[email] to=" + string.Join(",", message.To) +
                " subject=" + message.Subject +
                " body=" + (message.Body ?? "").Replace("\r", "").Replace("\n", "\\n") +
                " attachments=" + string.Join(",", message.Attachments.Select(a => a.FullPath)));
            return Task.CompletedTask;
        }
    }
}
