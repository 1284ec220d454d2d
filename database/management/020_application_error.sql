-- Error reports of the clients, written from the Library's ErrorHandling/ApplicationError.cs
-- (procedure ApplicationError_Insert, its parameters and the new row version it hands back).
CREATE TABLE ApplicationError (
    ApplicationErrorId CHAR(36) NOT NULL PRIMARY KEY,
    CompanyId INT NOT NULL,
    Reporter VARCHAR(255) NOT NULL,
    BinaryException LONGBLOB NOT NULL,
    EMail VARCHAR(255) NOT NULL,
    Comment TEXT NOT NULL,
    `Timestamp` BINARY(8) NOT NULL
);

CREATE TRIGGER ApplicationError_RowVersion BEFORE INSERT ON ApplicationError
FOR EACH ROW SET NEW.`Timestamp` = NEWROWVERSION();

DELIMITER //
CREATE PROCEDURE ApplicationError_Insert(IN ApplicationErrorId CHAR(36), IN CompanyId INT, IN Reporter VARCHAR(255),
    IN BinaryException LONGBLOB, IN EMail VARCHAR(255), IN Comment TEXT, OUT newTimestamp BINARY(8))
BEGIN
    INSERT INTO ApplicationError (ApplicationErrorId, CompanyId, Reporter, BinaryException, EMail, Comment)
    VALUES (ApplicationErrorId, CompanyId, Reporter, BinaryException, EMail, Comment);
    SET newTimestamp = (SELECT e.`Timestamp` FROM ApplicationError e WHERE e.ApplicationErrorId = ApplicationErrorId);
END//
DELIMITER ;
