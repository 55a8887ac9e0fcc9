/*
 * Checks the port that the RmtMntManager singleton returns for a unit's address and a use type.
 * The port is built from the unit's device number, looked up by address in a dictionary that the
 * test sets. An unknown address, or a device number that is not numeric, gives 0. The last device
 * number found is kept in RmtMnt_EquipmentId.
 */
using System.Collections.Generic;
using System.Net;
using Xunit;

namespace Helper.Tests
{
    public class RmtMntManagerTests
    {
        // The dictionary maps a unit's address to its device number as text; callers look up with a
        // freshly parsed address.
        [Theory]
        [InlineData(RmtMntManager.UseType.Command, 49157)]
        [InlineData(RmtMntManager.UseType.FTP_Command, 50181)]
        [InlineData(RmtMntManager.UseType.FTP_Data, 51205)]
        [InlineData(RmtMntManager.UseType.HTTP, 52229)]
        public void PortOfAUnitIsDynamicBaseOrUseOffsetOrDeviceNumber(RmtMntManager.UseType use, int port)
        {
            // The whole dictionary is replaced on each call, so a test only sees the entries it
            // sets.
            RmtMntManager.Ins.SetRmtMntDictionary(new Dictionary<IPAddress, string> { { IPAddress.Parse("127.0.0.5"), "5" } });

            // With device number 5 the ports are 49152 + 5 plus 0, 1024, 2048 or 3072 by use;
            // HTTP, for example, gives 49152 + 3072 + 5 = 52229.
            Assert.Equal(port, RmtMntManager.Ins.GetPortNo(IPAddress.Parse("127.0.0.5"), use));
            Assert.Equal(5, RmtMntManager.Ins.RmtMnt_EquipmentId);
        }

        [Fact]
        public void UnknownUnitOrNonNumericDeviceNumberGivesNoPortAndKeepsTheLastNumber()
        {
            RmtMntManager.Ins.SetRmtMntDictionary(new Dictionary<IPAddress, string> { { IPAddress.Parse("127.0.0.7"), "7" }, { IPAddress.Parse("127.0.0.8"), "x" } });
            // This successful lookup sets the equipment ID to 7 before the failing lookups below.
            RmtMntManager.Ins.GetPortNo(IPAddress.Parse("127.0.0.7"), RmtMntManager.UseType.HTTP);

            Assert.Equal(0, RmtMntManager.Ins.GetPortNo(IPAddress.Parse("127.0.0.9"), RmtMntManager.UseType.HTTP));
            // "x" does not parse as a number, so no port is given, and the ID stays 7 after both
            // failures.
            Assert.Equal(0, RmtMntManager.Ins.GetPortNo(IPAddress.Parse("127.0.0.8"), RmtMntManager.UseType.HTTP));
            Assert.Equal(7, RmtMntManager.Ins.RmtMnt_EquipmentId);
        }
    }
}
