-- Stand-in for Sage Estimating's SQL Server databases: what the Sage Estimating plug-in (SageEstimating) reads.
-- It creates, on the SQL Server stand-in, an estimates database, an address book database and a
-- standard items database, each with the product's version property and the marker tables the
-- plug-in checks, and one small estimate: a phase group with one phase, items of every category,
-- a vendor and a subcontractor in the address book, WBS values and a cover page with a job number.
-- Batches are separated by GO lines (stubs/SageEstimating/README.md says how to load it).

CREATE DATABASE [SageEstimates]
GO
CREATE DATABASE [SageAddressBook]
GO
CREATE DATABASE [SageStandardItems]
GO

-- Estimates
USE [SageEstimates]
GO
EXEC sp_addextendedproperty @name=N'Sage.Estimating.SQL.DatabaseVersion', @value=N'19.1'
GO
CREATE SCHEMA [Security]
GO
CREATE TABLE [dbo].[Branch] ([BranchId] int NOT NULL PRIMARY KEY, [Name] nvarchar(100) NOT NULL, [IsExpanded] bit NOT NULL,
    [BranchType] int NOT NULL, [ParentBranchId] int NULL)
GO
CREATE TABLE [dbo].[Estimate] ([EstimateId] int NOT NULL PRIMARY KEY, [Name] nvarchar(100) NOT NULL, [BranchId] int NULL)
GO
CREATE TABLE [dbo].[EstimateMru] ([EstimateId] int NOT NULL PRIMARY KEY, [LastOpened] datetime NOT NULL)
GO
CREATE TABLE [dbo].[_ProjectInfo] ([EstimateId] int NOT NULL PRIMARY KEY, [ProjectName] nvarchar(100) NULL)
GO
CREATE TABLE [dbo].[_CoverPage] ([EstimateId] int NOT NULL PRIMARY KEY, [JobCostJobNumber] nvarchar(30) NULL, [Estimator] nvarchar(50) NULL)
GO
CREATE TABLE [dbo].[Model] ([ModelId] int NOT NULL PRIMARY KEY, [EstimateId] int NOT NULL, [Name] nvarchar(100) NOT NULL)
GO
CREATE TABLE [dbo].[Assembly] ([AssemblyId] int NOT NULL PRIMARY KEY, [Name] nvarchar(100) NOT NULL)
GO
CREATE TABLE [dbo].[Alternate] ([AlternateId] int NOT NULL PRIMARY KEY, [Name] nvarchar(100) NOT NULL)
GO
CREATE TABLE [dbo].[Subcategory] ([SubcategoryId] int NOT NULL PRIMARY KEY, [Description] nvarchar(100) NOT NULL)
GO
CREATE TABLE [dbo].[Phase] ([PhaseId] int NOT NULL PRIMARY KEY, [EstimateId] int NOT NULL, [PhaseCode] nvarchar(30) NOT NULL,
    [Description] nvarchar(100) NOT NULL, [IsGroup] bit NOT NULL)
GO
CREATE TABLE [dbo].[WbsDefinition] ([EstimateId] int NOT NULL, [WbsIndex] int NOT NULL, [Description] nvarchar(50) NOT NULL,
    PRIMARY KEY ([EstimateId], [WbsIndex]))
GO
CREATE TABLE [dbo].[WbsValue] ([EstimateId] int NOT NULL, [Sequence] nvarchar(1) NOT NULL, [Value] nvarchar(50) NOT NULL)
GO
CREATE TABLE [dbo].[Item] ([ItemId] int NOT NULL PRIMARY KEY, [EstimateId] int NOT NULL, [PhaseCode] nvarchar(30) NOT NULL,
    [ItemCode] nvarchar(30) NOT NULL, [Description] nvarchar(100) NOT NULL, [BomDescription] nvarchar(100) NULL,
    [BomClass] nvarchar(10) NULL, [BomPosition] int NULL, [TakeoffQuantity] float NOT NULL, [TakeoffUnitName] nvarchar(10) NOT NULL,
    [WastePercent] float NOT NULL, [Location] nvarchar(50) NOT NULL, [ModelName] nvarchar(100) NULL, [AssemblyId] int NULL,
    [AlternateId] int NULL, [PriceUpdateCode] nvarchar(20) NULL, [VendorCompanyId] uniqueidentifier NULL,
    [SubcontractorCompanyId] uniqueidentifier NULL,
    [LabUseWaste] bit NOT NULL DEFAULT 0, [LabConversionFactor] float NOT NULL DEFAULT 0, [LabOrderUnitName] nvarchar(10) NULL,
    [LabMultDiv] nvarchar(1) NULL, [LabPrice] float NOT NULL DEFAULT 0, [LabAmount] float NOT NULL DEFAULT 0, [LabLump] bit NOT NULL DEFAULT 0,
    [LabJcCostCode] nvarchar(20) NULL, [LabJcCategory] nvarchar(10) NULL, [LabRoundDirection] nvarchar(1) NULL,
    [LabRoundUnit] float NOT NULL DEFAULT 0, [LabSubcategoryId] int NULL,
    [MatUseWaste] bit NOT NULL DEFAULT 0, [MatConversionFactor] float NOT NULL DEFAULT 0, [MatOrderUnitName] nvarchar(10) NULL,
    [MatMultDiv] nvarchar(1) NULL, [MatPrice] float NOT NULL DEFAULT 0, [MatAmount] float NOT NULL DEFAULT 0, [MatLump] bit NOT NULL DEFAULT 0,
    [MatJcCostCode] nvarchar(20) NULL, [MatJcCategory] nvarchar(10) NULL, [MatRoundDirection] nvarchar(1) NULL,
    [MatRoundUnit] float NOT NULL DEFAULT 0, [MatSubcategoryId] int NULL, [MatIsTaxable] bit NOT NULL DEFAULT 0,
    [SubUseWaste] bit NOT NULL DEFAULT 0, [SubConversionFactor] float NOT NULL DEFAULT 0, [SubOrderUnitName] nvarchar(10) NULL,
    [SubMultDiv] nvarchar(1) NULL, [SubPrice] float NOT NULL DEFAULT 0, [SubAmount] float NOT NULL DEFAULT 0, [SubLump] bit NOT NULL DEFAULT 0,
    [SubJcCostCode] nvarchar(20) NULL, [SubJcCategory] nvarchar(10) NULL, [SubRoundDirection] nvarchar(1) NULL,
    [SubRoundUnit] float NOT NULL DEFAULT 0, [SubSubcategoryId] int NULL, [SubIsTaxable] bit NOT NULL DEFAULT 0,
    [EqpUseWaste] bit NOT NULL DEFAULT 0, [EqpConversionFactor] float NOT NULL DEFAULT 0, [EqpOrderUnitName] nvarchar(10) NULL,
    [EqpMultDiv] nvarchar(1) NULL, [EqpPrice] float NOT NULL DEFAULT 0, [EqpAmount] float NOT NULL DEFAULT 0, [EqpLump] bit NOT NULL DEFAULT 0,
    [EqpJcCostCode] nvarchar(20) NULL, [EqpJcCategory] nvarchar(10) NULL, [EqpRoundDirection] nvarchar(1) NULL,
    [EqpRoundUnit] float NOT NULL DEFAULT 0, [EqpSubcategoryId] int NULL, [EqpIsTaxable] bit NOT NULL DEFAULT 0,
    [OthUseWaste] bit NOT NULL DEFAULT 0, [OthConversionFactor] float NOT NULL DEFAULT 0, [OthOrderUnitName] nvarchar(10) NULL,
    [OthMultDiv] nvarchar(1) NULL, [OthPrice] float NOT NULL DEFAULT 0, [OthAmount] float NOT NULL DEFAULT 0, [OthLump] bit NOT NULL DEFAULT 0,
    [OthJcCostCode] nvarchar(20) NULL, [OthJcCategory] nvarchar(10) NULL, [OthRoundDirection] nvarchar(1) NULL,
    [OthRoundUnit] float NOT NULL DEFAULT 0, [OthSubcategoryId] int NULL, [OthIsTaxable] bit NOT NULL DEFAULT 0,
    [Wbs01] nvarchar(50) NULL, [Wbs02] nvarchar(50) NULL, [Wbs03] nvarchar(50) NULL, [Wbs04] nvarchar(50) NULL, [Wbs05] nvarchar(50) NULL,
    [Wbs06] nvarchar(50) NULL, [Wbs07] nvarchar(50) NULL, [Wbs08] nvarchar(50) NULL, [Wbs09] nvarchar(50) NULL, [Wbs10] nvarchar(50) NULL,
    [Wbs11] nvarchar(50) NULL, [Wbs12] nvarchar(50) NULL, [Wbs13] nvarchar(50) NULL, [Wbs14] nvarchar(50) NULL, [Wbs15] nvarchar(50) NULL,
    [Wbs16] nvarchar(50) NULL, [Wbs17] nvarchar(50) NULL, [Wbs18] nvarchar(50) NULL, [Wbs19] nvarchar(50) NULL, [Wbs20] nvarchar(50) NULL,
    [Wbs21] nvarchar(50) NULL, [Wbs22] nvarchar(50) NULL, [Wbs23] nvarchar(50) NULL, [Wbs24] nvarchar(50) NULL, [Wbs25] nvarchar(50) NULL,
    [Wbs26] nvarchar(50) NULL, [Wbs27] nvarchar(50) NULL, [Wbs28] nvarchar(50) NULL, [Wbs29] nvarchar(50) NULL, [Wbs30] nvarchar(50) NULL,
    [Wbs31] nvarchar(50) NULL, [Wbs32] nvarchar(50) NULL, [Wbs33] nvarchar(50) NULL, [Wbs34] nvarchar(50) NULL, [Wbs35] nvarchar(50) NULL,
    [Wbs36] nvarchar(50) NULL, [Wbs37] nvarchar(50) NULL, [Wbs38] nvarchar(50) NULL, [Wbs39] nvarchar(50) NULL, [Wbs40] nvarchar(50) NULL)
GO
-- The estimate catalog: the branches of one type, each knowing its parent (none for a top-level branch).
CREATE PROCEDURE [Security].[Branch_SELECT] @BranchType int AS
SELECT [BranchId] AS [ID], [Name], [IsExpanded], [BranchType], [ParentBranchId] AS [ParentBranchID]
FROM [dbo].[Branch] WHERE [BranchType] = @BranchType
GO
-- The estimates opened last, most recent first.
CREATE PROCEDURE [Security].[Estimate_SELECT_ByMru] @MaxCount int AS
SELECT TOP (@MaxCount) [e].[EstimateId], [e].[Name]
FROM [dbo].[EstimateMru] [m] INNER JOIN [dbo].[Estimate] [e] ON [e].[EstimateId] = [m].[EstimateId]
ORDER BY [m].[LastOpened] DESC
GO
INSERT INTO [dbo].[Branch] ([BranchId], [Name], [IsExpanded], [BranchType], [ParentBranchId]) VALUES
    (1, N'Commercial', 1, 2, NULL), (2, N'Offices', 0, 2, 1)
GO
INSERT INTO [dbo].[Estimate] ([EstimateId], [Name], [BranchId]) VALUES (1001, N'Riverside Office Building', 2)
INSERT INTO [dbo].[EstimateMru] ([EstimateId], [LastOpened]) VALUES (1001, {d '2026-12-01'})
INSERT INTO [dbo].[_ProjectInfo] ([EstimateId], [ProjectName]) VALUES (1001, N'Riverside Office Building')
INSERT INTO [dbo].[_CoverPage] ([EstimateId], [JobCostJobNumber], [Estimator]) VALUES (1001, N'26-104', N'Pat Reyes')
INSERT INTO [dbo].[Assembly] ([AssemblyId], [Name]) VALUES (1, N'Spread Footing')
INSERT INTO [dbo].[Alternate] ([AlternateId], [Name]) VALUES (1, N'Base Bid')
INSERT INTO [dbo].[Subcategory] ([SubcategoryId], [Description]) VALUES (1, N'Ready Mix'), (2, N'Reinforcing')
INSERT INTO [dbo].[Phase] ([PhaseId], [EstimateId], [PhaseCode], [Description], [IsGroup]) VALUES
    (1, 1001, N'03', N'Concrete', 1), (2, 1001, N'03-100', N'Footings', 0)
-- The items' job cost codes and categories, and the values of the second WBS code, are cost codes,
-- cost types and phases of job 1024 of the Sage 100 Contractor stand-in (stubs/Sage100Contractor).
INSERT INTO [dbo].[WbsDefinition] ([EstimateId], [WbsIndex], [Description]) VALUES (1001, 0, N'Area'), (1001, 1, N'')
INSERT INTO [dbo].[WbsValue] ([EstimateId], [Sequence], [Value]) VALUES (1001, N'a', N'North'), (1001, N'a', N'South'), (1001, N'b', N'1'), (1001, N'b', N'2'), (1001, N'b', N'3')
GO
-- Concrete: labor and material (with waste) from the ready-mix vendor.
INSERT INTO [dbo].[Item] ([ItemId], [EstimateId], [PhaseCode], [ItemCode], [Description], [BomDescription], [BomClass], [BomPosition],
    [TakeoffQuantity], [TakeoffUnitName], [WastePercent], [Location], [AssemblyId], [AlternateId], [VendorCompanyId],
    [LabPrice], [LabAmount], [LabJcCostCode], [LabJcCategory],
    [MatUseWaste], [MatPrice], [MatAmount], [MatJcCostCode], [MatJcCategory], [MatRoundDirection], [MatRoundUnit], [MatSubcategoryId], [MatIsTaxable],
    [Wbs01], [Wbs02])
VALUES (1, 1001, N'03-100', N'03-100-010', N'Footing concrete 3000 psi', N'Concrete 3000 psi', N'C', 1,
    100, N'CY', 10, N'Building A', 1, 1, '5B2F1C7E-3D4A-4E21-9C8B-6A1D2E3F4A51',
    30, 3000, N'3300', N'2',
    1, 120, 13200, N'3300', N'1', N'U', 1, 1, 1,
    N'North', N'1')
-- Reinforcing: material ordered in tons (2000 LF divided by 1000), from the same vendor.
INSERT INTO [dbo].[Item] ([ItemId], [EstimateId], [PhaseCode], [ItemCode], [Description], [BomDescription], [BomClass], [BomPosition],
    [TakeoffQuantity], [TakeoffUnitName], [WastePercent], [Location], [VendorCompanyId],
    [MatConversionFactor], [MatOrderUnitName], [MatMultDiv], [MatPrice], [MatAmount], [MatJcCostCode], [MatJcCategory], [MatSubcategoryId], [MatIsTaxable],
    [Wbs01], [Wbs02])
VALUES (2, 1001, N'03-100', N'03-100-020', N'Footing rebar #5', N'Rebar #5', N'R', 2,
    2000, N'LF', 0, N'Building A', '5B2F1C7E-3D4A-4E21-9C8B-6A1D2E3F4A51',
    1000, N'TON', N'D', 900, 1800, N'3300', N'1', 2, 1,
    N'South', N'1')
-- Concrete pumping: a lump-sum subcontract.
INSERT INTO [dbo].[Item] ([ItemId], [EstimateId], [PhaseCode], [ItemCode], [Description], [TakeoffQuantity], [TakeoffUnitName],
    [WastePercent], [Location], [SubcontractorCompanyId], [SubPrice], [SubAmount], [SubLump], [SubJcCostCode], [SubJcCategory], [Wbs01], [Wbs02])
VALUES (3, 1001, N'03-100', N'03-100-030', N'Concrete pumping', 1, N'LS',
    0, N'Building B', 'A9E4D2C1-7B6F-4F38-8E5D-1C2B3A4D5E62', 2500, 2500, 1, N'3300', N'4', N'North', N'1')
-- Excavator: equipment. Permit: other.
INSERT INTO [dbo].[Item] ([ItemId], [EstimateId], [PhaseCode], [ItemCode], [Description], [TakeoffQuantity], [TakeoffUnitName],
    [WastePercent], [Location], [EqpPrice], [EqpAmount], [EqpJcCostCode], [EqpJcCategory], [Wbs02])
VALUES (4, 1001, N'03-100', N'03-100-040', N'Excavator', 16, N'HR', 0, N'Building A', 150, 2400, N'3300', N'3', N'1')
INSERT INTO [dbo].[Item] ([ItemId], [EstimateId], [PhaseCode], [ItemCode], [Description], [TakeoffQuantity], [TakeoffUnitName],
    [WastePercent], [Location], [OthPrice], [OthAmount], [OthLump], [OthJcCostCode], [OthJcCategory], [Wbs02])
VALUES (5, 1001, N'03-100', N'03-100-050', N'Building permit', 1, N'LS', 0, N'', 500, 500, 1, N'1000', N'5', N'1')
GO

-- Address book
USE [SageAddressBook]
GO
EXEC sp_addextendedproperty @name=N'Sage.Estimating.SQL.DatabaseVersion', @value=N'19.1'
GO
CREATE TABLE [dbo].[Region] ([RegionId] int NOT NULL PRIMARY KEY, [Name] nvarchar(50) NOT NULL)
GO
CREATE TABLE [dbo].[Address] ([AddressId] int NOT NULL PRIMARY KEY, [Address] nvarchar(400) NULL, [City] nvarchar(50) NULL,
    [State] nvarchar(50) NULL, [PostalCode] nvarchar(20) NULL, [Country] nvarchar(50) NULL)
GO
CREATE TABLE [dbo].[Company] ([CompanyId] uniqueidentifier NOT NULL PRIMARY KEY, [Name] nvarchar(100) NOT NULL, [SortAs] nvarchar(100) NULL,
    [RegionId] int NULL, [Location] nvarchar(50) NULL, [PrimaryPhone] nvarchar(30) NULL, [OtherPhone] nvarchar(30) NULL,
    [PrimaryFax] nvarchar(30) NULL, [EmailAddress] nvarchar(100) NULL, [WebAddress] nvarchar(100) NULL,
    [ShippingAddressId] int NULL, [RemittanceAddressId] int NULL, [StreetAddressId] int NULL, [OtherAddressId] int NULL,
    [IsMinorityBusinessEnterprise] bit NOT NULL DEFAULT 0, [IsWomenBusinessEnterprise] bit NOT NULL DEFAULT 0,
    [IsSmallBusinessEnterprise] bit NOT NULL DEFAULT 0, [IsDisadvantagedBusinessEnterprise] bit NOT NULL DEFAULT 0,
    [IsVeteranBusinessEnterprise] bit NOT NULL DEFAULT 0, [IsInactive] bit NOT NULL DEFAULT 0, [Note] nvarchar(500) NULL)
GO
CREATE TABLE [dbo].[Person] ([PersonId] uniqueidentifier NOT NULL PRIMARY KEY, [CompanyId] uniqueidentifier NOT NULL, [PersonAddressId] int NULL,
    [Name] nvarchar(100) NOT NULL, [SortAs] nvarchar(100) NULL, [JobTitle] nvarchar(50) NULL, [Department] nvarchar(50) NULL,
    [BusinessPhone] nvarchar(30) NULL, [BusinessFax] nvarchar(30) NULL, [BusinessPhoneExtension] nvarchar(10) NULL,
    [MobilePhone] nvarchar(30) NULL, [OtherPhone1] nvarchar(30) NULL, [OtherPhone2] nvarchar(30) NULL, [OtherPhone3] nvarchar(30) NULL,
    [EmailAddress] nvarchar(100) NULL, [WebAddress] nvarchar(100) NULL, [IsInactive] bit NOT NULL DEFAULT 0, [Note] nvarchar(500) NULL,
    [IsPrimaryEstimatingContact] bit NOT NULL DEFAULT 0)
GO
CREATE TABLE [dbo].[Trade] ([TradeId] int NOT NULL PRIMARY KEY, [Name] nvarchar(50) NOT NULL)
GO
CREATE TABLE [dbo].[CompanyTrade] ([CompanyId] uniqueidentifier NOT NULL, [TradeId] int NOT NULL, PRIMARY KEY ([CompanyId], [TradeId]))
GO
INSERT INTO [dbo].[Region] ([RegionId], [Name]) VALUES (1, N'Central Valley')
INSERT INTO [dbo].[Trade] ([TradeId], [Name]) VALUES (3, N'Concrete')
INSERT INTO [dbo].[Address] ([AddressId], [Address], [City], [State], [PostalCode], [Country]) VALUES
    (11, N'400 Quarry Road' + CHAR(13) + CHAR(10) + N'Gate 2', N'Fresno', N'CA', N'93725', N'USA'),
    (12, N'PO Box 118', N'Fresno', N'CA', N'93707', N'USA'),
    (21, N'75 Industrial Way', N'Clovis', N'CA', N'93612', N'USA'),
    (31, N'9 Old Mill Lane', N'Madera', N'CA', N'93637', N'USA'),
    (41, N'1200 Tulare Street', N'Fresno', N'CA', N'93721', N'USA')
INSERT INTO [dbo].[Company] ([CompanyId], [Name], [SortAs], [RegionId], [Location], [PrimaryPhone], [PrimaryFax], [EmailAddress],
    [WebAddress], [ShippingAddressId], [RemittanceAddressId], [IsSmallBusinessEnterprise], [Note]) VALUES
    ('5B2F1C7E-3D4A-4E21-9C8B-6A1D2E3F4A51', N'Valley Ready Mix', N'VALLEY READY MIX', 1, N'Fresno', N'559-555-0140', N'559-555-0141',
     N'orders@valleyreadymix.example', N'valleyreadymix.example', 11, 12, 1, N'Concrete and aggregates')
INSERT INTO [dbo].[Company] ([CompanyId], [Name], [SortAs], [RegionId], [PrimaryPhone], [EmailAddress], [StreetAddressId], [IsVeteranBusinessEnterprise]) VALUES
    ('A9E4D2C1-7B6F-4F38-8E5D-1C2B3A4D5E62', N'Summit Concrete Pumping', N'SUMMIT CONCRETE PUMPING', 1, N'559-555-0190',
     N'bids@summitpumping.example', 21, 1)
INSERT INTO [dbo].[Company] ([CompanyId], [Name], [StreetAddressId], [IsInactive]) VALUES
    ('0C3D5E7F-1A2B-4C6D-8E9F-A1B2C3D4E5F6', N'Old Mill Lumber', 31, 1)
-- The builder's own company, the package's "Your Company".
INSERT INTO [dbo].[Company] ([CompanyId], [Name], [SortAs], [PrimaryPhone], [EmailAddress], [StreetAddressId]) VALUES
    ('B7C8D9E0-F1A2-4B3C-9D4E-5F6A7B8C9D01', N'Riverbend Builders', N'RIVERBEND BUILDERS', N'559-555-0100', N'office@riverbendbuilders.example', 41)
INSERT INTO [dbo].[Person] ([PersonId], [CompanyId], [PersonAddressId], [Name], [SortAs], [JobTitle], [BusinessPhone], [MobilePhone],
    [EmailAddress], [IsPrimaryEstimatingContact]) VALUES
    ('D1E2F3A4-B5C6-4D7E-8F90-1A2B3C4D5E01', '5B2F1C7E-3D4A-4E21-9C8B-6A1D2E3F4A51', 11, N'Dana Ortiz', N'ORTIZ, DANA', N'Sales Manager',
     N'559-555-0142', N'559-555-0199', N'dana@valleyreadymix.example', 1),
    ('D1E2F3A4-B5C6-4D7E-8F90-1A2B3C4D5E02', '5B2F1C7E-3D4A-4E21-9C8B-6A1D2E3F4A51', NULL, N'Lee Chen', N'CHEN, LEE', N'Dispatcher',
     N'559-555-0143', NULL, N'dispatch@valleyreadymix.example', 0),
    ('D1E2F3A4-B5C6-4D7E-8F90-1A2B3C4D5E03', 'A9E4D2C1-7B6F-4F38-8E5D-1C2B3A4D5E62', 21, N'Sam Patel', N'PATEL, SAM', N'Estimator',
     N'559-555-0191', NULL, N'sam@summitpumping.example', 1),
    ('D1E2F3A4-B5C6-4D7E-8F90-1A2B3C4D5E04', 'B7C8D9E0-F1A2-4B3C-9D4E-5F6A7B8C9D01', NULL, N'Jordan Blake', N'BLAKE, JORDAN', N'Project Manager',
     N'559-555-0101', NULL, N'jordan@riverbendbuilders.example', 1)
INSERT INTO [dbo].[CompanyTrade] ([CompanyId], [TradeId]) VALUES ('A9E4D2C1-7B6F-4F38-8E5D-1C2B3A4D5E62', 3)
GO

-- Standard items: checked by its marker tables, never queried.
USE [SageStandardItems]
GO
EXEC sp_addextendedproperty @name=N'Sage.Estimating.SQL.DatabaseVersion', @value=N'19.1'
GO
CREATE TABLE [dbo].[ItemTable] ([ItemTableId] int NOT NULL PRIMARY KEY, [Name] nvarchar(100) NOT NULL)
GO
CREATE TABLE [dbo].[ItemTableDetail] ([ItemTableDetailId] int NOT NULL PRIMARY KEY, [ItemTableId] int NOT NULL, [Description] nvarchar(100) NOT NULL)
GO
CREATE TABLE [dbo].[Assembly] ([AssemblyId] int NOT NULL PRIMARY KEY, [Name] nvarchar(100) NOT NULL)
GO
CREATE TABLE [dbo].[CrewDetail] ([CrewDetailId] int NOT NULL PRIMARY KEY, [Name] nvarchar(100) NOT NULL)
GO
