-- Stand-in for the data file (sessions.ppdata) that the measurement application writes; that
-- application is not part of this project. Make a file from it with:
--   sqlite3 sessions.ppdata < stubs/sessions.sql
-- The six tables that DatabaseSchemaValidator checks, with its column names and declared types, and
-- the two more that DeleteDataOlderThan deletes from. Session 1 is 60 days old, session 2 one day;
-- times are Unix seconds, computed when the file is made.
CREATE TABLE Sessions (ID INTEGER PRIMARY KEY);
CREATE TABLE SessionAggregateCaches (ID INTEGER PRIMARY KEY, SessionID INTEGER);
CREATE TABLE SampleSets (Id INTEGER PRIMARY KEY, Session INTEGER, Route INTEGER, DateTime DATETIME, Latencies BLOB);
CREATE TABLE Routes (Id INTEGER PRIMARY KEY, Session INTEGER, Popularity INTEGER, RouteID INTEGER);
CREATE TABLE RouteHosts (Route INTEGER, Host INTEGER, Hop INTEGER);
CREATE TABLE Hosts (Id INTEGER PRIMARY KEY, Session INTEGER, IP TEXT, DNS TEXT, Description TEXT, HostID INTEGER, UpdateNumber INTEGER);
CREATE TABLE AggregateSampleSets (ID INTEGER PRIMARY KEY, Timestamp INTEGER, SessionAggregateCacheID INTEGER);
CREATE TABLE AggregateDataPoints (ID INTEGER PRIMARY KEY, LatencyAverage REAL, LatencyMinimum REAL, LatencyMaximum REAL, SentCount INTEGER, LostCount INTEGER, HasStartStop INTEGER, HasNonParticipating INTEGER, Jitter REAL, HostDbID INTEGER, AggregateSampleSetID INTEGER);

INSERT INTO Sessions (ID) VALUES (1), (2);
INSERT INTO Routes (Id, Session, Popularity, RouteID) VALUES (1, 1, 1, 1), (2, 2, 1, 1);
INSERT INTO Hosts (Id, Session, IP, DNS, Description, HostID, UpdateNumber) VALUES
    (1, 1, '127.0.0.1', 'gateway.example', 'Gateway', 1, 0),
    (2, 1, '127.0.0.2', 'target.example', 'Target', 2, 0),
    (3, 2, '127.0.0.2', 'target.example', 'Target', 1, 0);
INSERT INTO RouteHosts (Route, Host, Hop) VALUES (1, 1, 1), (1, 2, 2), (2, 3, 1);
INSERT INTO SampleSets (Id, Session, Route, DateTime, Latencies) VALUES
    (1, 1, 1, CAST(strftime('%s', 'now', '-60 days') AS INTEGER), x'0A0B'),
    (2, 1, 1, CAST(strftime('%s', 'now', '-60 days', '+1 minute') AS INTEGER), x'0C0D'),
    (3, 2, 2, CAST(strftime('%s', 'now', '-1 days') AS INTEGER), x'0A0B'),
    (4, 2, 2, CAST(strftime('%s', 'now', '-1 days', '+1 minute') AS INTEGER), x'0C0D');
INSERT INTO SessionAggregateCaches (ID, SessionID) VALUES (1, 1), (2, 2);
INSERT INTO AggregateSampleSets (ID, Timestamp, SessionAggregateCacheID) VALUES
    (1, CAST(strftime('%s', 'now', '-60 days') AS INTEGER), 1),
    (2, CAST(strftime('%s', 'now', '-1 days') AS INTEGER), 2);
INSERT INTO AggregateDataPoints (ID, LatencyAverage, LatencyMinimum, LatencyMaximum, SentCount, LostCount, HasStartStop, HasNonParticipating, Jitter, HostDbID, AggregateSampleSetID) VALUES
    (1, 12.5, 10.0, 15.0, 10, 0, 0, 0, 1.5, 1, 1),
    (2, 22.5, 20.0, 25.0, 10, 1, 0, 0, 2.5, 2, 1),
    (3, 21.0, 19.0, 23.0, 10, 0, 0, 0, 1.0, 3, 2);
