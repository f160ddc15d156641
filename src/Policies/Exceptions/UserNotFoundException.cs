/*
 * An InvalidOperationException subtype that is constructed only with the default message.
 */
using System;

namespace BasicApp.Policies.Exceptions
{
    public class UserNotFoundException : InvalidOperationException
    {
        public UserNotFoundException() : base() { }
    }
}
