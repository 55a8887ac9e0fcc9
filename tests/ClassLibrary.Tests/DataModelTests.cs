/*
 * Checks that the Inc and Dec methods of the filter, volume, compressor, delay and ANC models move
 * a value by one display step and clamp it at that kind's limits. It also checks that InitData
 * switches every effect off. Each test builds a model for a SoundQualityKind and channel 0, sets a
 * value on or next to a limit, steps it and asserts the result. The limits come from the models'
 * own Min/Max members or the Const classes, so the tests follow those tables rather than fixed
 * numbers wherever the code reads them.
 */
using ClassLibrary;
using Xunit;

namespace ClassLibrary.Tests
{
    /// <summary>
    /// The spin buttons and the mouse wheel step the data models; each step stops at the limit.
    /// </summary>
    public class DataModelTests
    {
        [Fact]
        public void FilterStepsFollowTheDisplayAndStopAtTheKindsLimits()
        {
            // PEQ is set first because the frequency, gain and Q limits below are looked up by
            // FilterKind.
            var fd = new FilterData(SoundQualityKind.AnalogInput, 0) { FilterKind = FILTERKIND.PEQ };
            fd.Freq = 99.9;
            // From 99.9 one step up lands exactly on 100 and one step down returns to 99.9, so the
            // step just below 100 is 0.1.
            fd.IncFreq();
            Assert.Equal(100, fd.Freq);
            fd.DecFreq();
            Assert.Equal(99.9, fd.Freq);
            fd.Freq = 10000;
            // Stepping down from 10000 uses the finer step of the band below it, 10, giving 9990
            // rather than a larger drop.
            fd.DecFreq();
            Assert.Equal(9990, fd.Freq);
            fd.Freq = 19950;
            fd.IncFreq();
            // The second step would pass 20000, so the value stops there instead of overshooting.
            fd.IncFreq();
            Assert.Equal(20000, fd.Freq);
            fd.Freq = 20;
            // At the PEQ lower limit of 20 a step down leaves the value unchanged.
            fd.DecFreq();
            Assert.Equal(20, fd.Freq);

            fd.Gain = 14.95;
            // 14.95 plus one step lands on 15, and a step down from the −15 lower limit stays at
            // −15.
            fd.IncGain();
            Assert.Equal(15, fd.Gain);
            fd.Gain = -15;
            fd.DecGain();
            Assert.Equal(-15, fd.Gain);

            // For Notch the Q index runs only from 88 to 95, the top of the 96-entry fine table,
            // so a step past either end does nothing.
            fd.FilterKind = FILTERKIND.Notch;
            fd.QIndex = 88;
            fd.DecQ();
            Assert.Equal(88, fd.QIndex);
            fd.QIndex = 95;
            fd.IncQ();
            Assert.Equal(95, fd.QIndex);
        }

        [Fact]
        public void VolumeStopsAtItsLimits()
        {
            // SoundQualityOut with BgmOffset is a selectable volume pair; the last two asserts
            // check that, and that an analog input with BgmOffset is not.
            var sqd = new SoundQualityData(SoundQualityKind.SoundQualityOut, VolumeType.BgmOffset);
            sqd.Volume = sqd.MaxVolume;
            sqd.IncVolume();
            Assert.Equal(sqd.MaxVolume, sqd.Volume);
            // MinVolume is writable, so the lower limit checked here is the one the test sets, not
            // a default.
            sqd.MinVolume = -60;
            sqd.Volume = -60;
            sqd.DecVolume();
            Assert.Equal(-60, sqd.Volume);
            Assert.True(SoundQualityData.IsSelectableVolume(SoundQualityKind.SoundQualityOut, VolumeType.BgmOffset));
            Assert.False(SoundQualityData.IsSelectableVolume(SoundQualityKind.AnalogInput, VolumeType.BgmOffset));
        }

        [Fact]
        public void CompThresholdStopsAtItsLimits()
        {
            var cd = new CompData(SoundQualityKind.SoundQualityOut, 0);
            cd.Threshold = CompDataConst.GetMaxThreshold();
            cd.IncThreshold();
            Assert.Equal(CompDataConst.GetMaxThreshold(), cd.Threshold);
            cd.Threshold = CompDataConst.GetMinThreshold();
            cd.DecThreshold();
            Assert.Equal(CompDataConst.GetMinThreshold(), cd.Threshold);
        }

        [Fact]
        public void OutputDelayStopsAtItsMaximumButTheNetworkDelayGoesTo32767()
        {
            // The output-kind delay stops at GetMaxTime, but DelayDataBase steps one past it and
            // only stops at 32767.
            var output = new DelayData(SoundQualityKind.SoundQualityOut, 0) { Time = DelayDataConst.GetMaxTime() };
            output.IncTime();
            Assert.Equal(DelayDataConst.GetMaxTime(), output.Time);
            var network = new DelayDataBase { Time = DelayDataConst.GetMaxTime() };
            network.IncTime();
            Assert.Equal(DelayDataConst.GetMaxTime() + 1, network.Time);
            network.Time = 32767;
            network.IncTime();
            Assert.Equal(32767u, network.Time);
            network.Time = 0;
            // Time is unsigned, so stepping down from 0 must stay at 0 rather than wrap.
            network.DecTime();
            Assert.Equal(0u, network.Time);
            // 48 samples per ms, as the audio packet delay defaults (2160 = 45 ms)
            Assert.Equal(45.0, DelayDataConst.ToMsec(2160));
            // The conversion back is exact here: 45.0 ms × 48 = 2160 samples.
            Assert.Equal(2160, DelayDataConst.ToDelayTimeIndex(45.0));
        }

        [Fact]
        public void AncMinLevelNeverExceedsMaxLevel()
        {
            var ad = new AncData(SoundQualityKind.Anc, 0);
            ad.MaxLevel = -10;
            // Setting MinLevel to −5, above MaxLevel −10, stores −10, and a later step up cannot
            // pass MaxLevel either.
            ad.MinLevel = -5;
            Assert.Equal(-10, ad.MinLevel);
            ad.IncMinLevel();
            Assert.Equal(-10, ad.MinLevel);
            ad.Sampletime = AncData.GetMaxSampletime(SoundQualityKind.Anc);
            ad.IncSampletime();
            Assert.Equal(AncData.GetMaxSampletime(SoundQualityKind.Anc), ad.Sampletime);
            // 2500 Hz is shown in kHz with two decimals.
            Assert.Equal("2.50k", AncData.FormattedFreqString(2500));
        }

        [Fact]
        public void ReloadOfAChannelWithNoSettingsTurnsTheEffectsOff()
        {
            // The pages load a channel with COMP, VOX, delay and ANC on, then reset the models for a channel without them.
            var cd = new CompData(SoundQualityKind.AnalogInput, 0) { IsCompOn = true };
            var vd = new VoxData(SoundQualityKind.AnalogInput, 0) { IsVoxOn = true };
            var dd = new DelayData(SoundQualityKind.SoundQualityOut, 0) { IsDelayOn = true, Time = 100 };
            var ad = new AncData(SoundQualityKind.Anc, 0) { IsAncOn = true };
            // InitData clears each on flag and puts the delay time back to the first row of the
            // delay defaults, replacing the 100 set above.
            cd.InitData();
            vd.InitData();
            dd.InitData();
            ad.InitData();
            Assert.Equal((false, false, false, false), (cd.IsCompOn, vd.IsVoxOn, dd.IsDelayOn, ad.IsAncOn));
            Assert.Equal(DelayDataConst.tbInitPara[0].dTime, dd.Time);
        }
    }
}
