-- Procedures of a lane or plaza database; parameter names as MySqlHelper sends them.
DELIMITER //
CREATE PROCEDURE USP_Insert_Plaza_Data(IN PlazaID INT, IN ProjectID INT, IN PlazaCode VARCHAR(50),
  IN Description VARCHAR(200), IN ShortDescription VARCHAR(100), IN PlazaName VARCHAR(100),
  IN FromDist VARCHAR(100), IN ToDist VARCHAR(100), IN PlazaAddress VARCHAR(200), IN ServerIPAddress VARCHAR(50),
  IN Address VARCHAR(200), IN Phone VARCHAR(50), IN TotalLanes INT, IN TotalUPLanes INT, IN TotalDownLanes INT,
  IN Latitude DECIMAL(12,8), IN Longitude DECIMAL(12,8), IN GeoCode VARCHAR(50), IN AgencyCode VARCHAR(50),
  IN PlazaLoc VARCHAR(100), IN IsVartual INT, IN IsSource INT, IN PlazaType VARCHAR(50), IN PlazaUnder VARCHAR(100),
  IN PlazaChaniesNo VARCHAR(50), IN PlazaOwner VARCHAR(100), IN OSIID INT, IN SIPCBPosition INT, IN OSIPlazaID INT,
  IN PlazaOrder INT, IN Distance DECIMAL(10,2), IN PlazaDirection INT, IN PlazaAPIPath VARCHAR(200),
  IN ReceiptLogo LONGBLOB, IN CPlazaID INT, IN Active INT, IN AddedBy INT, IN AddedDate DATETIME, IN isApproved INT,
  IN ApprovedDate DATETIME, IN ApprovedBy INT, IN ModifyBy INT, IN ModifyDate DATETIME)
BEGIN
  INSERT INTO mplazas (PlazaID, ProjectID, PlazaCode, Description, ShortDescription, PlazaName, FromDist, ToDist,
    PlazaAddress, ServerIPAddress, Address, Phone, TotalLanes, TotalUPLanes, TotalDownLanes, Latitude, Longitude,
    GeoCode, AgencyCode, PlazaLoc, IsVartual, IsSource, PlazaType, PlazaUnder, PlazaChaniesNo, PlazaOwner, OSIID,
    SIPCBPosition, OSIPlazaID, PlazaOrder, Distance, PlazaDirection, PlazaAPIPath, ReceiptLogo, CPlazaID, Active,
    AddedBy, AddedDate, isApproved, ApprovedDate, ApprovedBy, ModifyBy, ModifyDate)
  VALUES (PlazaID, ProjectID, PlazaCode, Description, ShortDescription, PlazaName, FromDist, ToDist,
    PlazaAddress, ServerIPAddress, Address, Phone, TotalLanes, TotalUPLanes, TotalDownLanes, Latitude, Longitude,
    GeoCode, AgencyCode, PlazaLoc, IsVartual, IsSource, PlazaType, PlazaUnder, PlazaChaniesNo, PlazaOwner, OSIID,
    SIPCBPosition, OSIPlazaID, PlazaOrder, Distance, PlazaDirection, PlazaAPIPath, ReceiptLogo, CPlazaID, Active,
    AddedBy, AddedDate, isApproved, ApprovedDate, ApprovedBy, ModifyBy, ModifyDate);
END //

CREATE PROCEDURE USP_Insert_SubClass_Data(IN SubClassID INT, IN ClassID INT, IN Description VARCHAR(200),
  IN ShortDescription VARCHAR(100), IN MaxWeight INT, IN ImageName LONGBLOB, IN IsOverloaded INT,
  IN VehicleHeight DECIMAL(10,2), IN VehicleAxle INT, IN SubClassOrder INT, IN Active INT, IN AddedBy INT,
  IN AddedDate DATETIME, IN isApproved INT, IN ApprovedDate DATETIME, IN ApprovedBy INT, IN ModifyBy INT,
  IN ModifyDate DATETIME, IN ShortcutKey VARCHAR(20), IN IsExempted INT, IN NextOverloadClassID INT,
  IN IsfareRequired INT)
BEGIN
  INSERT INTO mclassessub (SubClassID, ClassID, Description, ShortDescription, MaxWeight, ImageName, IsOverloaded,
    VehicleHeight, VehicleAxle, SubClassOrder, Active, AddedBy, AddedDate, isApproved, ApprovedDate, ApprovedBy,
    ModifyBy, ModifyDate, ShortcutKey, IsExempted, IsfareRequired, NextOverloadClassID)
  VALUES (SubClassID, ClassID, Description, ShortDescription, MaxWeight, ImageName, IsOverloaded,
    VehicleHeight, VehicleAxle, SubClassOrder, Active, AddedBy, AddedDate, isApproved, ApprovedDate, ApprovedBy,
    ModifyBy, ModifyDate, ShortcutKey, IsExempted, IsfareRequired, NextOverloadClassID);
END //

CREATE PROCEDURE USP_Insert_Shift_Data(IN ShiftID INT, IN ShiftsType VARCHAR(50), IN ShiftsStartTime VARCHAR(20),
  IN ShiftsEndTime VARCHAR(20), IN ShiftsDescription VARCHAR(200), IN Active INT, IN AddedBy INT,
  IN AddedDate DATETIME, IN isApproved INT, IN ApprovedDate DATETIME, IN ApprovedBy INT, IN ModifyBy INT,
  IN ModifyDate DATETIME)
BEGIN
  INSERT INTO moperationshift (ShiftID, ShiftsType, ShiftsStartTime, ShiftsEndTime, ShiftsDescription, Active,
    AddedBy, AddedDate, isApproved, ApprovedDate, ApprovedBy, ModifyBy, ModifyDate)
  VALUES (ShiftID, ShiftsType, ShiftsStartTime, ShiftsEndTime, ShiftsDescription, Active,
    AddedBy, AddedDate, isApproved, ApprovedDate, ApprovedBy, ModifyBy, ModifyDate);
END //
DELIMITER ;
