/*
 * Validates a target against each top-level case the subclass supplies, in order, and returns all
 * of their errors combined; an empty case list yields no errors.
 */
using System.Collections.Generic;

namespace IxdaRex.DataMaintainer
{
    public abstract class ValidatorBase<T> : IValidator<T>
    {
        public abstract IEnumerable<ValidationCase<T>> ValidationCases { get; }

        public Errors Validate(T target)
        {
            var errors = new Errors();

            foreach (var dataValidationCase in ValidationCases)
            {
                errors.AddRange(dataValidationCase.Validate(target));
            }

            return errors;
        }
    }
}
