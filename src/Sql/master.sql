-- Master tables held by the server database and by every lane or plaza database.
CREATE TABLE mplazas (
  PlazaID INT NOT NULL PRIMARY KEY,
  ProjectID INT,
  PlazaCode VARCHAR(50),
  Description VARCHAR(200),
  ShortDescription VARCHAR(100),
  PlazaName VARCHAR(100),
  FromDist VARCHAR(100),
  ToDist VARCHAR(100),
  PlazaAddress VARCHAR(200),
  ServerIPAddress VARCHAR(50),
  Address VARCHAR(200),
  Phone VARCHAR(50),
  TotalLanes INT,
  TotalUPLanes INT,
  TotalDownLanes INT,
  Latitude DECIMAL(12,8),
  Longitude DECIMAL(12,8),
  GeoCode VARCHAR(50),
  AgencyCode VARCHAR(50),
  PlazaLoc VARCHAR(100),
  IsVartual INT,
  IsSource INT,
  PlazaType VARCHAR(50),
  PlazaUnder VARCHAR(100),
  PlazaChaniesNo VARCHAR(50),
  PlazaOwner VARCHAR(100),
  OSIID INT,
  SIPCBPosition INT,
  OSIPlazaID INT,
  PlazaOrder INT,
  Distance DECIMAL(10,2),
  PlazaDirection INT,
  PlazaAPIPath VARCHAR(200),
  ReceiptLogo LONGBLOB,
  CPlazaID INT,
  Active INT,
  AddedBy INT,
  AddedDate DATETIME,
  isApproved INT,
  ApprovedDate DATETIME,
  ApprovedBy INT,
  ModifyBy INT,
  ModifyDate DATETIME
);

CREATE TABLE mclassessub (
  SubClassID INT NOT NULL PRIMARY KEY,
  ClassID INT,
  Description VARCHAR(200),
  ShortDescription VARCHAR(100),
  MaxWeight INT,
  ImageName LONGBLOB,
  IsOverloaded INT,
  VehicleHeight DECIMAL(10,2),
  VehicleAxle INT,
  SubClassOrder INT,
  Active INT,
  AddedBy INT,
  AddedDate DATETIME,
  isApproved INT,
  ApprovedDate DATETIME,
  ApprovedBy INT,
  ModifyBy INT,
  ModifyDate DATETIME,
  ShortcutKey VARCHAR(20),
  IsExempted INT,
  IsfareRequired INT,
  NextOverloadClassID INT
);

CREATE TABLE moperationshift (
  ShiftID INT NOT NULL PRIMARY KEY,
  ShiftsType VARCHAR(50),
  ShiftsStartTime VARCHAR(20),
  ShiftsEndTime VARCHAR(20),
  ShiftsDescription VARCHAR(200),
  Active INT,
  AddedBy INT,
  AddedDate DATETIME,
  isApproved INT,
  ApprovedDate DATETIME,
  ApprovedBy INT,
  ModifyBy INT,
  ModifyDate DATETIME
);

CREATE TABLE MBank (
  BankID INT NOT NULL PRIMARY KEY,
  Description VARCHAR(200),
  Active INT
);

CREATE TABLE mlaneconfiguration (
  TollLaneID INT NOT NULL PRIMARY KEY,
  LaneIP VARCHAR(50),
  LaneDatabaseName VARCHAR(100),
  IsActive INT,
  ShiftCreationNo INT NOT NULL DEFAULT 0
);
