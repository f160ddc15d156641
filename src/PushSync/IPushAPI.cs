/*
 * Refit calls that register the device's FCM token with the server and report a received push by
 * its identifier.
 */
using System;
using System.Threading.Tasks;
using Refit;

namespace BasicApp.PushSync
{
    public interface IPushAPI
    {
        [Post("/push/register")]
        Task Register(Guid userToken, string appVersion, Guid deviceToken, string fcmToken);

        [Post("/push/received")]
        Task NotifyRecieved(Guid userToken, string appVersion, Guid deviceToken, Guid identifier);
    }
}
