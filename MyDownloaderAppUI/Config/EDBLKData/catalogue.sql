-- The sample catalogue in this folder (SQLite files named .EDBC, next to the seed databases of schema.sql), one
-- section per file. stubs/server/make_sample.cs makes them from these statements and fills them (see the README,
-- "Sample catalogue"); the same files, one revision newer, are the server's catalogue ZIPs.
-- FILEPATH holds the DES-encrypted download URL (common.URLDESOperClass); ADDTIME is 'yyyy-MM-dd HH:mm:ss';
-- GRADE, SUBJECT and PUBLISHNO are the codes of common.Util; TEACHERNAME is a teacher id of TeacherDescribe.EDBC.
-- MACHINES and SearchFileLib.MACHINEIDS list models separated by '|'; CONTENT and EDITION are keys of APPENDBBK.
--
-- XML files of the catalogue (read by position; the element names only say what each column is):
--   MACHINETYPE.EDBC (and SINGLEMACHINETYPE.EDBC): MachineTypes/MachineType: ID TYPENAME TYPECODE MACHINENAME
--   Stat.EDBC: Stats/Stat: CODE LASTUPDATETIME PREVIOUSUPDATETIME (CODE is a TYPECODE, or 4 推荐课程, 5 校园版资料, 17951 选修课程)
--   SOFTTOOLS.EDBC: SoftToolss/SoftTools: NODE1..NODE6 MACHINEPATH FILENAME FILEID FILESIZE ADDTIME EXTNAME SCHOOL
--     TEACHERNAME TEACHERDESCRIPTION ISBN EDITION PICPATH CONTENT FILEPATH ISOVERRIDE ISDEL GRADE SN SUBJECT PUBLISHNO
--     CHAPTERS_0 CHAPTERS_1 CHAPTERS_2 MD5CRYPT
--   视频播放.EDBC: 视频播放s/视频播放: NODE1..NODE6 MACHINEPATH PCPATH FILENAME FILEID FILESIZE ADDTIME EXTNAME SCHOOL
--     TEACHERNAME TEACHERDESCRIPTION ISBN EDITION PICPATH CONTENT FILEPATH ISOVERRIDE GRADE SN SUBJECT ISDEL
--     CHAPTERS_0 CHAPTERS_1 CHAPTERS_2 MD5CRYPT
--   (in these two TEACHERNAME is the teacher's name and SCHOOL the school)
--   TeacherDescribe.EDBC: TeacherDescribes/TeacherDescribe: ID NAME SCHOOL BASEINTRO DESCRIBE PHOTOPATH SEX GRADE SUBJECT

-- file: BBKDownloadSum.EDBC
create table BBKDownloadSum (FILENAME text, UPDATETIME text);

-- file: 资料BBK.EDBC
create table 资料BBK (FILEID text, FILENAME text, FILESIZE text, ADDTIME text, TEACHERNAME text, FILEPATH text, ISOVERRIDE text, GRADE text, PUBLISHNO text, SUBJECT text, ISDEL text, INNERFILENAME text, ISBN text, EDITION text, CONTENT text, MACHINES text, MD5CRYPT text, PICPATH text);
create table LectureUrl (FILEID text, LECTUREURL text);

-- file: 资料课程BBK.EDBC
create table 资料课程BBK (FILEID text, FILENAME text, FILESIZE text, ADDTIME text, TEACHERNAME text, FILEPATH text, GRADE text, MACHINES text, SUBJECT text, ISDEL text, MD5CRYPT text, PICPATH text);

-- file: 资料BOOKSBBK.EDBC
create table 资料BOOKSBBK (FILEID text, FILENAME text, FILESIZE text, ADDTIME text, FILEPATH text, MACHINES text, ISDEL text, MD5CRYPT text);

-- file: APPENDBBK.EDBC
create table CONTENT (ID text, CONTENT text);
create table EDITION (ID text, EDITION text);

-- file: 推荐课程.EDBC
create table 推荐课程 (NODE1 text, NODE2 text, NODE3 text, NODE4 text, NODE5 text, MACHINEPATH text, FILEID text, FILEPATH text, SN text, ORDERNUM text, courseTitle text, COURSEINFOMATION text, ADDTIME text, ISDEL text);

-- file: SearchFileLib.EDBC
create table SearchFileLib (FILEID text, FILENAME text, NETFILENAME text, FILEPATH text, MACHINEIDS text, SCHOOLVERSION text);

-- file: T800.EDBC
create table T800 (NODE1 text, NODE2 text, NODE3 text, NODE4 text, NODE5 text, FILEID text, FILEPATH text, MACHINEPATH text, SN text, chapters_0 text, chapters_1 text, chapters_2 text, ADDTIME text, ISDEL text);

-- file: 视频学习机H2.EDBC
create table 视频学习机H2 (NODE1 text, NODE2 text, NODE3 text, NODE4 text, NODE5 text, FILEID text, FILEPATH text, MACHINEPATH text, SN text, chapters_0 text, chapters_1 text, chapters_2 text, ADDTIME text, ISDEL text);

-- file: BOOK3.EDBC
create table BOOK3 (NODE1 text, NODE2 text, NODE3 text, NODE4 text, NODE5 text, FILEID text, FILEPATH text, MACHINEPATH text, SN text, chapters_0 text, chapters_1 text, chapters_2 text, ADDTIME text, ISDEL text);
