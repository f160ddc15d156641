/*
 * An HttpRequestException subtype that is constructed only with the default message.
 */
using System.Net.Http;

namespace BasicApp.Policies.Exceptions
{
    public class NoInternetException : HttpRequestException
    {
        public NoInternetException() : base() { }
    }
}
