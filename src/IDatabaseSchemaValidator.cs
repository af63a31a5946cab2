/*
 * Declares the schema check; Program stops whenever its Result value is false.
 */
namespace IxdaRex.DataMaintainer
{
    public interface IDatabaseSchemaValidator
    {
        Result<bool> CheckDatabaseSchema();
    }
}
