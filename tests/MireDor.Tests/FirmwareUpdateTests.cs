/*
 * Runs FirmwareUpdateViewModel against a local UnitWebServer that records the requests it
 * receives. A good update sends the image with PUT and then asks for a reset. A wrong password or
 * a closed port marks the row ERROR. A row that gets no update keeps an empty Result. Further
 * tests check which rows the view model lists and how FirmwareUpdateEquipment gets its model and
 * URLs from the model name.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using MireDor.Model;
using MireDor.ViewModel;
using UnitWebServer;
using Xunit;

namespace MireDor.Tests
{
    public class FirmwareUpdateTests
    {
        /// <summary>
        /// Each row points at the loopback address with the given web port, so update URLs reach
        /// the local server.
        /// </summary>
        private static MELDARIAEquipment unitAt(string modelName, int port)
        {
            return new MELDARIAEquipment { ModelName = modelName, IpAddress = "127.0.0.1", WebPort_UInt16 = (ushort)port };
        }

        private static string imageFile(byte[] image)
        {
            // GetTempFileName creates an empty file, and the image bytes are then written over it.
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, image);
            return path;
        }

        [Fact]
        public async Task UpdateFirmware_UploadsTheImageToAnFUnitAndRestartsIt()
        {
            using (var unit = new UnitWebServer.UnitWebServer("admin", "secret"))
            {
                string image = imageFile(new byte[] { 1, 2, 3, 4, 5 });
                var main = new MainViewModel(new ObservableCollection<MELDARIAEquipment> { unitAt("VX-3004F(ID:1) V1.00", unit.Port) });
                var vm = new FirmwareUpdateViewModel(main);

                // The call returns the list of failed rows, so an empty list means every listed
                // row went through.
                var failures = await vm.UpdateFirmware("admin", "secret", image, "", "", false);
                File.Delete(image);

                Assert.Empty(failures);
                Assert.Equal("OK", vm.FirmwareUpdatableEquipments[0].Result);
                // Requests are recorded in order, so this also shows that the reset with a delay
                // of 5 is sent only after the upload.
                Assert.Equal(new[] { "PUT /firmware", "GET /reset?delay=5" }, unit.Requests);
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, unit.RunningFirmware);
                Assert.Equal(5, unit.ResetDelay);
            }
        }

        [Fact]
        public async Task UpdateFirmware_RefusedOrUnauthorisedUnitsGiveError_UnitsWithoutAnImageAreSkipped()
        {
            // Binding to port 0 lets the system choose a free port; once the listener stops,
            // connecting to that port is expected to be refused.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();

            using (var unit = new UnitWebServer.UnitWebServer("admin", "secret"))
            {
                string image = imageFile(new byte[] { 9 });
                var main = new MainViewModel(new ObservableCollection<MELDARIAEquipment>
                {
                    unitAt("VX-3008F(ID:2) V1.00", unit.Port),
                    unitAt("VX-3016F(ID:3) V1.00", closedPort),
                    unitAt("VX-3000PM V1.00", 80),
                });
                var vm = new FirmwareUpdateViewModel(main);

                // The server accepts only "secret", so the first row is unauthorised and the
                // second cannot connect.
                var failures = await vm.UpdateFirmware("admin", "wrong", image, "", "", false);
                File.Delete(image);

                // Only the two ERROR rows count as failures; the third row is neither sent nor
                // counted.
                Assert.Equal(2, failures.Count);
                Assert.Equal("ERROR", vm.FirmwareUpdatableEquipments[0].Result);
                Assert.Equal("ERROR", vm.FirmwareUpdatableEquipments[1].Result);
                Assert.Equal("", vm.FirmwareUpdatableEquipments[2].Result);
                // A failed row gets no upload and no reset.
                Assert.Null(unit.RunningFirmware);
                Assert.DoesNotContain("GET /reset?delay=5", unit.Requests);
            }
        }

        [Fact]
        public void FirmwareUpdateViewModel_ListsOnlyVX3000UnitsUnlessAskedForAll()
        {
            var main = new MainViewModel(new ObservableCollection<MELDARIAEquipment>
            {
                unitAt("VX-3004F(ID:1) V1.00", 80),
                unitAt("NX-300", 80),
            });

            // By default only the VX-3004F row is listed, and passing false lists the NX-300 row
            // as well.
            Assert.Single(new FirmwareUpdateViewModel(main).FirmwareUpdatableEquipments);
            Assert.Equal(2, new FirmwareUpdateViewModel(main, false).FirmwareUpdatableEquipments.Count);
        }

        /// <summary>
        /// The rows show that model matching ignores case and that "VX-3000 RECOVER" counts as an F
        /// unit. F units keep the row's port 8080, while PM and CT use port 80, and CT URLs carry
        /// an /api prefix. "VX3000PM", written without the hyphen, gives None and empty URLs.
        /// </summary>
        [Theory]
        [InlineData("vx3008f(ID:4) V1", FirmwareUpdateEquipment.Vx3000Model.VX3000F, "http://127.0.0.1:8080/firmware", "http://127.0.0.1:8080/reset?delay=5")]
        [InlineData("VX-3000 RECOVER", FirmwareUpdateEquipment.Vx3000Model.VX3000F, "http://127.0.0.1:8080/firmware", "http://127.0.0.1:8080/reset?delay=5")]
        [InlineData("VX-3000PM V1", FirmwareUpdateEquipment.Vx3000Model.VX3000PM, "http://127.0.0.1:80/firmware", "http://127.0.0.1:80/reset?delay=5")]
        [InlineData("VX-3000CTUP V1", FirmwareUpdateEquipment.Vx3000Model.VX3000CT, "http://127.0.0.1:80/api/firmware", "http://127.0.0.1:80/api/reset?delay=5")]
        [InlineData("VX3000PM", FirmwareUpdateEquipment.Vx3000Model.None, "", "")]
        public void FirmwareUpdateEquipment_ModelAndUrlsFollowTheModelName(string modelName, FirmwareUpdateEquipment.Vx3000Model model, string updateUrl, string resetUrl)
        {
            var equipment = new FirmwareUpdateEquipment { Equipment = unitAt(modelName, 8080) };

            Assert.Equal(model, equipment.Model);
            Assert.Equal(updateUrl, equipment.UpdateUrl);
            Assert.Equal(resetUrl, equipment.ResetUrl);
        }
    }
}
