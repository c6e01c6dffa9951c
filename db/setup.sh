#!/bin/sh
# Creates Fcalc's Firebird database, its alias and its user, owner of the database.
# Run as root on the database server: FCALC_PASSWORD=... db/setup.sh [ALIAS] [USER]
# (defaults VELRANIX and FCALC, the program's defaults). An existing database is left as it is.
set -e
ALIAS=${1:-VELRANIX}
DBUSER=${2:-FCALC}
: "${FCALC_PASSWORD:?set FCALC_PASSWORD to the password of the database user}"
CONF=/etc/firebird/3.0
DATA=/var/lib/firebird/3.0/data
FILE=$DATA/$(echo "$ALIAS" | tr 'A-Z' 'a-z').fdb
. $CONF/SYSDBA.password

grep -q "^$ALIAS *=" $CONF/databases.conf || echo "$ALIAS = $FILE" >> $CONF/databases.conf
if [ -f "$FILE" ]; then
    echo "$FILE is there already"
    exit 0
fi
# The user is made through a database of SYSDBA's, then dropped, so that the user owns the real one
echo "CREATE DATABASE 'localhost:$FILE' USER '$ISC_USER' PASSWORD '$ISC_PASSWORD';
CREATE OR ALTER USER $DBUSER PASSWORD '$FCALC_PASSWORD'; GRANT CREATE DATABASE TO USER $DBUSER; COMMIT; DROP DATABASE;" | isql-fb -q
echo "CREATE DATABASE 'localhost:$FILE' USER '$DBUSER' PASSWORD '$FCALC_PASSWORD';" | isql-fb -q
isql-fb -q -bail -user "$DBUSER" -password "$FCALC_PASSWORD" -i "$(dirname "$0")/schema.sql" "localhost:$ALIAS"
echo "$ALIAS ($FILE) is set up for user $DBUSER"
