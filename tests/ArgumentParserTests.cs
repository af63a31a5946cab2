/*
 * Checks that ArgumentParser binds options into the argument object. It covers several values
 * going to the list option, option names and enum values in any case, a fractional day count, a
 * date, and an unknown action reported as an error.
 */
using System;
using Xunit;

namespace IxdaRex.DataMaintainer.Tests
{
    public class ArgumentParserTests
    {
        [Fact]
        public void Parse_BindsEveryActionTheFileAndFractionalDays_WhateverTheCase()
        {
            // Here --action is in a different case from --Action, and every value up to -f goes
            // into the action list.
            var (parser, result) = ArgumentParser.Parse(
                new[] { "--action", "DELETE", "shrink", "-f", "data.ppdata", "--DeleteDaysOld", "1.5" });

            Assert.False(result.HasErrors, result.ErrorText);
            Assert.Equal(new[] { MaintainenceAction.Delete, MaintainenceAction.Shrink }, parser.Object.Actions);
            Assert.Equal("data.ppdata", parser.Object.File);
            // The day count is held as a double, so fractions survive parsing.
            Assert.Equal(1.5, parser.Object.DeleteDaysOld);
        }

        [Fact]
        public void Parse_BindsDeleteBeforeDate()
        {
            var (parser, result) = ArgumentParser.Parse(new[] { "--DeleteBeforeDate", "2019-01-01" });

            Assert.False(result.HasErrors, result.ErrorText);
            Assert.Equal(new DateTime(2019, 1, 1), parser.Object.DeleteBeforeDate);
        }

        [Fact]
        public void Parse_UnknownAction_IsAnErrorNamingTheValue()
        {
            var (_, result) = ArgumentParser.Parse(new[] { "--Action", "purge" });

            Assert.True(result.HasErrors);
            // No enum name matches purge, so the error quotes the rejected value.
            Assert.Contains("'purge'", result.ErrorText);
        }
    }
}
