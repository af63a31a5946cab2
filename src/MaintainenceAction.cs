/*
 * Holds the actions that --Action accepts; the parser matches their names in any case.
 */
namespace IxdaRex.DataMaintainer
{
    public enum MaintainenceAction
    {
        Delete,
        Shrink
    }
}
