#!/bin/bash
# Starts MariaDB, loading src/SOLDEVOEntities.sql when the database is missing, and the real ActiveMQ
# broker with stubs/activemq.xml, each only when it is not running yet.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
mysqladmin ping >/dev/null 2>&1 || service mariadb start >/dev/null
mysql -e 'USE SOLDEVO' 2>/dev/null || mysql < "$root/src/SOLDEVOEntities.sql"
broker() { (exec 3<>/dev/tcp/127.0.0.1/61616) 2>/dev/null; }
if ! broker; then
    data=/tmp/soldevo-activemq
    mkdir -p $data
    (cd $data && nohup java -Dactivemq.base=$data -Dactivemq.data=$data -Dactivemq.home=/usr/share/activemq \
        -jar /usr/share/activemq/bin/activemq.jar start "xbean:file:$root/stubs/activemq.xml" > $data/log 2>&1 &)
    for i in $(seq 60); do broker && break; sleep 1; done
    broker
fi
