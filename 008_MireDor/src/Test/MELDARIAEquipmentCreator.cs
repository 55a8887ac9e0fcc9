/*
 * Builds an in-memory list of 500 equipment records for testing. Two loops each add 250 records
 * whose addresses and names come from the loop index. The first 250 records in the returned
 * collection come from the first loop, and the last 250 from the second.
 */
using System.Collections.ObjectModel;
using MireDor.Model;

namespace MireDor.Test
{
    public class MELDARIAEquipmentCreator
    {
        public MELDARIAEquipmentCreator()
        {
        }

        /// <summary>
        /// Creates new record objects on every call, so callers can edit the result without
        /// affecting later calls.
        /// </summary>
        public ObservableCollection<MELDARIAEquipment> GetMELDARIAEquipments()
        {
            var ret = new ObservableCollection<MELDARIAEquipment>();

            for (int i = 0; i < 250; i++)
            {
                var item = new MELDARIAEquipment();
                 
                // The records from this loop are flagged as changed, and the second loop's records
                // are not.
                item.IsChanged = true;
                item.ProtocolVersion = 0;
                // X2 formats the index as two uppercase hex digits, so index 200 gives
                // "00-05-F9-00-01-C8".
                item.MacAddress = "00-05-F9-00-01-" + i.ToString("X2");
                item.IsWriteProtected = true;
                item.CanChangeDhcp = false;
                item.ModelName = "VX-3004F(ID:" + i.ToString() + ") V1.01.23.45";
                item.EnableDhcp = false;
                item.IpAddress = "192.168.100." + i.ToString();
                item.SubnetMask = "255.255.255.0";
                item.DefaultGateway = "192.168.100.254";
                item.EnableDns = false;
                item.DnsPrimary = "";
                item.DnsSecondary = "";
                item.WebPort_UInt16 = 80;
                item.EquipmentName = "VX-3000F";
                item.SystemName = "";

                ret.Add(item);
            }

            for (int i = 0; i < 250; i++)
            {
                var item = new MELDARIAEquipment();

                item.IsChanged = false;
                item.ProtocolVersion = 0;
                item.MacAddress = "00-05-F9-00-02-" + i.ToString("X2");
                item.IsWriteProtected = true;
                item.CanChangeDhcp = false;
                item.ModelName = "NX-300";
                item.EnableDhcp = false;
                item.IpAddress = "192.168.200." + i.ToString();
                item.SubnetMask = "255.255.0.0";
                item.DefaultGateway = "192.168.200.254";
                item.EnableDns = false;
                item.DnsPrimary = "";
                item.DnsSecondary = "";
                item.WebPort_UInt16 = 80;
                // D3 pads the index to three digits, so index 7 gives "test2_007".
                item.EquipmentName = "test2_" + i.ToString("D3");
                item.SystemName = "";

                ret.Add(item);
            }

            return ret;
        }
    }
}
