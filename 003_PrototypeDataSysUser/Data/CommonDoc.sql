-- The data store's document database (Data/CommonDoc, request.LockDocsDB). Its lock tables are
-- named and created by the code at run time, so the template holds only the saved-query table.

CREATE TABLE MSysQueries (Name TEXT(64) PRIMARY KEY, SQL TEXT NOT NULL);
