/*
 * An Exception subtype whose only constructor requires a message string.
 */
using System;

namespace BasicApp.Policies.Exceptions
{
    public class QrCodeException : Exception
    {
        public QrCodeException(string message) : base(message)
        {
        }
    }
}
