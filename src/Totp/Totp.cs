using System;

namespace BasicApp.Totp
{
    // The voucher's time-based code, computed by Otp.NET.
    public class Totp
    {
        private readonly OtpNet.Totp _totp;

        public Totp(byte[] secretKey) => _totp = new OtpNet.Totp(secretKey);

        public string ComputeTotp(DateTime utcTime) => _totp.ComputeTotp(utcTime);
    }
}
