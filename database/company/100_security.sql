-- Rights, role-to-action links and workstation registrations of the company database (security
-- jobs): EndUserAction (the actions a role may be granted, read by EndUserActions,
-- EndUserActionList, EndUserActionGuidList and RoleUserAuthorizer), UserRoles_EndUserActions
-- (RoleEdit, RoleEndUserRelation, Add/RemoveEndUserActionToRole commands), WorkstationRegistration
-- (Register/Unregister/DeleteWorkstationRegistration commands, LoggedInUserSelectionList) and
-- IndentOpenInClient (cleared with a user's registrations; the indent area extends it).
-- [User], Roles, UserRoles and PromotionalOfficeLicense come from 010_core.sql. Re-runnable.

CREATE TABLE IF NOT EXISTS EndUserAction (
    EndUserActionId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    EndUserActionGuid CHAR(36) NOT NULL,
    EndUserActionName NVARCHAR(255) NOT NULL,
    UNIQUE KEY UX_EndUserAction_EndUserActionGuid (EndUserActionGuid)
);

CREATE TABLE IF NOT EXISTS UserRoles_EndUserActions (
    UserRoles_EndUserActionsId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    RoleId INT NOT NULL,
    EndUserActionId BIGINT NOT NULL,
    FOREIGN KEY (RoleId) REFERENCES Roles (RoleId) ON DELETE CASCADE,
    FOREIGN KEY (EndUserActionId) REFERENCES EndUserAction (EndUserActionId)
);

CREATE TABLE IF NOT EXISTS WorkstationRegistration (
    RegisteredUserId BIGINT NOT NULL,
    WorkstationHardwareId NVARCHAR(255) NOT NULL,
    RegisteredAt DATETIME NOT NULL,
    NumberOfInstances INT NOT NULL,
    PRIMARY KEY (RegisteredUserId, WorkstationHardwareId),
    FOREIGN KEY (RegisteredUserId) REFERENCES `User` (UserId)
);

CREATE TABLE IF NOT EXISTS IndentOpenInClient (
    IndentOpenInClientId CHAR(36) NOT NULL PRIMARY KEY,
    IndentId BIGINT NOT NULL,
    UserId BIGINT NOT NULL
);
