-- Stand-in for the agents database (SQLite): the one table that Agent.MergeAgent reads and writes.
CREATE TABLE Agent (
    AgentID INTEGER PRIMARY KEY AUTOINCREMENT,
    GivenName TEXT,
    InheritedName TEXT,
    AgentType TEXT,
    Email TEXT,
    Address TEXT,
    ProjectID INTEGER
);
