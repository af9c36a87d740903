-- Tables of the pattern storage (PatternBuilder.Storage.MsSqlStorage), SQL Server.
CREATE TABLE Regexp (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    Name nvarchar(255) NULL,
    Expression nvarchar(max) NOT NULL,
    ProjectId uniqueidentifier NULL,
    UseForMatch bit NOT NULL DEFAULT 0
);

CREATE TABLE RegexpItemRelations (
    Id uniqueidentifier NOT NULL PRIMARY KEY,
    ParentId uniqueidentifier NOT NULL,
    ChildId uniqueidentifier NOT NULL,
    Position int NOT NULL DEFAULT 0
);
