using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace netset
{
    /// <summary>
    /// The PC's network adapters, one row each in the column order of ListViewNet: name, status,
    /// IPv4 address and subnet mask.
    /// </summary>
    public class NetworkSettingList : List<string[]>
    {
        /// <summary>
        /// Reads the adapters again; loopback is left out, and an adapter without an IPv4 address
        /// gets empty address and mask.
        /// </summary>
        public void Load()
        {
            Clear();
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                string address = "";
                string mask = "";
                foreach (UnicastIPAddressInformation unicast in adapter.GetIPProperties().UnicastAddresses)
                {
                    if (unicast.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        address = unicast.Address.ToString();
                        mask = unicast.IPv4Mask.ToString();
                        break;
                    }
                }
                string status = (adapter.OperationalStatus == OperationalStatus.Up) ? "Up" : "Down";
                Add(new string[] { adapter.Name, status, address, mask });
            }
        }
    }
}
