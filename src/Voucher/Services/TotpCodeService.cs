/*
 * Computes a TOTP code from the UTF-8 bytes of the secret for the current UTC time shifted by
 * offset, which defaults to zero.
 */
using System;
using System.Text;
using BasicApp.Totp;

namespace BasicApp.Voucher.Services
{
    public class TotpCodeService : ITotpCodeService
    {
        public string GenerateCode(string secretKey, TimeSpan offset = default(TimeSpan))
        {
            var secretKeyByteArray = Encoding.UTF8.GetBytes(secretKey);

            var totp = new Totp.Totp(secretKeyByteArray);

            return totp.ComputeTotp(DateTime.UtcNow.Add(offset));
        }
    }
}
