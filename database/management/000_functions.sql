-- Functions of the management database: the row version that the ApplicationError trigger sets
-- (as in database/company/000_functions.sql). Loaded first by database/setup.sh.

-- NEWROWVERSION(): the next row version, 8 bytes big-endian like SQL Server's timestamp/rowversion.
CREATE SEQUENCE RowVersion;
CREATE FUNCTION NEWROWVERSION() RETURNS BINARY(8) NOT DETERMINISTIC RETURN UNHEX(LPAD(HEX(NEXTVAL(RowVersion)), 16, '0'));
