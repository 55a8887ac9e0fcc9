using System;
using DataClass;
using Xunit;

namespace PagesA.Tests
{
    // The timer pages (012 TimerSetting_WeekProgram / _HolidayProgram) read and write the programs
    // through 002's VXT; these are the rules of VXT those pages decide by.
    public class TimerProgramTests
    {
        [Fact]
        public void WeekProgram_IsOfferedOnlyDayProgramsThatHoldAFunction_AndKeepsTheOneItUses()
        {
            var vxt = new VXT();
            // The week page lists a day program only when DayProgramList[i].IsValid.
            var day = vxt.aDayProgramList(3);
            day.DayProgramName = "Weekday";
            Assert.False(vxt.DayProgramList[3].IsValid);
            day.aDayProgramContent(0).Function = EventFunc.Unused;
            Assert.False(vxt.DayProgramList[3].IsValid);
            day.aDayProgramContent(1).Function = EventFunc.BgmStart;
            Assert.True(vxt.DayProgramList[3].IsValid);

            // Sunday's selector writes the chosen day program into week program 0.
            Assert.Null(vxt.WeekProgramList[0]);
            vxt.aWeekProgramList(0).UsedDayProgramID = 3;
            Assert.True(vxt.WeekProgramList[0].IsValid);
            Assert.Equal(3, vxt.WeekProgramList[0].UsedDayProgramID);
            // "None" (NoItem) leaves the day unused.
            vxt.aWeekProgramList(0).UsedDayProgramID = DataConst.NoItem;
            Assert.False(vxt.WeekProgramList[0].IsValid);
        }

        [Fact]
        public void HolidayRange_IsInForceOnlyWithADayProgram_AndGivesBackItsDates()
        {
            var vxt = new VXT();
            var holiday = vxt.aHolidayProgramList(5);
            holiday.StartDateDay = new DateTime(2026, 12, 29);
            holiday.EndDateDay = new DateTime(2027, 1, 3);
            // The holiday page treats a holiday without a day program as not set.
            Assert.False(holiday.IsValid);
            holiday.UsedDayProgramID = 1;
            Assert.True(holiday.IsValid);

            Assert.Equal(new DateTime(2026, 12, 29), holiday.StartDateDay);
            Assert.Equal(new DateTime(2027, 1, 3), holiday.EndDateDay);
            // Stored packed as year << 16 | month << 8 | day.
            Assert.Equal((2026u << 16) | (12u << 8) | 29u, holiday.StartDay);
            Assert.Equal((2027u << 16) | (1u << 8) | 3u, holiday.EndDay);
        }
    }
}
