#!/bin/sh
# Puts the sample's messages into the mailbox "Customers" of the local test account (the dovecot that
# tests/014_reo170s.Tests/setup-mail.sh starts; run as root after it). Rerunnable: the mailbox is made anew.
C=/etc/dovecot/email-test.conf
doveadm -c $C mailbox delete -u mailtest Customers >/dev/null 2>&1 || true
doveadm -c $C mailbox create -u mailtest Customers
while IFS='|' read -r name address city; do
  printf 'From: %s <%s>\r\nTo: mailtest@localhost\r\nSubject: Order from %s\r\nDate: Mon, 1 Jan 2024 10:00:00 +0000\r\n\r\nShip to %s.\r\n' \
    "$name" "$address" "$city" "$city" | doveadm -c $C save -u mailtest -m Customers
done <<'LIST'
John Smith|john.smith@example.com|Boston
Jon Smith|jsmith@example.org|Boston
Mary Johnson|mary.johnson@example.com|Denver
Marie Jonson|marie@example.net|Denver
Peter Brown|peter.brown@example.com|Austin
Alice Walker|alice.walker@example.com|Seattle
LIST
echo "mailbox Customers: 6 messages"
