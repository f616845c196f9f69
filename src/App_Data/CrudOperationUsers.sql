-- The database of the user jobs, for SQL Server: table Users and the procedure CrudOperationUsers,
-- which the controllers call through DataAccessFunctions with @Query
-- 1 insert (when no user has that id), 2 update, 3 delete, 4 all users, 5 the user with that id,
-- and the SQL login that src/Web.config names (UserID, Password).
CREATE DATABASE AlsaTia;
GO
USE AlsaTia;
GO
CREATE TABLE Users (
    Userid int NOT NULL PRIMARY KEY,
    Name nvarchar(100) NULL,
    Email nvarchar(100) NULL,
    MobileNo nvarchar(100) NULL,
    RoleType nvarchar(100) NULL,
    Status nvarchar(100) NULL
);
GO
CREATE PROCEDURE CrudOperationUsers
    @UserId int = NULL,
    @Name nvarchar(100) = NULL,
    @Email nvarchar(100) = NULL,
    @MobileNo nvarchar(100) = NULL,
    @RoleType nvarchar(100) = NULL,
    @Status nvarchar(100) = NULL,
    @Query int
AS
BEGIN
    IF @Query = 1
        INSERT INTO Users (Userid, Name, Email, MobileNo, RoleType, Status)
        SELECT @UserId, @Name, @Email, @MobileNo, @RoleType, @Status
        WHERE NOT EXISTS (SELECT 1 FROM Users WHERE Userid = @UserId);
    ELSE IF @Query = 2
        UPDATE Users SET Name = @Name, Email = @Email, MobileNo = @MobileNo, RoleType = @RoleType, Status = @Status
        WHERE Userid = @UserId;
    ELSE IF @Query = 3
        DELETE FROM Users WHERE Userid = @UserId;
    ELSE IF @Query = 4
        SELECT Userid, Name, Email, MobileNo, RoleType, Status FROM Users;
    ELSE IF @Query = 5
        SELECT Userid, Name, Email, MobileNo, RoleType, Status FROM Users WHERE Userid = @UserId;
END
GO
CREATE LOGIN alsatia WITH PASSWORD = 'alsatia', CHECK_POLICY = OFF;
CREATE USER alsatia FOR LOGIN alsatia;
GRANT EXECUTE ON CrudOperationUsers TO alsatia;
GO
