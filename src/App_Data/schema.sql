PRAGMA journal_mode = WAL;

CREATE TABLE forum_user (
	id INTEGER PRIMARY KEY AUTOINCREMENT,
	strName TEXT COLLATE NOCASE,
	strHash TEXT COLLATE NOCASE,
	strForumPass TEXT COLLATE NOCASE,
	strRealName TEXT COLLATE NOCASE,
	strEmail TEXT COLLATE NOCASE,
	strEmail_hide TEXT,
	hemsida TEXT,
	strCity TEXT,
	strCountry TEXT,
	reg_datum TEXT,
	member_level TEXT,
	strLevel TEXT,
	viewed INTEGER DEFAULT 0,
	vy TEXT,
	posts_date TEXT,
	posts_BB TEXT,
	posts_thread TEXT,
	message_datum TEXT,
	visited TEXT,
	chat_hour TEXT,
	chat_refresh_sec TEXT,
	Kommentar TEXT,
	Kommentar_datum TEXT,
	Kommentar_timmar TEXT,
	foto_namn TEXT
);

CREATE TABLE forum (
	id INTEGER PRIMARY KEY AUTOINCREMENT,
	strSubject TEXT COLLATE NOCASE,
	strMessage TEXT COLLATE NOCASE,
	plan9id INTEGER,
	strName TEXT COLLATE NOCASE,
	viewed INTEGER DEFAULT 0,
	protected TEXT COLLATE NOCASE,
	strDate TEXT,
	strEditDate TEXT,
	parentId INTEGER DEFAULT 0,
	pw INTEGER,
	hasChild INTEGER DEFAULT 0,
	intLevel INTEGER DEFAULT 0,
	type INTEGER DEFAULT 0,
	type_edited_by INTEGER,
	poll_id INTEGER
);

CREATE TABLE poll (
	Id INTEGER PRIMARY KEY AUTOINCREMENT,
	strDateEnd TEXT,
	strQuestion TEXT,
	strAnswer_1 TEXT, strAnswer_2 TEXT, strAnswer_3 TEXT, strAnswer_4 TEXT, strAnswer_5 TEXT,
	strAnswer_6 TEXT, strAnswer_7 TEXT, strAnswer_8 TEXT, strAnswer_9 TEXT, strAnswer_10 TEXT,
	intHits_1 INTEGER DEFAULT 0, intHits_2 INTEGER DEFAULT 0, intHits_3 INTEGER DEFAULT 0,
	intHits_4 INTEGER DEFAULT 0, intHits_5 INTEGER DEFAULT 0, intHits_6 INTEGER DEFAULT 0,
	intHits_7 INTEGER DEFAULT 0, intHits_8 INTEGER DEFAULT 0, intHits_9 INTEGER DEFAULT 0,
	intHits_10 INTEGER DEFAULT 0,
	forum_id INTEGER,
	strVoters TEXT COLLATE NOCASE
);

CREATE TABLE msg (
	msgId INTEGER PRIMARY KEY AUTOINCREMENT,
	msgGetId INTEGER,
	msgSendId INTEGER,
	msgText TEXT,
	msgDate TEXT,
	msgReadDate TEXT
);

CREATE TABLE chat (
	strDate TEXT,
	strName TEXT COLLATE NOCASE,
	strMessage TEXT
);

CREATE TABLE misc (
	param TEXT COLLATE NOCASE,
	value TEXT,
	change_date TEXT
);

CREATE TABLE rss (
	title TEXT,
	link TEXT,
	description TEXT,
	pubDate TEXT
);

CREATE TABLE smilisar (
	ID INTEGER PRIMARY KEY AUTOINCREMENT,
	code TEXT,
	filename TEXT
);

INSERT INTO misc (param, value, change_date) VALUES ('footer_message', 'Welcome!', '2026-01-01 00:00:00');
INSERT INTO misc (param, value, change_date) VALUES ('rss_date', '', '2026-01-01 00:00:00');

INSERT INTO smilisar (code, filename) VALUES (';-)', 'smiley5.gif');
INSERT INTO smilisar (code, filename) VALUES (':-)', 'smiley1.gif');
INSERT INTO smilisar (code, filename) VALUES (':-(', 'smiley2.gif');
INSERT INTO smilisar (code, filename) VALUES (':-D', 'icon_biggrin.gif');
INSERT INTO smilisar (code, filename) VALUES (':roll:', 'icon_rolleyes.gif');
