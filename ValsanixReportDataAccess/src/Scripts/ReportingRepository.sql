-- Report repository for SQL Server: the Reporting schema, its report table and the five procedures
-- that ReportRepository calls. Run once in the repository database, e.g.
--   sqlcmd -S <server> -d <database> -i ReportingRepository.sql
-- Views offered as data sources live in the schemas of the configuration (reporting;auditing); a view's
-- links are its extended property named by the configuration (ValsanixDD), e.g.
--   EXEC sys.sp_addextendedproperty @name = N'ValsanixDD', @value = N'<Links><Link name="..." view="reporting.Other"><Column from="Id" to="OtherId" /></Link></Links>',
--        @level0type = N'SCHEMA', @level0name = N'reporting', @level1type = N'VIEW', @level1name = N'<view>';

CREATE SCHEMA Reporting;
GO

CREATE TABLE Reporting.ValsanixReport
(
    Id                UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    Name              VARCHAR(30)      NOT NULL,
    Description       VARCHAR(500)     NULL,
    Creator           VARCHAR(256)     NULL,
    CreatedDate       DATETIME         NULL,
    ReportInformation NVARCHAR(MAX)    NULL,
    ReportTemplate    NVARCHAR(MAX)    NULL
);
GO

-- First the number of matching reports, then one page of them ordered by name; pages start at 1.
CREATE PROCEDURE Reporting.GetValsanixReport
    @PageNumber  INT,
    @Search      VARCHAR(500) = NULL,
    @RowsPerPage INT
AS
BEGIN
    SELECT COUNT(*) AS NumberOfResult
    FROM Reporting.ValsanixReport
    WHERE @Search IS NULL OR Name LIKE '%' + @Search + '%' OR Description LIKE '%' + @Search + '%';

    SELECT Id, Name, Description, Creator, CreatedDate
    FROM Reporting.ValsanixReport
    WHERE @Search IS NULL OR Name LIKE '%' + @Search + '%' OR Description LIKE '%' + @Search + '%'
    ORDER BY Name
    OFFSET (@PageNumber - 1) * @RowsPerPage ROWS FETCH NEXT @RowsPerPage ROWS ONLY;
END
GO

CREATE PROCEDURE Reporting.GetValsanixReportById
    @Id UNIQUEIDENTIFIER
AS
BEGIN
    SELECT Id, Name, Description, Creator, CreatedDate, ReportInformation, ReportTemplate
    FROM Reporting.ValsanixReport
    WHERE Id = @Id;
END
GO

CREATE PROCEDURE Reporting.AddUpdateValsanixReport
    @Id                   UNIQUEIDENTIFIER,
    @Name                 VARCHAR(30),
    @Description          VARCHAR(500),
    @Creator              VARCHAR(256),
    @CreatedDate          DATETIME,
    @ReportInformation    NVARCHAR(MAX),
    @ReportTemplateString NVARCHAR(MAX)
AS
BEGIN
    IF EXISTS (SELECT 1 FROM Reporting.ValsanixReport WHERE Id = @Id)
        UPDATE Reporting.ValsanixReport
        SET Name = @Name, Description = @Description, Creator = @Creator, CreatedDate = @CreatedDate,
            ReportInformation = @ReportInformation, ReportTemplate = @ReportTemplateString
        WHERE Id = @Id;
    ELSE
        INSERT INTO Reporting.ValsanixReport (Id, Name, Description, Creator, CreatedDate, ReportInformation, ReportTemplate)
        VALUES (@Id, @Name, @Description, @Creator, @CreatedDate, @ReportInformation, @ReportTemplateString);
END
GO

-- No SET NOCOUNT ON: the caller reads the deleted row count.
CREATE PROCEDURE Reporting.DeleteValsanixReportById
    @Id UNIQUEIDENTIFIER
AS
BEGIN
    DELETE FROM Reporting.ValsanixReport WHERE Id = @Id;
END
GO

CREATE PROCEDURE Reporting.GetValsanixReportCount
AS
BEGIN
    SELECT COUNT(*) FROM Reporting.ValsanixReport;
END
GO
