-- Schema and stored procedures of the device database (MariaDB), called by src/App_Code/service/ws_mobile.cs
-- through the SQL Server stand-in. Tables are kept when the script is loaded again; views and procedures are re-created.
-- Centres and users are entered by the site's administrator.

CREATE TABLE IF NOT EXISTS centres (
    CenterCd VARCHAR(50) NOT NULL PRIMARY KEY,
    CenterNm VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS users (
    UserID VARCHAR(50) NOT NULL PRIMARY KEY,
    AccessPW VARCHAR(50) NOT NULL,
    CenterCd VARCHAR(50) NOT NULL,
    UserImg VARCHAR(500) NOT NULL DEFAULT '',
    PushID TEXT NULL
);

-- TempBojung: temperature correction added to each reading; a NULL limit bounds nothing.
CREATE TABLE IF NOT EXISTS HaccpDivce (
    DiviceSEQ INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    DiviceMac VARCHAR(50) NOT NULL UNIQUE,
    DiviceNm VARCHAR(100) NOT NULL DEFAULT '',
    CenterCd VARCHAR(50) NULL,
    TempBojung DECIMAL(5,1) NOT NULL DEFAULT 0,
    TempMin DECIMAL(5,1) NULL,
    TempMax DECIMAL(5,1) NULL,
    HumeMin DECIMAL(5,1) NULL,
    HumeMax DECIMAL(5,1) NULL
);

CREATE TABLE IF NOT EXISTS HaccpTH (
    THSEQ BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    DiviceMac VARCHAR(50) NOT NULL,
    TempData DECIMAL(5,1) NULL,
    HumeData DECIMAL(5,1) NULL,
    InsertDT DATETIME NOT NULL,
    INDEX (DiviceMac, InsertDT)
);

-- Every device with each of its readings (one row with no reading for a device that has none).
CREATE OR REPLACE VIEW HaccpTHList AS
SELECT d.DiviceSEQ, d.CenterCd, t.THSEQ, d.DiviceNm AS DiviceNM, d.DiviceMac, t.TempData AS Divicetemp, t.HumeData AS DiviceHume, t.InsertDT,
       CASE WHEN t.TempData < d.TempMin OR t.TempData > d.TempMax THEN '1' ELSE '0' END AS TempStats,
       CASE WHEN t.HumeData < d.HumeMin OR t.HumeData > d.HumeMax THEN '1' ELSE '0' END AS HumeStats
FROM HaccpDivce d LEFT JOIN HaccpTH t ON t.DiviceMac = d.DiviceMac;

DELIMITER //

CREATE OR REPLACE PROCEDURE SP_HaccpDivce_I(IN p_DiviceMac TEXT, IN p_DiviceNm TEXT)
BEGIN
    INSERT INTO HaccpDivce (DiviceMac, DiviceNm) VALUES (p_DiviceMac, p_DiviceNm)
    ON DUPLICATE KEY UPDATE DiviceNm = VALUES(DiviceNm);
END //

CREATE OR REPLACE PROCEDURE SP_HaccpDivce_R()
BEGIN
    SELECT DiviceSEQ, DiviceMac, DiviceNm, CenterCd, TempBojung FROM HaccpDivce ORDER BY DiviceSEQ;
END //

CREATE OR REPLACE PROCEDURE SP_HaccpDivce_U(IN p_DiviceSEQ VARCHAR(50), IN p_TempBojung VARCHAR(50))
BEGIN
    UPDATE HaccpDivce SET TempBojung = p_TempBojung WHERE DiviceSEQ = p_DiviceSEQ;
    SELECT DiviceSEQ, DiviceMac, DiviceNm, CenterCd, TempBojung FROM HaccpDivce WHERE DiviceSEQ = p_DiviceSEQ;
END //

CREATE OR REPLACE PROCEDURE SP_HaccpTH_I(IN p_DiviceMac TEXT, IN p_TempData VARCHAR(10), IN p_HumeData VARCHAR(10))
BEGIN
    INSERT INTO HaccpTH (DiviceMac, TempData, HumeData, InsertDT)
    VALUES (p_DiviceMac,
            CAST(p_TempData AS DECIMAL(5,1)) + IFNULL((SELECT TempBojung FROM HaccpDivce WHERE DiviceMac = p_DiviceMac), 0),
            p_HumeData, NOW());
END //

CREATE OR REPLACE PROCEDURE SP_HaccpTH_I3(IN p_DiviceMac TEXT, IN p_TempData VARCHAR(10), IN p_HumeData VARCHAR(10))
BEGIN
    CALL SP_HaccpTH_I(p_DiviceMac, p_TempData, p_HumeData);
    SELECT DiviceMac, TempData, HumeData, InsertDT FROM HaccpTH WHERE THSEQ = LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE P_CS_LoginUser(IN p_UserID VARCHAR(50), IN p_AccessPW VARCHAR(50))
BEGIN
    SELECT u.UserID, u.CenterCd, c.CenterNm
    FROM users u LEFT JOIN centres c ON c.CenterCd = u.CenterCd
    WHERE u.UserID = p_UserID AND u.AccessPW = p_AccessPW;
END //

CREATE OR REPLACE PROCEDURE P_SP_LoginUser(IN p_UserID VARCHAR(50), IN p_AccessPW VARCHAR(50), IN p_PushID TEXT)
BEGIN
    UPDATE users SET PushID = p_PushID WHERE UserID = p_UserID AND AccessPW = p_AccessPW;
    SELECT u.CenterCd, u.UserID, c.CenterNm, u.UserImg
    FROM users u LEFT JOIN centres c ON c.CenterCd = u.CenterCd
    WHERE u.UserID = p_UserID AND u.AccessPW = p_AccessPW;
END //

-- Each device of the centre with its latest reading.
CREATE OR REPLACE PROCEDURE P_SP_THList_R(IN p_CenterCd VARCHAR(50))
BEGIN
    SELECT DiviceNM, DiviceMac, Divicetemp, DiviceHume, InsertDT, TempStats, HumeStats
    FROM HaccpTHList v
    WHERE v.CenterCd = p_CenterCd AND v.THSEQ <=> (SELECT MAX(THSEQ) FROM HaccpTH WHERE DiviceMac = v.DiviceMac)
    ORDER BY v.DiviceSEQ;
END //

CREATE OR REPLACE PROCEDURE P_CS_THList(IN p_CenterCd VARCHAR(50))
BEGIN
    CALL P_SP_THList_R(p_CenterCd);
END //

CREATE OR REPLACE PROCEDURE P_SP_C000000020()
BEGIN
    CALL P_SP_THList_R('C000000020');
END //

CREATE OR REPLACE PROCEDURE P_SP_THListSub_R(IN p_CenterCd VARCHAR(50), IN p_divicemac TEXT)
BEGIN
    SELECT DiviceNM, DiviceMac, Divicetemp, DiviceHume, InsertDT, TempStats, HumeStats
    FROM HaccpTHList
    WHERE CenterCd = p_CenterCd AND DiviceMac = p_divicemac AND THSEQ IS NOT NULL
    ORDER BY THSEQ DESC;
END //

-- strdiv 'D': a row a day, 'H': a row an hour, else a row a reading.
CREATE OR REPLACE PROCEDURE P_CS_THListSub(IN p_DiviceMac VARCHAR(50), IN p_fromdt VARCHAR(50), IN p_todt VARCHAR(50), IN p_strdiv VARCHAR(50))
BEGIN
    DECLARE fmt VARCHAR(20) DEFAULT CASE p_strdiv WHEN 'D' THEN '%Y-%m-%d' WHEN 'H' THEN '%Y-%m-%d %H:00' ELSE '%Y-%m-%d %H:%i:%s' END;
    SELECT DATE_FORMAT(InsertDT, fmt) AS InsertDT, ROUND(AVG(TempData), 1) AS Divicetemp, ROUND(AVG(HumeData), 1) AS DiviceHume
    FROM HaccpTH
    WHERE DiviceMac = p_DiviceMac AND InsertDT >= DATE(p_fromdt) AND InsertDT < DATE(p_todt) + INTERVAL 1 DAY
    GROUP BY DATE_FORMAT(InsertDT, fmt), IF(p_strdiv IN ('D', 'H'), 0, THSEQ)
    ORDER BY MIN(THSEQ);
END //

CREATE OR REPLACE PROCEDURE P_CS_TotalList(IN p_fromdt VARCHAR(50), IN p_todt VARCHAR(50), IN p_CenterCd VARCHAR(50))
BEGIN
    SELECT d.DiviceNm, d.DiviceMac, COUNT(t.THSEQ) AS Cnt,
           MIN(t.TempData) AS MinTemp, MAX(t.TempData) AS MaxTemp, ROUND(AVG(t.TempData), 1) AS AvgTemp,
           MIN(t.HumeData) AS MinHume, MAX(t.HumeData) AS MaxHume, ROUND(AVG(t.HumeData), 1) AS AvgHume
    FROM HaccpDivce d
    LEFT JOIN HaccpTH t ON t.DiviceMac = d.DiviceMac AND t.InsertDT >= DATE(p_fromdt) AND t.InsertDT < DATE(p_todt) + INTERVAL 1 DAY
    WHERE d.CenterCd = p_CenterCd
    GROUP BY d.DiviceSEQ, d.DiviceNm, d.DiviceMac
    ORDER BY d.DiviceSEQ;
END //

DELIMITER ;
