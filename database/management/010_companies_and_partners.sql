-- Companies (one row per company database) and partners of the management database, written from
-- the NHibernate mappings of the DataLayer's ManagementRepository/PromotionalOfficeModel.cs and the SQL of the DataLayer
-- GetCompanyConnectionString and DatabaseConnectionProvider. Guids are CHAR(36).
CREATE TABLE PromotionalOfficeDatabase (
    PromotionalOfficeDatabaseId BIGINT AUTO_INCREMENT PRIMARY KEY,
    CompanyName VARCHAR(255) NOT NULL UNIQUE,
    CompanyAccountDisabled BOOLEAN NOT NULL DEFAULT FALSE,
    DatabaseServer VARCHAR(255) NOT NULL,
    DatabaseName VARCHAR(255) NOT NULL,
    DatabaseIdentifier CHAR(36) NOT NULL UNIQUE,
    Rightsmanagement BIGINT NOT NULL DEFAULT 0,
    RealCompanyName VARCHAR(255) NULL
);

CREATE TABLE BeldelinPartner (
    BeldelinPartnerId BIGINT AUTO_INCREMENT PRIMARY KEY,
    PartnerName VARCHAR(100) NOT NULL UNIQUE,
    PartnerUID CHAR(36) NOT NULL,
    Password VARCHAR(50) NOT NULL
);

CREATE TABLE BeldelinPartner_PromotionalOfficeDatabase (
    BeldelinPartnerId BIGINT NOT NULL REFERENCES BeldelinPartner (BeldelinPartnerId),
    PromotionalOfficeDatabaseId BIGINT NOT NULL REFERENCES PromotionalOfficeDatabase (PromotionalOfficeDatabaseId),
    PRIMARY KEY (BeldelinPartnerId, PromotionalOfficeDatabaseId)
);
