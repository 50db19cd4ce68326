using System.Net.Mail;

namespace JalraTor.Core.Helpers
{
    /// <summary>
    /// One choice of a check box list or a filter: the id it stands for and the text shown.
    /// </summary>
    public class HelpSelector
    {
        public int Id { get; set; }
        public string? Display { get; set; }
        public bool Selected { get; set; }
    }

    public static class CommonUtilities
    {
        public static bool IsValidEmail(string email)
        {
            return MailAddress.TryCreate(email, out var address) && address.Address == email;
        }
    }
}
