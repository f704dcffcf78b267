-- Base de datos db_exteriores: las tablas y columnas que lee el SQL de la app y de LibDBAzure.
CREATE TABLE IF NOT EXISTS acc_usuariosOma (
    Usuario VARCHAR(100) NOT NULL,
    eMail VARCHAR(200),
    Clave VARCHAR(100) NOT NULL,
    Status CHAR(1) NOT NULL DEFAULT 'A'
);

CREATE TABLE IF NOT EXISTS in_Medios (
    IDMedio INT NOT NULL PRIMARY KEY,
    Medio VARCHAR(200) NOT NULL
);

CREATE TABLE IF NOT EXISTS in_Censo (
    IDCenso INT NOT NULL PRIMARY KEY,
    IDMedio INT NOT NULL,
    Descripcion VARCHAR(500),
    TipoPublicidad VARCHAR(200)
);

CREATE TABLE IF NOT EXISTS tbl_general (
    id VARCHAR(100) NOT NULL,
    doc LONGTEXT,
    TipoClase VARCHAR(100),
    Stamp DATETIME
);

CREATE TABLE IF NOT EXISTS tbl_general_versiones (
    id VARCHAR(100) NOT NULL,
    doc LONGTEXT,
    TipoClase VARCHAR(100),
    Stamp DATETIME
);
