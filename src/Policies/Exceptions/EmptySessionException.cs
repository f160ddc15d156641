/*
 * An ArgumentNullException subtype that is constructed only with the default message.
 */
using System;

namespace BasicApp.Policies.Exceptions
{
    public class EmptySessionException : ArgumentNullException
    {
        public EmptySessionException() : base() { }
    }
}
