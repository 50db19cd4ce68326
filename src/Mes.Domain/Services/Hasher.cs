using System.Security.Cryptography;
using System.Text;

namespace Mes.Domain.Services
{
    /// <summary>
    /// The password hash the program sends and the API stores: SHA-256 of the UTF-8 text, in hex.
    /// </summary>
    public static class Hasher
    {
        public static string HashString(this string value)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value))).ToLowerInvariant();
        }
    }
}
