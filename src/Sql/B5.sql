-- B5 schema: agencies of any agency_type other than 1.
-- Only the tables and columns that the queries in src/ read and write.

CREATE TABLE office (
    code        VARCHAR(10) NOT NULL PRIMARY KEY,
    compname    VARCHAR(100)
);

CREATE TABLE local_user (
    code    VARCHAR(10) NOT NULL PRIMARY KEY,
    name    VARCHAR(50)
);

CREATE TABLE customer (
    code            VARCHAR(20) NOT NULL PRIMARY KEY,
    ocode           VARCHAR(10),
    compname        VARCHAR(100),
    compalias       VARCHAR(100),
    compsn          VARCHAR(20),
    ceoname         VARCHAR(50),
    charge          VARCHAR(10),
    zipcode         VARCHAR(10),
    addr1           VARCHAR(200),
    addr2           VARCHAR(200),
    headofferyn     INT,
    part            INT,
    hills_channel   INT
);

CREATE TABLE product_m (
    code    VARCHAR(20) NOT NULL PRIMARY KEY,
    code2   VARCHAR(50),
    norm    VARCHAR(50),
    unit    VARCHAR(20)
);

CREATE TABLE sale (
    code        VARCHAR(20) NOT NULL PRIMARY KEY,
    dealdate    DATE,
    ccode       VARCHAR(20),
    ocode       VARCHAR(10),
    pcode       VARCHAR(20),
    qnt         DECIMAL(15,3),
    total       DECIMAL(15,2)
);

CREATE TABLE invn_real (
    ocode   VARCHAR(10) NOT NULL,
    pcode   VARCHAR(20) NOT NULL,
    qnt     DECIMAL(15,3)
);

CREATE TABLE hills_product (
    code            VARCHAR(50) NOT NULL PRIMARY KEY,
    name            VARCHAR(200),
    ordercnt        INT,
    data_created    DATETIME DEFAULT CURRENT_TIMESTAMP,
    data_updated    DATETIME ON UPDATE CURRENT_TIMESTAMP
);

CREATE TABLE options (
    optname     VARCHAR(100) NOT NULL PRIMARY KEY,
    optvalue    VARCHAR(1000)
);
