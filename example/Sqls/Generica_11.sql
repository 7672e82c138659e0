-- Generica database, version 1.1 (SQLite dialect: it runs on stubs/sqlserver.py)
CREATE TABLE Generica (Id integer PRIMARY KEY, Nombre text)
GO
DROP VIEW IF EXISTS VersionBD
GO
CREATE VIEW VersionBD AS SELECT '1.1' AS Version
GO
