-- The example catalogue of the maker Acme (C:\Users\Public\SharedLibrary\Acme.xml, a SQLite file):
-- the columns the plug-ins query. Sizes in millimetres, power in watts.
CREATE TABLE Full_Table (Manufacturer TEXT, Model TEXT, Width REAL, Height REAL, Depth REAL, Power TEXT);
INSERT INTO Full_Table VALUES ('Acme', 'Switch 24', 482.6, 44, 300, '150');
INSERT INTO Full_Table VALUES ('Acme', 'Router 2', 482.6, 88, 400, '300');
