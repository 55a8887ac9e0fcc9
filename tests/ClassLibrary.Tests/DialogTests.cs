/*
 * Exercises the single-value dialog view models, each built from a model, a parameter to edit and
 * a close callback that may be null. The indexer returns the error message for a property, or null
 * when there is none. OKCmd.CanExecute follows that validation. Execute still clamps the typed
 * value into range, stores it in the model and calls the callback even when CanExecute is false.
 * The network delay dialog shows milliseconds while the model keeps samples.
 */
using System;
using ClassLibrary;
using ResourceServiceLib.Properties;
using Xunit;

namespace ClassLibrary.Tests
{
    /// <summary>
    /// The value dialogs: text is checked as it is typed (OK enabled only when valid); OK stores
    /// the value, corrected into range, and closes.
    /// </summary>
    public class DialogTests
    {
        /// <summary>
        /// The expected messages come from the resources, so the tests follow whatever text the
        /// current culture supplies.
        /// </summary>
        private static readonly string Empty = Resources.UiSoundAdj_Msg_ValueIsEmpty;
        private static readonly string Invalid = Resources.UiSoundAdj_Msg_ValueIsInvalid;

        [Fact]
        public void EQDialogChecksTheTextAndStoresTheValueOnOK()
        {
            var fd = new FilterData(SoundQualityKind.SoundQualityOut, 0) { FilterKind = FILTERKIND.PEQ };
            int closed = 0;
            // The callback counts its calls, so each Execute can be checked to close the dialog
            // exactly once.
            var dlg = new EQSingleValueDlgViewModel(fd, EQValueParam.Freq, () => closed++);
            // The box opens with the model's current value, 1000 for a new PEQ filter on an
            // output.
            Assert.Equal("1000", dlg.SingleValueString);

            dlg.SingleValueString = "";
            Assert.False(dlg.OKCmd.CanExecute());
            Assert.Equal(Empty, dlg["SingleValueString"]);

            // A unit suffix is not accepted; only plain numbers parse.
            dlg.SingleValueString = "1k";
            Assert.False(dlg.OKCmd.CanExecute());
            Assert.Equal(Invalid, dlg["SingleValueString"]);

            // 30000 is above the PEQ maximum. OK stays disabled, yet Execute clamps the value to
            // 20000, stores it and still closes.
            dlg.SingleValueString = "30000";
            Assert.False(dlg.OKCmd.CanExecute());
            dlg.OKCmd.Execute();
            Assert.Equal(20000, fd.Freq);
            Assert.Equal(1, closed);

            dlg.SingleValueString = "440";
            Assert.True(dlg.OKCmd.CanExecute());
            // Null from the indexer means the text has no error.
            Assert.Null(dlg["SingleValueString"]);
            dlg.OKCmd.Execute();
            Assert.Equal(440, fd.Freq);
            Assert.Equal(2, closed);
        }

        [Fact]
        public void EveryDialogRefusesTextThatIsNotANumber()
        {
            var sqd = new SoundQualityData(SoundQualityKind.SoundQualityOut, VolumeType.Volume);
            // The volume dialog is created by its type name through reflection, with the model and
            // a null close callback as constructor arguments.
            var volumeType = typeof(SoundQualityData).Assembly.GetType("ClassLibrary.VolumeSingleValueDlgViewModel");
            var dialogs = new SingleValueViewModelBase[]
            {
                new EQSingleValueDlgViewModel(new FilterData(SoundQualityKind.SoundQualityOut, 0) { FilterKind = FILTERKIND.PEQ }, EQValueParam.Gain, null),
                new DelaySingleValueDlgViewModel(new DelayData(SoundQualityKind.SoundQualityOut, 0), DelayValueParam.Time, null),
                new AncSingleValueDlgViewModel(new AncData(SoundQualityKind.Anc, 0), AncValueParam.Freq1, null),
                (SingleValueViewModelBase)Activator.CreateInstance(volumeType, sqd, (Action)null),
                new CompSingleValueDlgViewModel(new CompData(SoundQualityKind.SoundQualityOut, 0), CompValueParam.Threshold, null),
            };
            // All five dialogs must disable OK and raise HasError for non-numeric text; the type
            // name labels any failure.
            foreach (var dlg in dialogs)
            {
                dlg.SingleValueString = "abc";
                Assert.False(dlg.OKCmd.CanExecute(), dlg.GetType().Name);
                Assert.True(dlg.HasError, dlg.GetType().Name);
            }
        }

        [Fact]
        public void DelayDialogTakesMillisecondsAndStoresSamples()
        {
            var dd = new DelayDataBase();
            var dlg = new DelaySingleValueDlgViewModel_NetworkStream(dd, DelayValueParam.Time, null);
            // The maximum shown is 32767 samples in milliseconds: 32767 / 48 = 682.6458…, printed
            // with three decimals.
            Assert.Equal("682.646", dlg.MaxValueString);
            dlg.SingleValueString = "45";
            // 45 ms is stored as 45 × 48 = 2160 samples.
            dlg.OKCmd.Execute();
            Assert.Equal(2160u, dd.Time);
            // RefreshOldValueString reloads the text from the model, formatted with three
            // decimals.
            dlg.RefreshOldValueString();
            Assert.Equal("45.000", dlg.SingleValueString);
        }

        [Fact]
        public void AncMinLevelDialogIsBoundedByMaxLevel()
        {
            var ad = new AncData(SoundQualityKind.Anc, 0) { MaxLevel = -20 };
            // For MinLevel the dialog's upper bound is the model's MaxLevel, so −10 is refused and
            // OK clamps it to −20.
            var dlg = new AncSingleValueDlgViewModel(ad, AncValueParam.MinLevel, null);
            Assert.Equal("-20", dlg.MaxValueString);
            dlg.SingleValueString = "-10";
            Assert.False(dlg.OKCmd.CanExecute());
            dlg.OKCmd.Execute();
            Assert.Equal(-20, ad.MinLevel);
        }
    }
}
