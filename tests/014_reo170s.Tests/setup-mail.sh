#!/bin/bash
# Mail servers for tests/014_reo170s.Tests, on 127.0.0.1 only (run as root; no systemd needed):
#   dovecot  IMAP 10143, POP3 10110 (plain text login), LMTP 10024 (delivery)
#   postfix  SMTP 10025, delivering every mail for @localhost into dovecot over LMTP
# Test account: mailtest / mailpass (address mailtest@localhost). Safe to run again.
set -e
if ! command -v dovecot >/dev/null || ! command -v postfix >/dev/null || [ ! -x /usr/lib/dovecot/pop3 ] || [ ! -x /usr/lib/dovecot/lmtp ]; then
  echo "postfix postfix/main_mailer_type select No configuration" | debconf-set-selections
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq dovecot-imapd dovecot-pop3d dovecot-lmtpd postfix >/dev/null
fi
id vmail >/dev/null 2>&1 || useradd -r -M -d /var/mail/email-test -s /usr/sbin/nologin vmail
mkdir -p /var/mail/email-test && chown vmail:vmail /var/mail/email-test
echo 'mailtest:{PLAIN}mailpass' > /etc/dovecot/email-test.passwd
cat > /etc/dovecot/email-test.conf <<'CONF'
protocols = imap pop3 lmtp
listen = 127.0.0.1
base_dir = /run/dovecot-email-test/
log_path = /var/log/dovecot-email-test.log
ssl = no
disable_plaintext_auth = no
auth_mechanisms = plain login
auth_failure_delay = 0
auth_username_format = %n
mail_location = maildir:/var/mail/email-test/%n/Maildir
pop3_uidl_format = %08Xu%08Xv
passdb {
  driver = passwd-file
  args = scheme=PLAIN /etc/dovecot/email-test.passwd
  # test server: answer a wrong password at once (no failure delay, no penalty)
  override_fields = nodelay=yes
}
userdb {
  driver = static
  args = uid=vmail gid=vmail home=/var/mail/email-test/%n
}
namespace inbox {
  inbox = yes
  separator = /
  mailbox Trash {
    auto = create
    special_use = \Trash
  }
  mailbox Sent {
    auto = create
    special_use = \Sent
  }
}
service imap-login {
  inet_listener imap {
    address = 127.0.0.1
    port = 10143
  }
  inet_listener imaps {
    port = 0
  }
}
service pop3-login {
  inet_listener pop3 {
    address = 127.0.0.1
    port = 10110
  }
  inet_listener pop3s {
    port = 0
  }
}
service lmtp {
  inet_listener lmtp {
    address = 127.0.0.1
    port = 10024
  }
}
CONF
if (exec 3<>/dev/tcp/127.0.0.1/10143) 2>/dev/null; then
  doveadm -c /etc/dovecot/email-test.conf reload
else
  dovecot -c /etc/dovecot/email-test.conf </dev/null >/dev/null 2>&1
fi
# debconf's "No configuration" leaves no main.cf: start from the package's own default.
[ -f /etc/postfix/main.cf ] || cp /usr/share/postfix/main.cf.debian /etc/postfix/main.cf
postconf -e 'myhostname = localhost' 'mydestination =' 'inet_interfaces = loopback-only' 'inet_protocols = ipv4' \
  'mynetworks = 127.0.0.0/8' 'relay_domains =' 'virtual_mailbox_domains = localhost' \
  'virtual_transport = lmtp:inet:127.0.0.1:10024' 'smtpd_reject_unlisted_recipient = no' \
  'smtpd_relay_restrictions = permit_mynetworks, reject_unauth_destination' 'compatibility_level = 3.6' \
  'maillog_file = /var/log/postfix-email-test.log'
sed -i 's/^smtp      inet/#smtp      inet/' /etc/postfix/master.cf
grep -q '^127.0.0.1:10025' /etc/postfix/master.cf || echo '127.0.0.1:10025 inet n - n - - smtpd' >> /etc/postfix/master.cf
[ -f /etc/mailname ] || echo localhost > /etc/mailname
if postfix status >/dev/null 2>&1; then postfix reload >/dev/null 2>&1; else postfix start </dev/null >/dev/null 2>&1; fi
for i in 1 2 3 4 5 6 7 8 9 10; do
  if (exec 3<>/dev/tcp/127.0.0.1/10143) 2>/dev/null && (exec 3<>/dev/tcp/127.0.0.1/10110) 2>/dev/null && (exec 3<>/dev/tcp/127.0.0.1/10025) 2>/dev/null; then
    echo "mail servers up: IMAP 127.0.0.1:10143, POP3 127.0.0.1:10110, SMTP 127.0.0.1:10025 (mailtest/mailpass)"; exit 0
  fi
  sleep 1
done
echo "mail servers did not start (see /var/log/dovecot-email-test.log, /var/log/postfix-email-test.log)" >&2; exit 1
