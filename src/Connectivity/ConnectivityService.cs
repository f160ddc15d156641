using System.Linq;
using System.Net.NetworkInformation;

namespace BasicApp.Connectivity
{
    public interface IConnectivityService
    {
        bool IsConnected();
    }

    public class ConnectivityService : IConnectivityService
    {
        // Connected while any of the device's network interfaces is up.
        public bool IsConnected() => NetworkInterface.GetAllNetworkInterfaces().Any(i => i.OperationalStatus == OperationalStatus.Up);
    }
}
