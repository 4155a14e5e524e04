#!/bin/bash
# Starts the local mail servers the tests and the example talk to, as root:
# dovecot serving POP3 and postfix serving SMTP on $GARVALIA_MAILHOST, delivering mail for
# example.test into the maildirs that dovecot serves. First installs what is missing of them and
# of Mono, which runs the tests and the example. Users: alice, bob and carol, password secret.
# Settings (environment, with defaults): GARVALIA_MAILHOST=127.0.0.1, GARVALIA_POP3_PORT=10110,
# GARVALIA_SMTP_PORT=10025, GARVALIA_MAILHOST_DIR=/tmp/garvalia-mailhost. Starting twice is fine.
set -e
HOST=${GARVALIA_MAILHOST:-127.0.0.1}
POP3_PORT=${GARVALIA_POP3_PORT:-10110}
SMTP_PORT=${GARVALIA_SMTP_PORT:-10025}
DIR=${GARVALIA_MAILHOST_DIR:-/tmp/garvalia-mailhost}

missing=""
for p in dovecot-pop3d postfix mono-devel libmono-i18n4.0-all; do
	dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
	apt-get update
	echo "postfix postfix/main_mailer_type select No configuration" | debconf-set-selections
	DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

mkdir -p "$DIR/run" "$DIR/mail" "$DIR/postfix/data" "$DIR/postfix/queue"
UID_=$(id -u dovecot)
GID_=$(id -g dovecot)
chown dovecot:dovecot "$DIR/mail"
chown postfix "$DIR/postfix/data"
printf 'alice:{PLAIN}secret\nbob:{PLAIN}secret\ncarol:{PLAIN}secret\n' > "$DIR/passwd"
printf 'alice@example.test alice/\nbob@example.test bob/\ncarol@example.test carol/\n' > "$DIR/mailboxes"

cat > "$DIR/dovecot.conf" <<CONF
base_dir = $DIR/run
log_path = $DIR/dovecot.log
protocols = pop3
listen = $HOST
ssl = no
disable_plaintext_auth = no
auth_mechanisms = plain login cram-md5 apop
first_valid_uid = 100
mail_location = maildir:$DIR/mail/%u
passdb {
  driver = passwd-file
  args = scheme=PLAIN $DIR/passwd
}
userdb {
  driver = static
  args = uid=dovecot gid=dovecot home=$DIR/mail/%u
}
service pop3-login {
  inet_listener pop3 {
    port = $POP3_PORT
  }
}
service auth {
  unix_listener auth-client {
    mode = 0666
  }
}
CONF

cat > "$DIR/postfix/main.cf" <<CONF
compatibility_level = 3.6
queue_directory = $DIR/postfix/queue
data_directory = $DIR/postfix/data
maillog_file = $DIR/postfix.log
maillog_file_prefixes = $DIR
inet_interfaces = $HOST
inet_protocols = ipv4
myhostname = localhost
mydestination =
virtual_mailbox_domains = example.test
virtual_mailbox_base = $DIR/mail
virtual_mailbox_maps = texthash:$DIR/mailboxes
virtual_uid_maps = static:$UID_
virtual_gid_maps = static:$GID_
virtual_minimum_uid = 100
smtpd_sasl_auth_enable = yes
smtpd_sasl_type = dovecot
smtpd_sasl_path = $DIR/run/auth-client
smtpd_relay_restrictions = permit_sasl_authenticated reject_unauth_destination
CONF

cat > "$DIR/postfix/master.cf" <<CONF
$HOST:$SMTP_PORT inet n - n - - smtpd
pickup    unix  n - n 60    1 pickup
cleanup   unix  n - n -     0 cleanup
qmgr      unix  n - n 300   1 qmgr
rewrite   unix  - - n -     - trivial-rewrite
bounce    unix  - - n -     0 bounce
defer     unix  - - n -     0 bounce
trace     unix  - - n -     0 bounce
verify    unix  - - n -     1 verify
flush     unix  n - n 1000? 0 flush
proxymap  unix  - - n -     - proxymap
smtp      unix  - - n -     - smtp
relay     unix  - - n -     - smtp
showq     unix  n - n -     - showq
error     unix  - - n -     - error
retry     unix  - - n -     - error
discard   unix  - - n -     - discard
local     unix  - n n -     - local
virtual   unix  - n n -     - virtual
lmtp      unix  - - n -     - lmtp
anvil     unix  - - n -     1 anvil
scache    unix  - - n -     1 scache
postlog   unix-dgram n - n - 1 postlogd
CONF

# postfix -c DIR is refused unless the default main.cf names DIR.
mkdir -p /etc/postfix
touch /etc/postfix/main.cf
grep -q "^alternate_config_directories = $DIR/postfix\$" /etc/postfix/main.cf \
	|| echo "alternate_config_directories = $DIR/postfix" >> /etc/postfix/main.cf

if ! { [ -f "$DIR/run/master.pid" ] && kill -0 "$(cat "$DIR/run/master.pid")" 2>/dev/null; }; then
	dovecot -c "$DIR/dovecot.conf"
fi
if ! postfix -c "$DIR/postfix" status >/dev/null 2>&1; then
	postfix -c "$DIR/postfix" start
fi

# Wait until both ports answer.
for i in $(seq 1 50); do
	if (exec 3<>"/dev/tcp/$HOST/$POP3_PORT") 2>/dev/null && (exec 3<>"/dev/tcp/$HOST/$SMTP_PORT") 2>/dev/null; then
		exit 0
	fi
	sleep 0.2
done
echo "mail servers did not start; see $DIR/dovecot.log and $DIR/postfix.log" >&2
exit 1
