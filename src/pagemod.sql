-- URL rewrite rules and the stored procedures that MODDALC calls.
CREATE TABLE pagemod (
	modid int IDENTITY PRIMARY KEY,
	lookfor nvarchar(255) NOT NULL,
	sendto nvarchar(255) NOT NULL,
	enabled bit NOT NULL,
	datecreated datetime NOT NULL
)
GO
CREATE PROCEDURE sp_pagemod_insert @p_lookfor nvarchar(255), @p_sendto nvarchar(255), @p_enabled bit, @p_datecreated datetime
AS
INSERT INTO pagemod (lookfor, sendto, enabled, datecreated) VALUES (@p_lookfor, @p_sendto, @p_enabled, @p_datecreated)
GO
CREATE PROCEDURE sp_pagemod_select_all
AS
SELECT * FROM pagemod
GO
CREATE PROCEDURE sp_pagemod_select_one @p_MODID int
AS
SELECT * FROM pagemod WHERE modid = @p_MODID
GO
CREATE PROCEDURE sp_pagemod_update @p_modid int, @p_lookfor nvarchar(255), @p_sendto nvarchar(255), @p_enabled bit, @p_datecreated datetime
AS
UPDATE pagemod SET lookfor = @p_lookfor, sendto = @p_sendto, enabled = @p_enabled, datecreated = @p_datecreated WHERE modid = @p_modid
GO
