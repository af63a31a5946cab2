namespace IxdaRex.DataMaintainer
{
    /// <summary>
    /// A value together with the errors met while producing it.
    /// </summary>
    public class Result<T>
    {
        public T Value { get; set; }
        public Errors Errors { get; } = new Errors();

        public Result(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Copies this result's errors into target and returns the value.
        /// </summary>
        public T SendErrorsTo(Errors target)
        {
            target.AddRange(Errors);
            return Value;
        }

        public static explicit operator T(Result<T> result) => result.Value;
    }
}
