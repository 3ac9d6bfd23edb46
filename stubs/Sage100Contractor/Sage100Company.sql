-- Stand-in for a Sage 100 Contractor company database, which only the Sage program can make: a small
-- company "Sage100Demo" with the marker property, the tables and columns the plug-in reads and the API
-- stand-in writes, two vendors, a customer with three contacts, a job with phases, cost codes and cost
-- types, two tax districts, one purchase order and one subcontract, and the SQL login "sage100"
-- (password "Contractor100!") that logs in to it. Run against the SQL Server stand-in (see README).
CREATE DATABASE [Sage100Demo]
GO
USE [Sage100Demo]
GO
EXEC sp_addextendedproperty @name = N'Sage.Common.DatabaseType', @value = N'Sage100Contractor'
GO
-- Vendors
CREATE TABLE [dbo].[actpay] ([recnum] bigint NOT NULL PRIMARY KEY, [vndnme] varchar(50) NOT NULL, [shtnme] varchar(10) NOT NULL,
  [addrs1] varchar(50) NOT NULL, [addrs2] varchar(50) NOT NULL, [ctynme] varchar(50) NOT NULL, [state_] varchar(2) NOT NULL,
  [zipcde] varchar(10) NOT NULL, [phnnum] varchar(14) NOT NULL, [cllphn] varchar(14) NOT NULL, [pagnum] varchar(14) NOT NULL,
  [homphn] varchar(14) NOT NULL, [faxnum] varchar(14) NOT NULL, [e_mail] varchar(75) NOT NULL, [contct] varchar(50) NOT NULL,
  [minsts] tinyint NOT NULL, [taxdst] bigint NULL)
-- Customers (clients) with up to three contacts
CREATE TABLE [dbo].[reccln] ([recnum] bigint NOT NULL PRIMARY KEY, [clnnme] varchar(50) NOT NULL, [shtnme] varchar(10) NOT NULL,
  [region] varchar(20) NOT NULL, [maploc] varchar(20) NOT NULL, [phnnum] varchar(14) NOT NULL, [phnext] varchar(5) NOT NULL,
  [cllphn] varchar(14) NOT NULL, [pagnum] varchar(14) NOT NULL, [faxnum] varchar(14) NOT NULL, [e_mail] varchar(75) NOT NULL,
  [shpad1] varchar(50) NOT NULL, [shpad2] varchar(50) NOT NULL, [shpcty] varchar(50) NOT NULL, [shpste] varchar(2) NOT NULL, [shpzip] varchar(10) NOT NULL,
  [bilad1] varchar(50) NOT NULL, [bilad2] varchar(50) NOT NULL, [bilcty] varchar(50) NOT NULL, [bilste] varchar(2) NOT NULL, [bilzip] varchar(10) NOT NULL,
  [contct] varchar(50) NOT NULL, [cntds1] varchar(50) NOT NULL,
  [contc2] varchar(50) NOT NULL, [cntds2] varchar(50) NOT NULL, [phn002] varchar(14) NOT NULL, [phext2] varchar(5) NOT NULL,
  [fax002] varchar(14) NOT NULL, [cell02] varchar(14) NOT NULL, [pagr02] varchar(14) NOT NULL, [email2] varchar(75) NOT NULL,
  [contc3] varchar(50) NOT NULL, [cntds3] varchar(50) NOT NULL, [phn003] varchar(14) NOT NULL, [phext3] varchar(5) NOT NULL,
  [fax003] varchar(14) NOT NULL, [cell03] varchar(14) NOT NULL, [pagr03] varchar(14) NOT NULL, [email3] varchar(75) NOT NULL)
-- Jobs, their phases, cost codes, cost types and tax districts
CREATE TABLE [dbo].[actrec] ([recnum] bigint NOT NULL PRIMARY KEY, [jobnme] varchar(75) NOT NULL, [addrs1] varchar(50) NOT NULL,
  [addrs2] varchar(50) NOT NULL, [ctynme] varchar(50) NOT NULL, [state_] varchar(2) NOT NULL, [zipcde] varchar(10) NOT NULL,
  [slstax] bigint NULL, [status] tinyint NOT NULL, [insdte] datetime NOT NULL)
CREATE TABLE [dbo].[jobphs] ([recnum] bigint NOT NULL, [phsnum] bigint NOT NULL, [phsnme] varchar(50) NOT NULL, PRIMARY KEY ([recnum], [phsnum]))
CREATE TABLE [dbo].[cstcde] ([recnum] decimal(9,3) NOT NULL PRIMARY KEY, [cdenme] varchar(50) NOT NULL)
CREATE TABLE [dbo].[csttyp] ([recnum] tinyint NOT NULL PRIMARY KEY, [typnme] varchar(30) NOT NULL)
CREATE TABLE [dbo].[taxdst] ([recnum] bigint NOT NULL PRIMARY KEY, [dstnme] varchar(50) NOT NULL, [sumrte] decimal(7,4) NOT NULL)
-- Purchase orders and subcontracts with their lines
CREATE TABLE [dbo].[pchord] ([recnum] bigint NOT NULL PRIMARY KEY, [ordnum] varchar(20) NOT NULL, [vndnum] bigint NULL, [jobnum] bigint NULL,
  [phsnum] bigint NULL, [dscrpt] varchar(50) NOT NULL, [slstax] bigint NULL, [status] tinyint NOT NULL, [orddte] datetime NOT NULL,
  [deldte] datetime NULL, [addrs1] varchar(50) NOT NULL, [addrs2] varchar(50) NOT NULL, [ctynme] varchar(50) NOT NULL,
  [state_] varchar(2) NOT NULL, [zipcde] varchar(10) NOT NULL, [pchttl] decimal(12,2) NOT NULL)
CREATE TABLE [dbo].[pcorln] ([recnum] bigint NOT NULL, [linnum] int NOT NULL, [dscrpt] varchar(75) NOT NULL, [cstcde] decimal(9,3) NOT NULL,
  [csttyp] tinyint NOT NULL, [unitnm] varchar(6) NOT NULL, [qtyord] decimal(12,4) NOT NULL, [untprc] decimal(12,4) NOT NULL,
  [extttl] decimal(12,2) NOT NULL, PRIMARY KEY ([recnum], [linnum]))
CREATE TABLE [dbo].[subcon] ([recnum] bigint NOT NULL PRIMARY KEY, [ctcnum] varchar(20) NOT NULL, [vndnum] bigint NULL, [jobnum] bigint NULL,
  [phsnum] bigint NULL, [dscrpt] varchar(50) NOT NULL, [slstax] bigint NULL, [status] tinyint NOT NULL, [cntdte] datetime NOT NULL,
  [ctcamt] decimal(12,2) NOT NULL)
CREATE TABLE [dbo].[sbcgln] ([recnum] bigint NOT NULL, [linnum] int NOT NULL, [dscrpt] varchar(75) NOT NULL, [cstcde] decimal(9,3) NOT NULL,
  [csttyp] tinyint NOT NULL, [ctcamt] decimal(12,2) NOT NULL, [usrdf1] varchar(50) NOT NULL, [ntetxt] varchar(255) NOT NULL,
  PRIMARY KEY ([recnum], [linnum]))
-- Job cost lines the plug-in lists a job's cost codes and types from (keyed by the job in recnum or jobnum)
CREATE TABLE [dbo].[bdglin] ([recnum] bigint NULL, [phsnum] bigint NULL, [cstcde] decimal(9,3) NULL, [csttyp] tinyint NULL)
CREATE TABLE [dbo].[cscpln] ([recnum] bigint NULL, [phsnum] bigint NULL, [cstcde] decimal(9,3) NULL, [csttyp] tinyint NULL)
CREATE TABLE [dbo].[hrcpln] ([recnum] bigint NULL, [phsnum] bigint NULL, [cstcde] decimal(9,3) NULL, [csttyp] tinyint NULL)
CREATE TABLE [dbo].[prplin] ([recnum] bigint NULL, [phsnum] bigint NULL, [cstcde] decimal(9,3) NULL, [csttyp] tinyint NULL)
CREATE TABLE [dbo].[tkflin] ([recnum] bigint NULL, [phsnum] bigint NULL, [cstcde] decimal(9,3) NULL, [csttyp] tinyint NULL)
CREATE TABLE [dbo].[uncpln] ([recnum] bigint NULL, [phsnum] bigint NULL, [cstcde] decimal(9,3) NULL, [csttyp] tinyint NULL)
CREATE TABLE [dbo].[dlypyr] ([jobnum] bigint NULL, [phsnum] bigint NULL, [cstcde] decimal(9,3) NULL, [csttyp] tinyint NULL)
CREATE TABLE [dbo].[jobcst] ([jobnum] bigint NULL, [phsnum] bigint NULL, [cstcde] decimal(9,3) NULL, [csttyp] tinyint NULL)
CREATE TABLE [dbo].[rcapjb] ([jobnum] bigint NULL, [phsnum] bigint NULL, [cstcde] decimal(9,3) NULL, [csttyp] tinyint NULL)
CREATE TABLE [dbo].[rcarjb] ([jobnum] bigint NULL, [phsnum] bigint NULL, [cstcde] decimal(9,3) NULL, [csttyp] tinyint NULL)
CREATE TABLE [dbo].[rccjob] ([jobnum] bigint NULL, [phsnum] bigint NULL, [cstcde] decimal(9,3) NULL, [csttyp] tinyint NULL)
CREATE TABLE [dbo].[tmcdln] ([jobnum] bigint NULL, [phsnum] bigint NULL, [cstcde] decimal(9,3) NULL, [csttyp] tinyint NULL)
GO
INSERT INTO [dbo].[taxdst] ([recnum], [dstnme], [sumrte]) VALUES (1, 'County Sales Tax', 6.5), (2, 'City Sales Tax', 8.25)
INSERT INTO [dbo].[actpay] VALUES
  (101, 'Northside Concrete Supply', 'NORTHCON', '1200 Quarry Road', 'Suite 4', 'Springfield', 'IL', '62701', '217-555-0101',
   '217-555-0111', '', '', '217-555-0102', 'orders@northsideconcrete.example', 'Dana Miller', 1, 2),
  (102, 'Prairie Drywall Contractors', 'PRAIRIEDW', '45 Mill Street', '', 'Decatur', 'IL', '62521', '217-555-0201',
   '', '', '217-555-0209', '217-555-0202', 'bids@prairiedrywall.example', 'Sam Ortiz', 0, NULL)
INSERT INTO [dbo].[reccln] VALUES
  (501, 'Riverside Holdings LLC', 'RIVERSIDE', 'Central', 'B-4', '217-555-0301', '12', '217-555-0311', '', '217-555-0302',
   'office@riversideholdings.example', '900 River Drive', '', 'Springfield', 'IL', '62702', 'PO Box 77', 'Attn: Accounts', 'Springfield', 'IL', '62705',
   'Alex Chen', 'Owner', 'Jordan Lee', 'Project Manager', '217-555-0321', '5', '', '217-555-0322', '', 'jlee@riversideholdings.example',
   'Pat Kim', 'Accounts Payable', '217-555-0331', '', '217-555-0332', '', '', 'ap@riversideholdings.example')
INSERT INTO [dbo].[actrec] VALUES (1024, 'Riverside Office Building', '900 River Drive', '', 'Springfield', 'IL', '62702', 1, 4, '2026-01-15')
INSERT INTO [dbo].[jobphs] VALUES (1024, 1, 'Site and Foundation'), (1024, 2, 'Building Shell'), (1024, 3, 'Interior Finishes')
INSERT INTO [dbo].[cstcde] VALUES (1000, 'General Conditions'), (3100, 'Concrete Forming'), (3300, 'Cast-in-Place Concrete'), (9200, 'Gypsum Board')
INSERT INTO [dbo].[csttyp] VALUES (1, 'Material'), (2, 'Labor'), (3, 'Equipment'), (4, 'Subcontract'), (5, 'Other')
INSERT INTO [dbo].[bdglin] VALUES (1024, 1, 3100, 1), (1024, 1, 3300, 1), (1024, 1, 3300, 2), (1024, 3, 9200, 4)
INSERT INTO [dbo].[jobcst] VALUES (1024, 1, 1000, 5)
INSERT INTO [dbo].[pchord] VALUES (1, '1024-0001', 101, 1024, 1, 'Footing rebar', 1, 1, '2026-02-01', NULL, '900 River Drive', '', 'Springfield', 'IL', '62702', 1250)
INSERT INTO [dbo].[pcorln] VALUES (1, 1, 'Rebar #5', 3300, 1, 'ton', 1, 1250, 1250)
INSERT INTO [dbo].[subcon] VALUES (1, '1024-0001', 102, 1024, 3, 'Drywall allowance', 1, 3, '2026-02-01', 5000)
INSERT INTO [dbo].[sbcgln] VALUES (1, 1, 'Drywall allowance', 9200, 4, 5000, '', '')
GO
CREATE LOGIN [sage100] WITH PASSWORD = N'Contractor100!'
GO
CREATE USER [sage100] FOR LOGIN [sage100] WITH DEFAULT_SCHEMA = [dbo]
ALTER ROLE [db_datareader] ADD MEMBER [sage100]
ALTER ROLE [db_datawriter] ADD MEMBER [sage100]
GO
