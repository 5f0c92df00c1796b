using System.Security.Cryptography;

namespace Com.Brimedor.Utilities.Helpers
{
    public static class ObjectHelper
    {
        /// <summary>
        /// A new payment reference: the time to the second and 8 random hexadecimal digits.
        /// </summary>
        public static string GenerateRefTransaction()
            => $"TRX-{DateTime.UtcNow:yyyyMMddHHmmss}-{Convert.ToHexString(RandomNumberGenerator.GetBytes(4))}";
    }
}
