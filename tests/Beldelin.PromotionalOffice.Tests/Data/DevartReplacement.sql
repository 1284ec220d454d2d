-- Test-only schema for DataLayer/DevartReplacementTests: a tiny table and a procedure with an
-- output parameter and two result sets, loaded by database/setup.sh into the company database.
CREATE TABLE DevartTestItem (
    DevartTestItemId BIGINT AUTO_INCREMENT PRIMARY KEY,
    Name VARCHAR(100) NOT NULL
);

DELIMITER //
CREATE PROCEDURE DevartTestItem_Find(IN Prefix VARCHAR(100), OUT Found INT)
BEGIN
    SET Found = (SELECT COUNT(*) FROM DevartTestItem WHERE Name LIKE CONCAT(Prefix, '%'));
    SELECT DevartTestItemId, Name FROM DevartTestItem WHERE Name LIKE CONCAT(Prefix, '%') ORDER BY DevartTestItemId;
    SELECT Found AS FoundAgain;
END//
DELIMITER ;
