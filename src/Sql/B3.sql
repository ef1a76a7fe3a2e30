-- B3 schema: the central database and agencies of agency_type 1.
-- Only the tables and columns that the queries in src/ read and write.

CREATE TABLE offices (
    code        INT NOT NULL PRIMARY KEY,
    comp_name   VARCHAR(100)
);

CREATE TABLE employees (
    code        INT NOT NULL PRIMARY KEY,
    name        VARCHAR(50)
);

CREATE TABLE customers (
    code            INT NOT NULL PRIMARY KEY,
    code1           VARCHAR(20),
    ocode           INT,
    comp_name       VARCHAR(100),
    comp_alias      VARCHAR(100),
    comp_sn         VARCHAR(20),
    ceo_name        VARCHAR(50),
    charge_code     INT,
    zipcode         VARCHAR(10),
    addr_m          VARCHAR(200),
    addr_d          VARCHAR(200),
    headofferyn     INT,
    biztype         INT,
    hills_channel   INT
);

CREATE TABLE product_m (
    code    INT NOT NULL PRIMARY KEY,
    code2   VARCHAR(50),
    norm    VARCHAR(50),
    unit    VARCHAR(20)
);

CREATE TABLE sale_m (
    midx        INT NOT NULL PRIMARY KEY,
    dealdate    DATE,
    ccode       INT,
    ocode       INT
);

CREATE TABLE sale_d (
    midx    INT NOT NULL,
    seq     INT NOT NULL,
    pcode   INT,
    qty     DECIMAL(15,3),
    tot_amt DECIMAL(15,2),
    PRIMARY KEY (midx, seq)
);

CREATE TABLE stock_current (
    ocode   INT NOT NULL,
    pcode   INT NOT NULL,
    qty     DECIMAL(15,3)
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

CREATE TABLE cust_base (
    yyyymm  INT NOT NULL
);
