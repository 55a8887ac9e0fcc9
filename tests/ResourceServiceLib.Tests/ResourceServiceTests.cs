/*
 * Exercises ResourceService and the generated Resources class. It covers name lookup through
 * GetString, culture switching with change notification, and the shape of texts that other code
 * formats or splits. The culture test resets Resources.Culture to null in its finally block, so
 * later tests read the neutral texts again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using ResourceServiceLib.Properties;
using Xunit;

namespace ResourceServiceLib.Tests
{
    public class ResourceServiceTests
    {
        [Fact]
        public void GetStringReturnsTheTextOfTheNameForTheCurrentCulture()
        {
            // HistoryDataBuilder and UnitStateConst keep resource names and read them through GetString.
            Assert.Equal("Normal", ResourceService.GetString("UiUnitStatus_Status_Normal"));
            // Compares against the generated property, so the check holds whatever the neutral
            // text is.
            Assert.Equal(Resources.UiLog_Detail_Occurrence, ResourceService.GetString("UiLog_Detail_Occurrence"));
            // An unknown name gives null rather than an exception.
            Assert.Null(ResourceService.GetString("NoSuchName"));
        }

        [Fact]
        public void ChangeCultureTakesEveryNamePcDataSettingPassesAndNotifiesBindings()
        {
            // PcDataSetting.getCultureName gives these names; no satellite exists, so the neutral text stays.
            var changed = new List<string>();
            PropertyChangedEventHandler handler = (s, e) => changed.Add(e.PropertyName);
            // The handler is attached to the shared Current instance and removed in the finally
            // block, so later tests add no stray entries.
            ResourceService.Current.PropertyChanged += handler;
            try
            {
                foreach (var name in new[] { "de", "fr", "ja", "other", "eu" })
                {
                    ResourceService.Current.ChangeCulture(name);
                    // Each of the five names must come back as the culture name, "other" and "eu"
                    // included.
                    Assert.Equal(name, Resources.Culture.Name);
                    Assert.Equal("dB", ResourceService.GetString("UiCommon_Decibel"));
                }
            }
            finally
            {
                ResourceService.Current.PropertyChanged -= handler;
                Resources.Culture = null;
            }
            // Expects one notification per ChangeCulture, each with the property name "Resources".
            // The list is checked after unsubscribing, so it holds exactly the five calls.
            Assert.Equal(new[] { "Resources", "Resources", "Resources", "Resources", "Resources" }, changed);
        }

        [Fact]
        public void FormattedMessagesFillEveryPlaceholderTheCallersPass()
        {
            // XDocManager.AddRM passes the old IDs, the new IDs and the unit kind.
            var text = string.Format(Resources.Message_RMandIsolatorIDisOverlapped, "ID:1", "ID:9", Resources.UiCommon_Isolator);
            // string.Format throws FormatException if the text names a placeholder beyond the
            // three arguments given. A successful call plus these checks therefore shows that all
            // three values are placed.
            Assert.Contains("ID:1", text);
            Assert.Contains("ID:9", text);
            Assert.Contains(Resources.UiCommon_Isolator, text);
            // EventRmInput passes five values.
            Assert.Equal("VX-3000F ID 2, RM 3: RM-500 (Talk)",
                string.Format(Resources.UiEvent_RmExplain, "VX-3000F", 2, 3, Resources.UiEqu_RM_500, "Talk"));
        }

        [Fact]
        public void TextsTheCodeParsesHaveTheFormItExpects()
        {
            // File dialogs reject a filter that is not "description|pattern" pairs.
            foreach (var filter in new[] { Resources.CsvFileDlgFilter, Resources.EvOpenFileDlgFilter, Resources.Vx3OpenFileDlgFilter,
                Resources.Vx3SaveFileDlgFilter, Resources.UiCommon_VxFileFilter, Resources.UiCommon_VXPFileFilter,
                Resources.UiLog_V3lOutputFile, Resources.UiLog_XlsOutputFile })
            {
                // A valid filter splits into an even number of non-empty parts; for example,
                // "CSV|*.csv" gives two.
                var parts = filter.Split('|');
                Assert.True(parts.Length % 2 == 0 && !parts.Contains(string.Empty), filter);
            }
            // XDocMan writes the DNS default with writeIPv4; RMLabel splits "font;size;styles".
            Assert.True(IPAddress.TryParse(Resources.UiNet_Server_DNS_InitialValue, out _));
            // The font text must have three fields with a number in the middle, parsed
            // invariantly: "1.5" passes, while "1,5" does not, because Float allows no group
            // separator.
            var font = Resources.MsgRMLabelFontInfo.Split(';');
            Assert.Equal(3, font.Length);
            Assert.True(double.TryParse(font[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _));
        }
    }
}
