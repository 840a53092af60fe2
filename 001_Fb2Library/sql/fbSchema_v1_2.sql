/* Fb2Library library schema 1.2.1 for Firebird (dialect 3): the tables the program's mappings and SQL name on
   the way to create, open, log in and upgrade a library. Later changes come as migrations (SCHEMAINFO). */

CREATE TABLE DbHeader (
    DatabaseId     VARCHAR(40),
    DatabaseName   VARCHAR(252),
    SchemaVersion  VARCHAR(15),
    NamingPattern  VARCHAR(252),
    MountPoint     VARCHAR(4096),
    WorkMode       INTEGER DEFAULT 0 NOT NULL,
    Description    VARCHAR(4096),
    "LIMIT"        INTEGER DEFAULT 0 NOT NULL,
    ObjectCount    BIGINT DEFAULT 0 NOT NULL,
    Options        BIGINT DEFAULT 0 NOT NULL,
    Deleted        INTEGER DEFAULT 0 NOT NULL,
    Cover          BIGINT DEFAULT 0 NOT NULL
);

/* DatabaseInfo reads and writes the header row under this name; its Version is the header's SchemaVersion. */
CREATE VIEW Database (DatabaseId, DatabaseName, Version, NamingPattern, MountPoint, WorkMode, Description, "LIMIT",
    ObjectCount, Options, Deleted, Cover)
AS SELECT DatabaseId, DatabaseName, SchemaVersion, NamingPattern, MountPoint, WorkMode, Description, "LIMIT",
    ObjectCount, Options, Deleted, Cover FROM DbHeader;

CREATE TABLE SCHEMAINFO (
    Prefix   VARCHAR(15) NOT NULL,
    Version  INTEGER NOT NULL,
    CONSTRAINT PK_SCHEMAINFO PRIMARY KEY (Prefix)
);

CREATE GENERATOR GEN_USERS_ID;

CREATE TABLE USERS (
    UserId       INTEGER NOT NULL,
    UserName     VARCHAR(64) NOT NULL,
    UserPass     VARCHAR(64),
    HasPassword  SMALLINT DEFAULT 0 NOT NULL,
    Name         VARCHAR(252),
    IsOwner      SMALLINT DEFAULT 0 NOT NULL,
    CanEdit      SMALLINT DEFAULT 0 NOT NULL,
    CONSTRAINT PK_USERS PRIMARY KEY (UserId),
    CONSTRAINT UNQ_USERS_NAME UNIQUE (UserName)
);

SET TERM ^ ;
CREATE TRIGGER USERS_BI FOR USERS ACTIVE BEFORE INSERT POSITION 0 AS
BEGIN
  IF (NEW.UserId IS NULL) THEN NEW.UserId = GEN_ID(GEN_USERS_ID, 1);
END^
SET TERM ; ^

CREATE TABLE Collections (
    DatabaseId    VARCHAR(40),
    CollectionId  VARCHAR(40),
    UpdateUrl     VARCHAR(4096),
    Version       VARCHAR(40),
    LastBookId    INTEGER
);

COMMIT;
