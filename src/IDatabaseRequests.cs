/*
 * Declares the vacuum and old-data delete operations, each reporting success as a bool.
 */
using System;

namespace IxdaRex.DataMaintainer
{
    public interface IDatabaseRequests
    {
        bool VacuumDatabase();
        bool DeleteDataOlderThan(DateTime oldestAllowedDateTime);
    }
}
