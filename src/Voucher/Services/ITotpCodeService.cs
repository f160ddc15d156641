/*
 * Gives the TOTP code for a secret, with the clock shifted by offset.
 */
using System;

namespace BasicApp.Voucher.Services
{
    public interface ITotpCodeService
    {
        string GenerateCode(string secretKey, TimeSpan offset = default(TimeSpan));
    }
}
