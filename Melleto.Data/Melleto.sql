-- Melleto database: the schema the data layer reads and writes, and the rows it needs at first
-- start. The start creates Melleto.Web/App_Data/Melleto.db from this file when it is missing.
-- Dates are text 'yyyy-MM-dd HH:mm:ss' in local time; booleans are 0/1.
PRAGMA encoding = 'UTF-8';

CREATE TABLE BT_Setting (
	ID INTEGER PRIMARY KEY AUTOINCREMENT,
	Caption TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Explain TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Keyword TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Contact TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	MiBeian TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Closure BOOLEAN NOT NULL DEFAULT 0,
	Antirub BOOLEAN NOT NULL DEFAULT 0,
	Themes TEXT NOT NULL ON CONFLICT REPLACE DEFAULT 'Default',
	Locale TEXT NOT NULL ON CONFLICT REPLACE DEFAULT 'zh_CN',
	Filter TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	SevMail TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Publish DATETIME NOT NULL,
	ExtFile TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	LimFile INTEGER NOT NULL DEFAULT 1024000,
	NumView INTEGER NOT NULL DEFAULT 0,
	NumPost INTEGER NOT NULL DEFAULT 0,
	NumComm INTEGER NOT NULL DEFAULT 0,
	NumLabs INTEGER NOT NULL DEFAULT 0,
	NumFile INTEGER NOT NULL DEFAULT 0,
	ArticlePG TINYINT NOT NULL DEFAULT 10,
	CommentPG TINYINT NOT NULL DEFAULT 10,
	FeedrssPG TINYINT NOT NULL DEFAULT 10,
	RecentsPG TINYINT NOT NULL DEFAULT 10,
	RecommsPG TINYINT NOT NULL DEFAULT 10,
	RemarksPG TINYINT NOT NULL DEFAULT 10,
	FormatsDT TEXT NOT NULL ON CONFLICT REPLACE DEFAULT 'yyyy-MM-dd HH:mm'
);

CREATE TABLE BT_Member (
	ID INTEGER PRIMARY KEY AUTOINCREMENT,
	UserName TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	PassWord TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	UserMail TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Address TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Validate TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Publish DATETIME NOT NULL,
	Grade TINYINT NOT NULL DEFAULT 0,
	NumPost INTEGER NOT NULL DEFAULT 0,
	NumComm INTEGER NOT NULL DEFAULT 0,
	NumFile INTEGER NOT NULL DEFAULT 0,
	Conserve BOOLEAN NOT NULL DEFAULT 0
);
CREATE UNIQUE INDEX IX_Member_UserName ON BT_Member(UserName);
CREATE INDEX IX_Member_UserMail ON BT_Member(UserMail);

CREATE TABLE BT_Folder (
	ID INTEGER PRIMARY KEY AUTOINCREMENT,
	Locale TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Caption TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	NumPost INTEGER NOT NULL DEFAULT 0,
	Sorting INTEGER NOT NULL DEFAULT 0
);
CREATE INDEX IX_Folder_Sorting ON BT_Folder(Sorting);
CREATE INDEX IX_Folder_Locale ON BT_Folder(Locale);

CREATE TABLE BT_Article (
	ID INTEGER PRIMARY KEY AUTOINCREMENT,
	Author INTEGER NOT NULL DEFAULT 0,
	Parent INTEGER NOT NULL DEFAULT 0,
	Locale TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Labels TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Caption TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Content TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Grabble TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Explain TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Address TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	AccCode TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Correct TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Tacback TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Secret BOOLEAN NOT NULL DEFAULT 0,
	Pinned BOOLEAN NOT NULL DEFAULT 0,
	Closed BOOLEAN NOT NULL DEFAULT 0,
	Recomm BOOLEAN NOT NULL DEFAULT 0,
	Publish DATETIME NOT NULL,
	NumComm INTEGER NOT NULL DEFAULT 0,
	NumView INTEGER NOT NULL DEFAULT 0
);
CREATE INDEX IX_Article_Parent ON BT_Article(Parent);
CREATE INDEX IX_Article_Author ON BT_Article(Author);
CREATE INDEX IX_Article_Publish ON BT_Article(Publish);
CREATE INDEX IX_Article_Locale ON BT_Article(Locale);

CREATE TABLE BT_Comment (
	ID INTEGER PRIMARY KEY AUTOINCREMENT,
	Author INTEGER NOT NULL DEFAULT 0,
	Parent INTEGER NOT NULL DEFAULT 0,
	Nature BOOLEAN NOT NULL DEFAULT 0,
	Shield BOOLEAN NOT NULL DEFAULT 0,
	UserName TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	UserMail TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	UserSite TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Validate TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Content TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Address TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Publish DATETIME NOT NULL
);
CREATE INDEX IX_Comment_Parent ON BT_Comment(Parent);
CREATE INDEX IX_Comment_Author ON BT_Comment(Author);

CREATE TABLE BT_Labels (
	ID INTEGER PRIMARY KEY AUTOINCREMENT,
	Caption TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Article TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	NumPost INTEGER NOT NULL DEFAULT 0
);
CREATE UNIQUE INDEX IX_Labels_Caption ON BT_Labels(Caption);

CREATE TABLE BT_Fellow (
	ID INTEGER PRIMARY KEY AUTOINCREMENT,
	Caption TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Explain TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Address TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Sorting INTEGER NOT NULL DEFAULT 0,
	Publish DATETIME NOT NULL
);
CREATE INDEX IX_Fellow_Sorting ON BT_Fellow(Sorting);

CREATE TABLE BT_Attach (
	ID TEXT PRIMARY KEY,
	Author INTEGER NOT NULL DEFAULT 0,
	Mimetype TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Filename TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Prefix TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Suffix TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Filesize INTEGER NOT NULL DEFAULT 0,
	Address TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Publish DATETIME NOT NULL
);
CREATE INDEX IX_Attach_Author ON BT_Attach(Author, Publish);

CREATE TABLE BT_Restore (
	ID INTEGER PRIMARY KEY AUTOINCREMENT,
	Author INTEGER NOT NULL DEFAULT 0,
	Content TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Grabble TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Publish DATETIME NOT NULL
);
CREATE INDEX IX_Restore_Author ON BT_Restore(Author);

CREATE TABLE BT_Search (
	ID INTEGER PRIMARY KEY AUTOINCREMENT,
	Searchs TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	FiltSQL TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Folders TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Results TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Numbers INTEGER NOT NULL DEFAULT 0,
	Fulltxt BOOLEAN NOT NULL DEFAULT 0,
	Dteline INTEGER NOT NULL DEFAULT 0,
	Dtewith BOOLEAN NOT NULL DEFAULT 0,
	Publish DATETIME NOT NULL
);
CREATE INDEX IX_Search_Searchs ON BT_Search(Searchs);

CREATE TABLE BT_Counter (
	ID INTEGER PRIMARY KEY AUTOINCREMENT,
	Nature TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	String TEXT NOT NULL ON CONFLICT REPLACE DEFAULT '',
	Number INTEGER NOT NULL DEFAULT 0
);
CREATE UNIQUE INDEX IX_Counter_Nature ON BT_Counter(Nature, String);

-- The one settings row.
INSERT INTO BT_Setting(Caption, Explain, Keyword, Contact, Publish, ExtFile)
VALUES ('Melleto', 'Melleto 博客', 'Melleto,博客', 'admin@example.com', STRFTIME('%Y-%m-%d %H:%M:%S', 'now', 'localtime'),
	'jpg,jpeg,gif,png,bmp,zip,rar,7z,txt,pdf,doc,docx,xls,xlsx,mp3,wma,wmv,swf,flv');

-- The administrator (grade 2): name admin, password admin (SHA-256 hex of the UTF-8 text).
INSERT INTO BT_Member(UserName, PassWord, UserMail, Publish, Grade)
VALUES ('admin', '8c6976e5b5410415bde908bd4dee15dfb167a9c873fc4bb8a81f6f2ab448a918', 'admin@example.com',
	STRFTIME('%Y-%m-%d %H:%M:%S', 'now', 'localtime'), 2);

-- One folder, so that the first article has a place.
INSERT INTO BT_Folder(Locale, Caption, Sorting) VALUES ('default', '默认分类', 1);

-- The counter rows the statistics page reads; the Month row is made by the first visit.
INSERT INTO BT_Counter(Nature, String) VALUES
	('Week', '0'), ('Week', '1'), ('Week', '2'), ('Week', '3'), ('Week', '4'), ('Week', '5'), ('Week', '6'),
	('Hour', '00'), ('Hour', '01'), ('Hour', '02'), ('Hour', '03'), ('Hour', '04'), ('Hour', '05'),
	('Hour', '06'), ('Hour', '07'), ('Hour', '08'), ('Hour', '09'), ('Hour', '10'), ('Hour', '11'),
	('Hour', '12'), ('Hour', '13'), ('Hour', '14'), ('Hour', '15'), ('Hour', '16'), ('Hour', '17'),
	('Hour', '18'), ('Hour', '19'), ('Hour', '20'), ('Hour', '21'), ('Hour', '22'), ('Hour', '23'),
	('OS', 'Windows'), ('OS', 'Mac'), ('OS', 'Linux'), ('OS', 'BSD'), ('OS', 'BeOS'), ('OS', 'Other'),
	('Browser', 'Maxthon'), ('Browser', 'MSIE'), ('Browser', 'Firefox'), ('Browser', 'Konqueror'),
	('Browser', 'Netscape'), ('Browser', 'Safari'), ('Browser', 'Mozilla'), ('Browser', 'Opera'), ('Browser', 'Other'),
	('Bot', 'Google'), ('Bot', 'Baidu'), ('Bot', 'Yahoo'), ('Bot', 'MSN'), ('Bot', 'Alexa'), ('Bot', 'AOL'), ('Bot', 'Other'),
	('Refer', 'Input'), ('Refer', 'Google'), ('Refer', 'Baidu'), ('Refer', 'Yahoo'), ('Refer', 'MSN'),
	('Refer', 'Alexa'), ('Refer', 'AOL'), ('Refer', 'Other');
