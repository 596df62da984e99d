-- The project database (SQLite), with the tables and columns that the import names.
CREATE TABLE Project (
    ProjectID INTEGER PRIMARY KEY,
    Project TEXT
);

-- Types compare without regard to case, as on SQL Server.
CREATE TABLE ProjectIdentifierType (
    Type TEXT COLLATE NOCASE PRIMARY KEY
);

CREATE TABLE ProjectIdentifier (
    ProjectID INTEGER NOT NULL,
    Identifier TEXT NOT NULL,
    Type TEXT,
    PRIMARY KEY (ProjectID, Identifier)
);

CREATE TABLE ProjectDescriptor (
    ProjectID INTEGER NOT NULL,
    Language TEXT,
    ElementID INTEGER,
    Content TEXT NOT NULL,
    ContentURI TEXT,
    PRIMARY KEY (ProjectID, Content)
);

CREATE TABLE ProjectLicense (
    ProjectID INTEGER PRIMARY KEY,
    LicenseHolder TEXT,
    LicenseHolderAgentURI TEXT,
    IPRHolder TEXT,
    IPRHolderAgentURI TEXT
);

CREATE TABLE Setting (
    SettingID INTEGER PRIMARY KEY AUTOINCREMENT,
    DisplayText TEXT,
    ParentSettingID INTEGER
);

CREATE TABLE ProjectSetting (
    ProjectID INTEGER NOT NULL,
    SettingID INTEGER NOT NULL,
    Value TEXT
);

CREATE TABLE ProjectAgent (
    ProjectAgentID INTEGER PRIMARY KEY AUTOINCREMENT,
    ProjectID INTEGER NOT NULL,
    AgentName TEXT,
    AgentURI TEXT,
    AgentType TEXT,
    AgentSequence INTEGER
);

CREATE TABLE ProjectAgentRole_Enum (
    Code TEXT PRIMARY KEY,
    DisplayText TEXT
);

CREATE TABLE ProjectAgentRole (
    ProjectID INTEGER NOT NULL,
    AgentName TEXT NOT NULL,
    AgentURI TEXT NOT NULL,
    AgentRole TEXT NOT NULL,
    ProjectAgentID INTEGER,
    PRIMARY KEY (ProjectID, AgentName, AgentURI, AgentRole)
);
