/*
 * Checks each rule that ArgumentValidator enforces, using one command line per rule. It then
 * checks that Main prints a validator message and exits with 1.
 */
using Xunit;

namespace IxdaRex.DataMaintainer.Tests
{
    [Collection("Console")]
    public class ArgumentValidatorTests
    {
        /// <summary>
        /// {file} stands for a file that exists. Each command line breaks exactly one rule, and only
        /// that rule's message is given.
        /// </summary>
        [Theory]
        [InlineData("--Action delete --PPData missing.ppdata --DeleteDaysOld 30", "Could not find file missing.ppdata")]
        [InlineData("--Action delete delete --PPData {file} --DeleteDaysOld 30", "Duplicate command detected")]
        [InlineData("--Action delete --PPData {file}",
            "--DeleteBeforeDate or --DeleteDaysOld must be specified with the delete action")]
        [InlineData("--Action shrink --PPData {file} --DeleteDaysOld 30",
            "The delete action must be specified to use --DeleteBeforeDate or --DeleteDaysOld")]
        [InlineData("--Action delete --PPData {file} --DeleteDaysOld 30 --DeleteBeforeDate 2019-01-01",
            "Either --DeleteBeforeDate or --DeleteDaysOld must be specified, not both")]
        public void Validate_ReportsTheOneRuleBroken(string commandLine, string expectedError)
        {
            // A real file is created so that the file-exists rule passes in every case except the
            // one naming missing.ppdata.
            using var data = new SampleDataFile();
            // The sample file's path replaces {file} before splitting on spaces; the parse result
            // is ignored, and only the validator's output is compared.
            var (parser, _) = ArgumentParser.Parse(commandLine.Replace("{file}", data.Path).Split(' '));

            var errors = new ArgumentValidator().Validate(parser.Object);

            Assert.Equal(new[] { expectedError }, errors);
        }

        [Fact]
        public void Main_DaysWithoutAnyAction_PrintsTheValidatorsMessage()
        {
            using var data = new SampleDataFile();

            // No --Action is given, so the days option breaks the rule that it needs delete, and
            // Main stops at validation with exit code 1.
            var (exitCode, output) = MainRunner.Run("--PPData", data.Path, "--DeleteDaysOld", "30");

            Assert.Equal(1, exitCode);
            Assert.Contains("The delete action must be specified to use --DeleteBeforeDate or --DeleteDaysOld", output);
        }
    }
}
