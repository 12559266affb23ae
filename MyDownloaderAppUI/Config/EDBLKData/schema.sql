-- The seed databases in this folder (SQLite files named .EDBC), one section per file.
-- Rebuild them here with:
-- rm -f *.EDBC && python3 -c "import re,sqlite3;[sqlite3.connect(f).executescript(s) for f,s in re.findall(r'-- file: (\S+)\n(.*?)(?=-- file:|\Z)',open('schema.sql',encoding='utf-8').read(),re.S)]"

-- file: downloads.EDBC
create table DownloadItem (lf text, segCnt integer, dt text, sourceId text, rub text, subject text, fn text, grade text, downLoeadeOpen text, extendname text, school text, teacher text, isbn text, edtion text, picPath text, fileInformation text, isFinished text, machinePath text, smartSize text, fileNetUpdateTime text, NodeMachine text, NodeFunction text, URL text, Authenticate text, Login text, Passwords text, ProtocolProviderType text, AcceptRanges text, MimeType text, FileSize text, LastModified text, machineIds text, inputOutputFlag text, segmentItemCount integer, Attribute1 text, Attribute2 text, Attribute3 text, Attribute4 text, sourceIds text);
create table SegmentItem (sourceId text, i integer, isp integer, sp integer, ep integer);

-- file: downloads_tmp.EDBC
create table SmartdownModel (autoStart text, rubbish text, dataAddTime text, NODE1 text, NODE2 text, NODE3 text, NODE4 text, NODE5 text, NODE6 text, MACHINEPATH text, PCPATH text, FILENAME text, FILEID text, FILESIZE text, ADDTIME text, EXTNAME text, SCHOOL text, TEACHERNAME text, TEACHERDESCRIPTION text, EDITION text, PICPATH text, CONTENT text, FILEPATH text, ISOVERRIDE text, ISBN text, ISDEL text, GRADE text, ATTRIBUTE1 text, ATTRIBUTE2 text, ATTRIBUTE3 text, ATTRIBUTE4 text, ATTRIBUTE5 text);

-- file: depression.EDBC
create table headItem (sourceId text, sourceName text, destName text, extendName text, school text, teacher text, isbn text, edition text, picPath text, fileInformation text, machinePath text, size text, sourceDirectory text, destDirectory text, Attribute1 text, netFileName text, machineIds text);
create table fileItem (sourceId text, dirAddPathValue text, fileName text);

-- file: Evaluation.EDBC
create table EvaluationInfo (fileId text);

-- file: xue999.EDBC
create table TB_Resources (Node1 text, Node2 text, Node3 text, Node4 text, Node5 text, Node6 text, Id text, Url text, FileName text, FileSize text, UpdateTime text, Grade text, Publisher text, Subject text, ISBN text, Edition text, machinePath text, machineIds text);
