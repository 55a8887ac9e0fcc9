/*
 * Shared helpers for the scan protocol tests. Recorder implements the callback a protocol reports
 * to, and keeps each report and acknowledgement in arrival order. Units supplies a fixed local
 * address, MAC and unit, plus a hex parser for expected packets. Tests that encode names call
 * CodePages first, because Shift_JIS exists only after UnitScanService's static constructor has
 * registered the provider.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using IUnitScan;

namespace Scan.Tests
{
    /// <summary>Collects what a protocol reports to its observers.</summary>
    internal class Recorder : IUnitScanCallback
    {
        public readonly List<IScannedUnitInfo> Reports = new List<IScannedUnitInfo>();
        /// <summary>
        /// Acks are kept as tuples of MAC text and result, so a test can compare a whole sequence
        /// with one Assert.Equal.
        /// </summary>
        public readonly List<(string Mac, UnitScanResult Result)> WriteAcks = new List<(string, UnitScanResult)>();
        public readonly List<(string Mac, CtrlCommand Command, UnitScanResult Result)> CtrlAcks = new List<(string, CtrlCommand, UnitScanResult)>();

        /// <summary>
        /// Reports are added under a lock on the list itself.
        /// </summary>
        public void NotifyReport(IScannedUnitInfo unitInfo, object sender) { lock (Reports) Reports.Add(unitInfo); }
        public void NotifyWriteAck(IScannedUnitInfo unitInfo, UnitScanResult result, object sender) { WriteAcks.Add((unitInfo.MacAddress, result)); }
        public void NotifyCtrlAck(IScannedUnitInfo unitInfo, CtrlCommand command, UnitScanResult result, object sender) { CtrlAcks.Add((unitInfo.MacAddress, command, result)); }

        /// <summary>
        /// Returns the protocol it was given, so a test can create, register and keep it in one
        /// expression.
        /// </summary>
        public static IUnitScanProtocol Register(IUnitScanProtocol protocol, out Recorder recorder)
        {
            recorder = new Recorder();
            protocol.RegisterCallback(recorder);
            return protocol;
        }
    }

    internal static class Units
    {
        public static readonly byte[] Loopback = { 127, 0, 0, 1 };
        public static readonly byte[] Mac = { 0x00, 0x05, 0xF9, 0x12, 0x34, 0x56 };
        /// <summary>
        /// The same six bytes as Mac, written as uppercase hex with no separators, which is the
        /// form the tests expect in MacAddress.
        /// </summary>
        public const string MacText = "0005F9123456";

        /// <summary>
        /// The program registers the code-pages provider (Shift_JIS / 932) in UnitScanService's
        /// static constructor; the tests get it the same way (the type loads without WPF).
        /// </summary>
        public static void CodePages()
        {
            // RunClassConstructor runs a type's static constructor at most once, so calling
            // CodePages in every test is harmless.
            RuntimeHelpers.RunClassConstructor(typeof(UnitScan.UnitScanService).TypeHandle);
        }

        public static IScannedUnitInfo Unit(string name, string systemName = "SYS-A")
        {
            // Fills every field a Write packet carries; only name and systemName vary. WebPort
            // "8080" appears as the bytes 1F 90 in packets.
            return new ScannedUnitInfo(new Dictionary<string, string>
            {
                { "MacAddress", MacText }, { "DHCP", "0" }, { "IPAddress", "192.0.2.10" },
                { "SubnetMask", "255.255.255.0" }, { "Gateway", "192.0.2.1" }, { "PrimaryDNS", "192.0.2.53" },
                { "SecondaryDNS", "192.0.2.54" }, { "WebPort", "8080" }, { "Name", name }, { "SystemName", systemName },
            });
        }

        public static byte[] Hex(string hex)
        {
            hex = hex.Replace(" ", "");
            // Spaces are dropped first so expected packets can be grouped by field. An odd digit
            // count loses the last digit: "A1 0" gives the single byte A1.
            var b = new byte[hex.Length / 2];
            for (int i = 0; i < b.Length; i++) b[i] = System.Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return b;
        }
    }
}
