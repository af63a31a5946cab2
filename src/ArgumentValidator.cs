/*
 * Defines the checks on parsed maintenance arguments as a small tree that the base validator's
 * Validate walks. The root case requires the file to exist, and the child cases run only when it
 * passes. Each child then runs and reports on its own, so several of their messages can appear
 * together.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IxdaRex.DataMaintainer
{
    public class ArgumentValidator : ValidatorBase<DataMaintainenceArguments>
    {
        private readonly IEnumerable<ValidationCase<DataMaintainenceArguments>> _validationCases;

        public override IEnumerable<ValidationCase<DataMaintainenceArguments>> ValidationCases => _validationCases;

        public ArgumentValidator()
        {
            _validationCases = new[]
            {
                new ValidationCase<DataMaintainenceArguments>(
                    args => File.Exists(args.File),
                    args => $"Could not find file {args.File}")
                {
                    // The last three children make the delete action and the two delete options
                    // require each other, and make the two options exclusive. For example, delete
                    // with --DeleteDaysOld 30 passes, while --DeleteDaysOld 30 without delete
                    // fails the third case and delete with both options fails the fourth.
                    ChildCases =
                    {
                        new ValidationCase<DataMaintainenceArguments>(
                            args => args.Actions.Distinct().Count() == (args?.Actions.Count ?? 0),
                            "Duplicate command detected"),
                        new ValidationCase<DataMaintainenceArguments>(
                            args => !args.Actions.Contains(MaintainenceAction.Delete) ||
                                    (args.DeleteBeforeDate.HasValue ||
                                     args.DeleteDaysOld.HasValue),
                            "--DeleteBeforeDate or --DeleteDaysOld must be specified with the delete action"),
                        new ValidationCase<DataMaintainenceArguments>(
                            args=> !(args.DeleteBeforeDate.HasValue || args.DeleteDaysOld.HasValue) ||
                                    args.Actions.Contains(MaintainenceAction.Delete),
                            "The delete action must be specified to use --DeleteBeforeDate or --DeleteDaysOld"),
                        new ValidationCase<DataMaintainenceArguments>(
                            args =>!(args.DeleteBeforeDate.HasValue && args.DeleteDaysOld.HasValue),
                            "Either --DeleteBeforeDate or --DeleteDaysOld must be specified, not both")
                    }
                }
            };
        }
    }
}
