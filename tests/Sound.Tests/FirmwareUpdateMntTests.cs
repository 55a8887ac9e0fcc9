using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Helper;
using MelraRel;
using MireDor.Model;
using Xunit;

namespace Sound.Tests
{
    // The maintenance basic page's firmware update reaches every unit through the remote-maintenance
    // relay: RmtMnt_Ip, on the port RmtMntManager works out from the unit's number. The stand-in unit
    // listens on 127.0.0.1 at that port, as the relay would forward it.
    public class FirmwareUpdateMntTests
    {
        private readonly Dictionary<IPAddress, string> relay_ = new Dictionary<IPAddress, string>();
        /// <summary>
        /// The counter is static and starts at a random point below 1024, so later calls keep
        /// moving on to fresh numbers.
        /// </summary>
        private static int nextNumber_ = new Random().Next(1024);

        public FirmwareUpdateMntTests()
        {
            // RmtMntManager.Ins is shared across the process, so every test sets the relay address
            // and table before use.
            RmtMntManager.Ins.RmtMnt_Ip = IPAddress.Loopback;
            RmtMntManager.Ins.SetRmtMntDictionary(relay_);
        }

        /// <summary>Gives the unit at unitIp a free relay number; with open, a stand-in unit listens on its port.</summary>
        private UnitWebServer.UnitWebServer behindRelay(string unitIp, string id, string password, bool open = true)
        {
            // With 1024 tries and the number taken mod 1024, every relay number is tried once
            // before the method gives up.
            for (int tries = 0; tries < 1024; tries++)
            {
                int number = nextNumber_++ % 1024;
                int port = RmtMntManager.Ins.GetPortNo(number, RmtMntManager.UseType.HTTP);
                try
                {
                    // The constructor binds the port, and a SocketException means the port is
                    // taken, so the loop moves on to the next number.
                    var unit = new UnitWebServer.UnitWebServer(id, password, 1, port);
                    // The unit is registered only after its port is bound, and with open false the
                    // server is closed again, leaving the number registered with nothing
                    // listening.
                    relay_[IPAddress.Parse(unitIp)] = number.ToString();
                    if (open)
                        return unit;
                    unit.Dispose();
                    return null;
                }
                catch (SocketException) { }
            }
            throw new InvalidOperationException("no free relay port");
        }

        private static MELDARIAEquipment found(string modelName, string ip)
        {
            return new MELDARIAEquipment { ModelName = modelName, IpAddress = ip, WebPort_UInt16 = 80 };
        }

        private static string imageFile(params byte[] image)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, image);
            return path;
        }

        [Fact]
        public async Task UpdateFirmware_UpdatesTheRegisteredUnitThroughTheRelay_AFoundUnregisteredUnitIsLeftAlone()
        {
            using (var unit = behindRelay("127.0.0.11", "admin", "secret"))
            {
                var page = new MaintBasicSetting();
                page.MELDARIAEquipments.Add(found("VX-3004F(ID:1) V1.00", "127.0.0.11"));
                // The second unit is found but never added to UnitListFw, so the run must leave it
                // untouched, which its empty result shows.
                page.MELDARIAEquipments.Add(found("VX-3008F(ID:2) V1.00", "127.0.0.12"));
                var registered = new MaintBasicSetting.RegistUnit { IPAddress = "127.0.0.11", IsChecked = true };
                page.UnitListFw.Add(registered);
                var vm = new FirmwareUpdateViewModelMnt(page);
                string image = imageFile(1, 2, 3);

                var failures = await vm.UpdateFirmware("admin", "secret", image, "", "", false);
                File.Delete(image);

                Assert.Empty(failures);
                // The unit receives the image by PUT and then a reset request, in that order.
                Assert.Equal(new[] { "PUT /firmware", "GET /reset?delay=5" }, unit.Requests);
                Assert.Equal(new byte[] { 1, 2, 3 }, unit.RunningFirmware);
                Assert.Equal(new[] { "OK", "" }, vm.FirmwareUpdatableEquipments.Select(x => x.Result));
                Assert.Equal("OK", registered.Result);

                // The relay address is put back after the run, so a second run finds the unit's relay port again.
                Assert.Equal("127.0.0.11", page.MELDARIAEquipments[0].IpAddress);
                Assert.Equal(80, page.MELDARIAEquipments[0].WebPort_UInt16);
                image = imageFile(4);
                Assert.Empty(await vm.UpdateFirmware("admin", "secret", image, "", "", false));
                File.Delete(image);
                // Requests accumulate over both runs, and the running firmware is now the second
                // image.
                Assert.Equal(new[] { "PUT /firmware", "GET /reset?delay=5", "PUT /firmware", "GET /reset?delay=5" }, unit.Requests);
                Assert.Equal(new byte[] { 4 }, unit.RunningFirmware);
            }
        }
    }
}
