-- Functions of the company database that stand in for T-SQL built-ins, so the T-SQL the code sends
-- (through the Devart replacement in stubs/Devart.Data.SqlServer) and the procedures keep their calls.
-- Loaded first by database/setup.sh.

-- GETDATE(): the current date and time.
CREATE FUNCTION GETDATE() RETURNS DATETIME NOT DETERMINISTIC RETURN NOW();

-- INT32(n): n as an INT, the type T-SQL's COUNT() has (the replacement wraps COUNT in it).
CREATE FUNCTION INT32(n BIGINT) RETURNS INT DETERMINISTIC RETURN n;

-- NEWROWVERSION(): the next row version, 8 bytes big-endian like SQL Server's timestamp/rowversion;
-- tables keep it in a BINARY(8) column, set by their triggers on insert and update.
CREATE SEQUENCE RowVersion;
CREATE FUNCTION NEWROWVERSION() RETURNS BINARY(8) NOT DETERMINISTIC RETURN UNHEX(LPAD(HEX(NEXTVAL(RowVersion)), 16, '0'));

-- IDENT_CURRENT('Table'): the identity the code's batches read right after their insert on the same
-- connection (Currency, Discount, stock receipts, ...).
CREATE OR REPLACE FUNCTION IDENT_CURRENT(TableName VARCHAR(128)) RETURNS BIGINT NOT DETERMINISTIC RETURN LAST_INSERT_ID();
