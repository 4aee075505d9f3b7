-- Tables and procedures that only the server database holds.
CREATE TABLE lanefastagprocess (
  LaneID INT NOT NULL PRIMARY KEY,
  IsDataMove INT
);

CREATE TABLE dtsltableslist (
  DTSLID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ProjectID INT,
  PlazaID INT,
  TableValue INT,
  TablesName VARCHAR(100),
  Description VARCHAR(200),
  TableType VARCHAR(5),
  LaneNo INT,
  TFDStatus INT,
  TableFieldsList TEXT,
  LaneTableQuery TEXT
);

CREATE TABLE dtsltableslist_history (
  ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ProjectID INT,
  PlazaID INT,
  DTSLID INT,
  TableValue INT,
  TablesName VARCHAR(100),
  Description VARCHAR(200),
  TableType VARCHAR(5),
  LaneNo INT,
  TFDStatus INT,
  TableFieldsList TEXT,
  LaneTableQuery TEXT,
  AddedDate DATETIME
);

CREATE TABLE mtable_history (
  ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ProjectID INT,
  PlazaID INT,
  DTSLID INT,
  TableValue INT,
  TablesName VARCHAR(100),
  Description VARCHAR(200),
  TableType VARCHAR(5),
  LaneNo INT,
  TableID INT,
  TableRecordList LONGTEXT,
  Version VARCHAR(20),
  AddedDate DATETIME(6),
  DateTime DATETIME(6)
);

CREATE TABLE LaneDailyPass (
  ProjectID INT,
  PlazaID INT,
  LaneTransactionNumber BIGINT NOT NULL PRIMARY KEY,
  BarcodeData VARCHAR(100),
  OptType INT,
  LaneID INT,
  PlateNumber VARCHAR(20),
  IsValidate INT,
  IssueTime DATETIME,
  ValidateTime DATETIME,
  IsTFD INT NOT NULL DEFAULT 0
);

CREATE TABLE passdata (
  PlazaID INT,
  BarcodeData VARCHAR(100) NOT NULL PRIMARY KEY,
  BarcodeType INT,
  dtValidity VARCHAR(30),
  Direction INT,
  ValidateType INT,
  SychPlazaID VARCHAR(50),
  PlateNumber VARCHAR(20),
  FisrtOut INT,
  SecondIn INT,
  FinalOut INT
);

DELIMITER //
CREATE PROCEDURE USP_Update_Pass_TFD(IN LaneTransactionNumber BIGINT)
BEGIN
  UPDATE LaneDailyPass p SET p.IsTFD = 1 WHERE p.LaneTransactionNumber = LaneTransactionNumber;
END //

CREATE PROCEDURE USP_Insert_Pass_Data(IN PlazaID INT, IN BarcodeData VARCHAR(100), IN BarcodeType INT,
  IN dtValidity VARCHAR(30), IN Direction INT, IN ValidateType INT, IN SychPlazaID VARCHAR(50),
  IN PlateNumber VARCHAR(20), IN FisrtOut INT, IN SecondIn INT, IN FinalOut INT)
BEGIN
  REPLACE INTO passdata (PlazaID, BarcodeData, BarcodeType, dtValidity, Direction, ValidateType, SychPlazaID,
    PlateNumber, FisrtOut, SecondIn, FinalOut)
  VALUES (PlazaID, BarcodeData, BarcodeType, dtValidity, Direction, ValidateType, SychPlazaID,
    PlateNumber, FisrtOut, SecondIn, FinalOut);
END //
DELIMITER ;
