CREATE TABLE people (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(50) NOT NULL,
    born datetime NULL,
    score float NULL,
    active bit NULL,
    owner nvarchar(50) NULL
)
GO
CREATE PROCEDURE add_person @name nvarchar(50), @score float = 1.5, @id int OUTPUT
AS
BEGIN
    INSERT INTO people (name, score) VALUES (@name, @score)
    SET @id = SCOPE_IDENTITY()
END
GO
CREATE FUNCTION dbo.fn_double (@x int) RETURNS int
AS
BEGIN
    RETURN @x * 2
END
