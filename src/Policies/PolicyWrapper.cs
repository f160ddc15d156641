using System;
using System.Net.Http;
using Polly;

namespace BasicApp.Policies
{
    public interface IPolicyWrapper<T>
    {
        IAsyncPolicy<T> GetPolicies();
    }

    /// <summary>
    /// Retries a failed HTTP request, a lost connection (NoInternetException) included, three times
    /// with short waits; other errors are not retried. Refit hands on a failed request inside its
    /// own exception, hence OrInner.
    /// </summary>
    public class PolicyWrapper<T> : IPolicyWrapper<T>
    {
        public IAsyncPolicy<T> GetPolicies() =>
            Policy<T>.Handle<HttpRequestException>().OrInner<HttpRequestException>()
                .WaitAndRetryAsync(3, attempt => TimeSpan.FromMilliseconds(200 * attempt));
    }
}
