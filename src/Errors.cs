using System.Collections.Generic;

namespace IxdaRex.DataMaintainer
{
    /// <summary>
    /// The error messages gathered by a validation or a database call; empty when all went well.
    /// </summary>
    public class Errors : List<string>
    {
    }
}
