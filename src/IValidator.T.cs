/*
 * Declares validation of a target into an Errors list, which Program prints and treats as failure
 * if it has any entry.
 */
namespace IxdaRex.DataMaintainer
{
    public interface IValidator<T>
    {
        Errors Validate(T target);
    }
}
