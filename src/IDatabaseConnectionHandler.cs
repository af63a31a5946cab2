/*
 * Declares four ways to run an action on a database connection, returning either the gathered
 * Errors or a Result that carries the action's value.
 */
using System;
using System.Data;

namespace IxdaRex.DataMaintainer
{
    public interface IDatabaseConnectionHandler
    {
        Errors WithConnection(Action<IDbConnection> action);
        Result<T> WithConnection<T>(Func<IDbConnection, T> action);
        Result<T> WithConnection<T>(Func<IDbConnection, Result<T>> action);
        Errors WithConnection(Func<IDbConnection, Errors> action);
    }
}
