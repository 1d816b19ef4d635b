#!/usr/bin/env python3
"""Makes the example catalogue in the current folder, laid out for the plug-ins under Mono: the file
C:/Users/Public/SharedLibrary/Acme.xml (SQLite, from catalogue.sql) for managed file calls with
MONO_IOMAP=all, and beside it a link named with the literal Windows path, which SQLite opens."""
import os
import sqlite3

here = os.path.dirname(os.path.abspath(__file__))
path = "C:/Users/Public/SharedLibrary/Acme.xml"
link = "C:\\Users\\Public\\SharedLibrary\\Acme.xml"
os.makedirs(os.path.dirname(path), exist_ok=True)
for name in (path, link):
    if os.path.lexists(name):
        os.remove(name)
with sqlite3.connect(path) as db:
    with open(os.path.join(here, "catalogue.sql")) as sql:
        db.executescript(sql.read())
os.symlink(os.path.abspath(path), link)
