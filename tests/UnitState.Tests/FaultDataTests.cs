/*
 * Runs the unit status update end to end over a local TCP connection. Each test sets the
 * per-command answers of a StandInUnit. Update then sends, on one connection, every config and
 * failure request that CmdBuilder's command classes build for unit id 0, parses each reply and
 * collects the results in a RemoteUnit.SystemData.
 * UnitStateDataManager.updateUnitStateFaultDataList turns that data into one UnitStateFaultData,
 * whose flags and lists the tests assert. Requests go out strictly one at a time in the order
 * written, so a reply the unit withholds affects every request after it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MelraRel;
using MelraRel.Remote.Data;
using MelraRel.Remote.Unit;
using VxUnit;
using Xunit;
using static MelraRel.Remote.Data.CmdBuilder;
using static MelraRel.UnitStateConst;

namespace UnitState.Tests
{
    // The unit status job: the unit's configuration and failure replies, parsed by CmdBuilder's command classes
    // (as RemoteUnit.getSystemData/getFailureData ask them, for unit 0), go into SystemData, and
    // UnitStateDataManager.updateUnitStateFaultDataList turns them into the flags the status pages show.
    // RemoteUnit can't run here (it reaches App/ApplicationContext, WPF types), so the replies are read off the
    // stand-in unit's socket the way SocketMng reads them.
    public class FaultDataTests
    {
        /// <summary>
        /// Holds one TCP connection to the unit and cuts the incoming byte stream into reply
        /// frames. Bytes read past the end of one frame wait in pending_ for the next call, so
        /// replies must be read in the order their requests were sent.
        /// </summary>
        private sealed class Line : IDisposable
        {
            private readonly TcpClient tcp_ = new TcpClient();
            /// <summary>
            /// Received bytes not yet taken by a complete frame. It starts empty and is cut from
            /// the front each time a frame is returned.
            /// </summary>
            private byte[] pending_ = new byte[0];

            public Line(int port)
            {
                tcp_.Connect(IPAddress.Loopback, port);
                // A read now waits at most two seconds. A unit that never answers then makes Next
                // return null instead of hanging the test.
                tcp_.ReceiveTimeout = 2000;
                // The unit sends a greeting on connect; reading it here keeps it from being taken
                // as the reply to the first request.
                Next(); // greeting
            }

            private ResponseData Next()
            {
                var buffer = new byte[1024];
                while (true)
                {
                    // createResponseData looks for a whole frame at offset 0 and returns null
                    // while it is incomplete; next is the offset just past the frame. For example,
                    // with 20 bytes pending and a 12-byte frame, next is 12 and the last 8 bytes
                    // are kept.
                    var frame = createResponseData(pending_, 0, out int next, out _, false);
                    if (frame != null)
                    {
                        pending_ = pending_.Skip(next).ToArray();
                        return frame;
                    }
                    int count;
                    // A read timeout arrives as IOException and a closed peer as a zero count.
                    // Both end the wait with null, the same result a dropped line gives.
                    try { count = tcp_.GetStream().Read(buffer, 0, buffer.Length); }
                    catch (IOException) { return null; }
                    if (count == 0) return null;
                    // The new bytes are appended after the leftovers, and the loop then tries the
                    // frame parse again on the longer buffer.
                    pending_ = pending_.Concat(buffer.Take(count)).ToArray();
                }
            }

            /// <summary>
            /// Pairs the request with whichever frame arrives next. This is correct only because
            /// Update never has two requests outstanding.
            /// </summary>
            public ResponseData Ask(byte[] request)
            {
                // As SocketMng: a request on a line the unit has closed gets no reply (null).
                try { tcp_.GetStream().Write(request); }
                catch (Exception) { return null; }
                return Next();
            }

            public void Dispose() => tcp_.Dispose();
        }

        /// <summary>A VX-3004F with amplifier VX-015DA in slot 1, no RM; every failure reply all zero unless changed.</summary>
        private static StandInUnit NormalUnit()
        {
            var unit = new StandInUnit();
            unit.Answers[eCmdType.GetUnitConfig] = _ => Reply.Ok(0, 1, 0, 0);
            unit.Answers[eCmdType.GetAmpConfig] = _ => Reply.Ok(0, 1, 0, 0, 0, 0, 0, 0);
            // Reply sizes are written as count times record size, so the tests below can address
            // one slot as slot * size + offset in an array of the same length.
            unit.Answers[eCmdType.GetRmConfig] = _ => Reply.Ok(new byte[16 * 6]);
            unit.Answers[eCmdType.GetStateMainFailure] = _ => Reply.Ok(new byte[7]);
            unit.Answers[eCmdType.GetStateDataFailure] = _ => Reply.Ok(new byte[4]);
            unit.Answers[eCmdType.GetStateTermFailure] = _ => Reply.Ok(new byte[18]);
            unit.Answers[eCmdType.GetStateAmpFailure] = _ => Reply.Ok(new byte[4 * 8]);
            unit.Answers[eCmdType.GetStateZoneFailure] = _ => Reply.Ok(new byte[16]);
            unit.Answers[eCmdType.GetStateDsFailure] = _ => Reply.Ok(new byte[5]);
            unit.Answers[eCmdType.GetStateRmFailure] = _ => Reply.Ok(new byte[8 * 10]);
            unit.Answers[eCmdType.GetStateLineFailure] = _ => Reply.Ok(new byte[4]);
            return unit;
        }

        /// <summary>
        /// Builds SystemData from the unit's live replies the same way for every test, then runs
        /// the real update on a single fresh datum and returns it.
        /// </summary>
        private static UnitStateFaultData Update(StandInUnit unit)
        {
            // Every request carries this id, and both dictionaries are keyed by it. The datum
            // below names the same unit as the string "0".
            const ushort id = 0;
            RemoteUnit.SystemData systemData;
            using (var line = new Line(unit.Port))
            {
                // Initializers run in textual order, so the config requests go first and then the
                // failure requests from Main to Line. A closed line at one command therefore
                // leaves that parser and every later one with a null reply.
                systemData = new RemoteUnit.SystemData
                {
                    Config = new Dictionary<int, RemoteUnit.SystemData.ConfigData>
                    {
                        [id] = new RemoteUnit.SystemData.ConfigData
                        {
                            UnitConfig = new GetUnitConfig().receiveDataParser(line.Ask(new GetUnitConfig().sendDataBuild(id))),
                            AmpConfig = new GetAmpConfig().receiveDataParser(line.Ask(new GetAmpConfig().sendDataBuild(id))),
                            RmConfig = new GetRmConfig().receiveDataParser(line.Ask(new GetRmConfig().sendDataBuild(id))),
                        }
                    },
                    Failure = new Dictionary<int, RemoteUnit.SystemData.FailureData>
                    {
                        [id] = new RemoteUnit.SystemData.FailureData
                        {
                            MainFailure = new GetStateMainFailure().receiveDataParser(line.Ask(new GetStateMainFailure().sendDataBuild(id))),
                            DataFailure = new GetStateDataFailure().receiveDataParser(line.Ask(new GetStateDataFailure().sendDataBuild(id))),
                            TermFailure = new GetStateTermFailure().receiveDataParser(line.Ask(new GetStateTermFailure().sendDataBuild(id))),
                            AmpFailure = new GetStateAmpFailure().receiveDataParser(line.Ask(new GetStateAmpFailure().sendDataBuild(id))),
                            ZoneFailure = new GetStateZoneFailure().receiveDataParser(line.Ask(new GetStateZoneFailure().sendDataBuild(id))),
                            DsFailure = new GetStateDsFailure().receiveDataParser(line.Ask(new GetStateDsFailure().sendDataBuild(id))),
                            RmFailure = new GetStateRmFailure().receiveDataParser(line.Ask(new GetStateRmFailure().sendDataBuild(id))),
                            LineFailure = new GetStateLineFailure().receiveDataParser(line.Ask(new GetStateLineFailure().sendDataBuild(id))),
                        }
                    },
                };
            }
            var datum = new UnitStateFaultData { SettingUnit = new SettingUnit { UnitType = eUnitType.eVx3004F, UnitId = "0" } };
            // The collection is updated in place, so the datum passed in is the same instance the
            // tests read back.
            UnitStateDataManager.updateUnitStateFaultDataList(new ObservableCollection<UnitStateFaultData> { datum }, systemData);
            return datum;
        }

        [Fact]
        public void NormalUnitShowsItsCurrentTypeAndNoFault()
        {
            // The unit is disposed when the test ends, after Update has already closed its own
            // connection.
            using var unit = NormalUnit();
            var datum = Update(unit);

            Assert.True(datum.FailureCheck);
            Assert.Equal(eUnitType.eVx3004F, datum.UnitTypeCurrent);
            // Only slot 1 reports a type; the other three of the four amplifier slots report None.
            Assert.Equal(new[] { MelraRel.XDocMan.AmpType.amp150W, MelraRel.XDocMan.AmpType.None, MelraRel.XDocMan.AmpType.None, MelraRel.XDocMan.AmpType.None }, datum.AmpTypeCurrentList);
            Assert.Equal(SystemErrorState.none, datum.SystemErrorState);
            Assert.All(datum.AmpErrorStateList, state => Assert.Equal(AmpErrorState.none, state));
            Assert.All(datum.RmErrorStateList, state => Assert.Equal(RmErrorState.none, state));
            Assert.All(datum.SpErrorStateList, state => Assert.Equal(SpErrorState.none, state));
            Assert.Empty(datum.ChimeErrorStateList);
        }

        [Fact]
        public void AmpAndRmFailuresAreFlaggedOnTheirOwnSlotOnly()
        {
            using var unit = NormalUnit();
            var amp = new byte[4 * 8];
            // With 8 bytes per amplifier, index 1 * 8 + 5 = 13 is byte 5 of the second record,
            // which maps to AmpErrorStateList[1].
            amp[1 * 8 + 5] = 1;                                 // amplifier 2: over heat
            unit.Answers[eCmdType.GetStateAmpFailure] = _ => Reply.Ok(amp);
            var rm = new byte[8 * 10];
            // Index 2 * 10 = 20 is byte 0 of the third 10-byte RM record, and 24 is its byte 4.
            // Both flags combine into the single value RmErrorStateList[2].
            rm[2 * 10 + 0] = GetStateRmFailure.ReceiveCmd.RM_NON;  // RM 3: not connected,
            rm[2 * 10 + 4] = 1;                                 //       microphone element
            unit.Answers[eCmdType.GetStateRmFailure] = _ => Reply.Ok(rm);

            var datum = Update(unit);

            Assert.Equal(new[] { AmpErrorState.none, AmpErrorState.overHeatError, AmpErrorState.none, AmpErrorState.none }, datum.AmpErrorStateList);
            Assert.Equal(RmErrorState.rmConnectNon | RmErrorState.micElementError, datum.RmErrorStateList[2]);
            // The indexed Where skips slot 2, which checks that no other RM slot picked up a flag.
            Assert.All(datum.RmErrorStateList.Where((_, i) => i != 2), state => Assert.Equal(RmErrorState.none, state));
            Assert.Equal(SystemErrorState.none, datum.SystemErrorState);
        }

        [Fact]
        public void MainFailureIsFlaggedWhenTheLineDropsBeforeTheDataFailureReply()
        {
            using var unit = NormalUnit();
            unit.Answers[eCmdType.GetStateMainFailure] = _ => Reply.Ok(1, 0, 0, 0, 0, 0, 0);   // connection error
            // Close makes the unit drop the connection instead of replying. DataFailure and every
            // failure request after it then get null, while MainFailure already carries its
            // connection error.
            unit.Answers[eCmdType.GetStateDataFailure] = _ => Reply.Close;

            var datum = Update(unit);

            // The update still finishes and marks the unit as checked, even though seven of the
            // eight failure replies are null.
            Assert.True(datum.FailureCheck);
            Assert.Equal(SystemErrorState.connectError, datum.SystemErrorState);
            Assert.Empty(datum.SyllableErrorStateList);
        }

        [Fact]
        public void NxDetailNamesTheSecondAudioInputChannelAsAnInput()
        {
            // The expected text is the resource passed through getItemString. A change to the
            // resource key NxDetail uses, or to that formatting, makes the two sides differ.
            Assert.Equal(getItemString(ResourceServiceLib.Properties.Resources.UiUnitStatus_Item_inputAudio2chError),
                NxDetail.getString(NxDetail.ItemType.inputAudio2chError));
        }
    }
}
