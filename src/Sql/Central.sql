-- Tables of the central database only, loaded after B3.sql.

CREATE TABLE agency_list (
    code                INT NOT NULL PRIMARY KEY,
    agency_id           VARCHAR(20),
    agency_name         VARCHAR(100),
    agency_cust_arias   VARCHAR(20),
    agency_name_sale    VARCHAR(100),
    agency_name_stock   VARCHAR(100),
    agency_name_cust    VARCHAR(100),
    agency_dbip         VARCHAR(50),
    agency_dbname       VARCHAR(50),
    agency_type         INT,
    use_yn              INT,
    data_created        DATETIME DEFAULT CURRENT_TIMESTAMP,
    prodsync_date       DATETIME
);

CREATE TABLE hills_trans_det (
    midx        INT NOT NULL,
    agency_name VARCHAR(100),
    exceltype   INT,
    succyn      INT,
    falsemsg    VARCHAR(200)
);
