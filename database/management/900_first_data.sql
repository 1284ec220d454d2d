-- First data, as an installer leaves it: one company whose database is this machine's company
-- database (PromotionalOfficeCompany on localhost; the Devart replacement takes the login from its
-- settings), with no purchased modules (Rightsmanagement 0 = CompanyRight.None), and one partner
-- looking after it.
INSERT INTO PromotionalOfficeDatabase (CompanyName, CompanyAccountDisabled, DatabaseServer, DatabaseName, DatabaseIdentifier, Rightsmanagement, RealCompanyName)
VALUES ('demo', FALSE, 'localhost', 'PromotionalOfficeCompany', 'a625d73b-c53f-412e-8b85-fe5582c482a9', 0, 'Demo Company');

INSERT INTO BeldelinPartner (PartnerName, PartnerUID, Password)
VALUES ('partner', '6847c8c7-a962-469d-9bc8-90a61cbf8a35', 'partner');

INSERT INTO BeldelinPartner_PromotionalOfficeDatabase (BeldelinPartnerId, PromotionalOfficeDatabaseId)
SELECT p.BeldelinPartnerId, d.PromotionalOfficeDatabaseId FROM BeldelinPartner p, PromotionalOfficeDatabase d
WHERE p.PartnerName = 'partner' AND d.CompanyName = 'demo';
