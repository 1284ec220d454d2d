-- Core tables of the company database that login and identity read (CheckLoginCommand,
-- PromotionalOfficeIdentity and PromotionalOfficeServiceBusIdentity through CslaUserPersister, User,
-- LoadLicenseCommand/SaveLicenseCommand), with the first data an installation leaves: the company's
-- administrator "admin" (password "admin", hashed as PasswordUtil.ComputeHash does: Base64 of
-- SHA256(password + salt) followed by the salt), the "Support" system account the service bus
-- identity acts as (no password: it cannot log in) and the administrators' system role.
-- No licence row: a licence comes signed from the vendor, so login stays refused until one is saved.
-- Re-runnable.

CREATE TABLE IF NOT EXISTS `User` (
    UserId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserIdentifier CHAR(36) NOT NULL DEFAULT (UUID()),
    LoginName NVARCHAR(20) NOT NULL,
    PasswordHashWithSalt NVARCHAR(255) NULL,
    LoginAllowed BOOLEAN NOT NULL DEFAULT 0,
    LastLogin DATETIME NULL,
    IsSystemAccount BOOLEAN NOT NULL DEFAULT 0,
    IsAgent BOOLEAN NOT NULL DEFAULT 0,
    FirstName NVARCHAR(100) NULL,
    LastName NVARCHAR(100) NULL,
    ShortName NVARCHAR(20) NULL,
    `Language` VARCHAR(10) NOT NULL DEFAULT 'de',
    EmailAddress NVARCHAR(255) NULL,
    EmailValidationCode CHAR(36) NULL,
    EmailAddressValidated BOOLEAN NOT NULL DEFAULT 0,
    TurnoverTarget DECIMAL(19,4) NOT NULL DEFAULT 0,
    PremiumAllowed BOOLEAN NOT NULL DEFAULT 0,
    PremiumRate DECIMAL(19,4) NOT NULL DEFAULT 0,
    IsBase BOOLEAN NOT NULL DEFAULT 0,
    BaseId BIGINT NULL,
    fax NVARCHAR(50) NULL,
    tel NVARCHAR(50) NULL,
    SelfDefined1 NVARCHAR(255) NULL,
    SelfDefined2 NVARCHAR(255) NULL,
    SelfDefined3 NVARCHAR(255) NULL,
    SelfDefined4 NVARCHAR(255) NULL,
    SelfDefined5 NVARCHAR(255) NULL,
    UpdateTime DATETIME NULL,
    `Timestamp` BINARY(8) NULL,
    UNIQUE KEY UX_User_LoginName (LoginName),
    UNIQUE KEY UX_User_UserIdentifier (UserIdentifier)
);

CREATE OR REPLACE TRIGGER User_Insert BEFORE INSERT ON `User` FOR EACH ROW SET NEW.`Timestamp` = NEWROWVERSION();
CREATE OR REPLACE TRIGGER User_Update BEFORE UPDATE ON `User` FOR EACH ROW SET NEW.`Timestamp` = NEWROWVERSION();

CREATE TABLE IF NOT EXISTS Roles (
    RoleId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    RoleName NVARCHAR(100) NOT NULL,
    RoleGuid CHAR(36) NOT NULL,
    IsSystemRole BOOLEAN NOT NULL DEFAULT 0,
    UNIQUE KEY UX_Roles_RoleGuid (RoleGuid)
);

CREATE TABLE IF NOT EXISTS UserRoles (
    UserId BIGINT NOT NULL,
    RoleId INT NOT NULL,
    PRIMARY KEY (UserId, RoleId),
    FOREIGN KEY (UserId) REFERENCES `User` (UserId),
    FOREIGN KEY (RoleId) REFERENCES Roles (RoleId)
);

CREATE TABLE IF NOT EXISTS PromotionalOfficeLicense (
    PromotionalOfficeLicenseId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    LicenseData VARBINARY(8000) NOT NULL,
    DateCreated DATETIME NOT NULL,
    DateChanged DATETIME NOT NULL
);

INSERT IGNORE INTO `User` (UserId, LoginName, PasswordHashWithSalt, LoginAllowed, IsSystemAccount, FirstName, LastName, ShortName, `Language`)
VALUES (1, 'admin', 'CtWhnObneY2ZgYWUs7ltTzEDHqaRzu/4eBNVDnH3JfNfOpwh5HsNaA==', 1, 0, 'Administrator', 'Administrator', 'ADM', 'de'),
       (2, 'Support', NULL, 0, 1, 'Support', 'Support', 'SUP', 'de');

INSERT IGNORE INTO Roles (RoleId, RoleName, RoleGuid, IsSystemRole)
VALUES (1, 'Administrators', '0c4d1a52-8a3e-4f0b-9d61-3b2f7e5a9c10', 1);

INSERT IGNORE INTO UserRoles (UserId, RoleId) VALUES (1, 1), (2, 1);
