/*
 * Represents one validation rule on a target: a predicate, a message built from the target when
 * the predicate fails, and child rules. Validate reports only this rule's message on failure and
 * skips the children. On success it validates every child in order and gathers all of their
 * errors.
 */
using System;
using System.Collections.Generic;

namespace IxdaRex.DataMaintainer
{
    public class ValidationCase<T>
    {
        public Func<T, bool> TestCase { get; set; }
        public Func<T, string> ErrorBuilder { get; set; }
        public List<ValidationCase<T>> ChildCases { get; } = new List<ValidationCase<T>>();

        public ValidationCase(Func<T, bool> testCase, Func<T, string> errorBuilder)
        {
            TestCase = testCase;
            ErrorBuilder = errorBuilder;
        }

        /// <summary>
        /// The fixed message ignores the target.
        /// </summary>
        public ValidationCase(Func<T, bool> testCase, string error) : this(testCase, (_) => error)
        {

        }

        public Errors Validate(T target)
        {
            var errors = new Errors();
            if (!TestCase(target))
            {
                errors.Add(ErrorBuilder(target));
            }
            else
            {
                if (ChildCases != null)
                {
                    foreach (var childCase in ChildCases)
                    {
                        errors.AddRange(childCase.Validate(target));
                    }
                }
            }

            return errors;
        }
    }
}
