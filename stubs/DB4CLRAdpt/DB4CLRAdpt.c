/*
 * DB4CLRAdpt.c: a plain stand-in for the DB4 engine's native adapter, DB4CLRAdpt.dll, so that DB4Shim
 * runs on this machine. It is not the engine. It exports the Dll* functions that DB4Shim declares, with
 * the same parameters, and keeps each database in one file of its own simple format: a header with the
 * settings, counters and record log state, then the records in key order.
 *
 * Encrypted databases keep their password in the header; the records are not ciphered. The response
 * that DllEncryptGetSecToken expects is the challenge XOR the sum of the password's bytes.
 *
 * A record log is a file with a header (its database, create-or-reset time, token) and entries, each
 * a uint32 UTC time, then 'A', 'U', 'D' or 'X', the data length and the user-data length (uint32 each),
 * the data and the user data.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <dirent.h>
#include <fnmatch.h>
#include <unistd.h>
#include <pthread.h>
#include <sys/stat.h>
#undef EOF

/* The DB4RETCODES answers, with the short and long texts that DllGetErrorText gives. */
#define RETCODES(X) \
	X(OK, 0, "The call succeeded.") \
	X(NOTFOUND, 3, "No record has that key.") \
	X(ONFILE, 4, "A record with that key is already on file.") \
	X(EOF, 5, "There is no record past this end of the database.") \
	X(RECNOTPROTECTED, 6, "The record has changed since that version was read.") \
	X(FILENOTFOUNDORCANTOPEN, 11, "The database file is missing or can't be opened.") \
	X(FILEEXISTS, 23, "A file of that name exists already.") \
	X(HISPEED, 28, "Hi-speed mode needs the only session on the file.") \
	X(NOTHISPEEDMODE, 29, "The database is not in hi-speed mode.") \
	X(INVHANDLE, 34, "The session is not known.") \
	X(RECTOOLONG, 48, "The record is longer than the database allows.") \
	X(MULTIUSERS, 54, "Another session has the database open.") \
	X(INVROSTATE, 57, "The database is read-only for this session.") \
	X(INVLOADBUFFER, 62, "The buffer holds an entry that is cut short or out of order.") \
	X(INVFIRSTLOADREC, 64, "The first entry to load is not above the last key on file.") \
	X(NOTCOMPRESSING, 71, "The session is not compressing a database.") \
	X(WRONGVER, 72, "That version of the structure is not known.") \
	X(OUTOFSEQ, 74, "The record was not read before it was changed.") \
	X(BUFFERTOOSMALL, 75, "The buffer is too small for the answer.") \
	X(COMENGINECREATEERR, 79, "The engine could not be created.") \
	X(COMERROR, 80, "The engine reported an error; see the last COM error.") \
	X(INVVERNUMBER, 103, "The encryption version does not match.") \
	X(CANTCLOSEALL, 111, "Not every user could be closed.") \
	X(RECLOGFILEEXISTS, 114, "The record log file exists already.") \
	X(UNABLECREATERECLOGFILE, 115, "The record log file could not be created.") \
	X(RECLOGNOTENABLED, 116, "The database has no record log.") \
	X(UNABLEOPENRECLOG, 117, "The record log file can't be opened.") \
	X(RECLOGSTATEEXISTS, 118, "Record logging is in that state already.") \
	X(RECLOGINACTIVE, 119, "Record logging is not active.") \
	X(RECLOGARCHIVEEXISTS, 120, "The record log archive exists already.") \
	X(INVRECLOGFILE, 122, "The record log file name is not valid.") \
	X(RECLOGNOTOPEN, 124, "The session is not reading a record log.") \
	X(INVCHALRESP, 133, "The challenge's time is too far from now.") \
	X(NOTENCRYPTED, 134, "The file is not encrypted.") \
	X(NOBACKDOOR, 135, "The file was created without a back door.") \
	X(INVSECTOKEN, 136, "The security token is wrong.") \
	X(ENCRYPTED, 138, "The file is encrypted; open it with its token.") \
	X(OPENTEMPOK, 143, "The database was opened for reading only.")

#define CODE(name, num, text) name = num,
enum { RETCODES(CODE) };
#define TEXT(name, num, text) { num, #name, text },
static const struct { int16_t rc; const char *strName, *strText; } g_aText[] = { RETCODES(TEXT) };

#define PATHMAX 1024
#define MAXFAILED 32
#define E_NOINTERFACE 0x80004002u
enum { READS, ADDS, UPDATES, DELETES };

typedef struct { int16_t nYear, nMonth, nDay, nHour, nMinute, nSecond, nMilli; } DTH;
typedef struct { int16_t nYear; int8_t nMonth, nDay, nHour, nMinute, nSecond, pad; uint16_t nMilli; } SDT;

/* The database file's header, written as it is. */
typedef struct
{
	char magic[4];
	uint32_t keyLth, maxRecLth, blkSize, maxRecLog, hsTime, nFailed, nRecs;
	uint32_t stats[4];
	uint32_t failed[MAXFAILED];
	int16_t compType;
	uint8_t sizeFld, dataComp, keyComp, backDoor, permRO, encrypted, logActive;
	char password[256], recLog[PATHMAX];
} HDR;

/* The record log file's header. */
typedef struct
{
	char magic[4];
	uint32_t time;
	uint8_t reset;
	char db[PATHMAX], token[256];
} LOGHDR;

typedef struct { uint8_t *p; uint32_t n, ver; } REC;

/* One in-memory copy of a database file, shared by the sessions on it. */
typedef struct DB
{
	struct DB *next;
	char path[PATHMAX];
	int refs, nSess;
	struct SESS *excl;
	HDR h;
	REC *recs;
	uint32_t n;
} DB;

enum { S_DB, S_LOG, S_COMPRESS };
enum { CUR_NEW, CUR_AT, CUR_BEFORE };

typedef struct SESS
{
	struct SESS *next;
	int kind;
	char path[PATHMAX];		/* the file the session needs on disk */
	DB *db;
	uint8_t ro, verLth, curState;
	uint8_t *cur, *ud;
	int16_t udl;
	uint8_t *buf;			/* a record log being read */
	uint32_t len, pos, start;
	uint32_t parms[13];		/* a compress */
	char newPw[256], recLog[PATHMAX];
	int done;
} SESS;

static DB *g_dbs;
static SESS *g_sess;
static int g_nLocks;
static pthread_mutex_t g_mx = PTHREAD_MUTEX_INITIALIZER;

static void unlock(int *p) { (void) p; pthread_mutex_unlock(&g_mx); }
#define LOCK pthread_mutex_lock(&g_mx); int lk __attribute__((cleanup(unlock))) = 0; (void) lk
#define ENTER LOCK; *hr = 0

//----------------------------------------------------------------
// Files and values
//----------------------------------------------------------------
static int exists(const char *p)
{
	struct stat st;
	return stat(p, &st) == 0;
}

static uint32_t getle(const uint8_t *p, uint32_t w)
{
	uint32_t v = 0;
	while (w--)
		v = v << 8 | p[w];
	return v;
}

static void putle(uint8_t *p, uint32_t v, uint32_t w)
{
	for (uint32_t i = 0; i < w; i++, v >>= 8)
		p[i] = (uint8_t) v;
}

/* A copy of n bytes, padded with zeros to m. */
static uint8_t *dup_pad(const uint8_t *p, uint32_t n, uint32_t m)
{
	uint8_t *q = calloc(n > m ? n : m, 1);
	if (p)
		memcpy(q, p, n);
	return q;
}

static uint8_t *read_file(const char *path, uint32_t *pLen)
{
	FILE *f = fopen(path, "rb");
	if (!f)
		return NULL;
	fseek(f, 0, SEEK_END);
	*pLen = (uint32_t) ftell(f);
	fseek(f, 0, SEEK_SET);
	uint8_t *p = malloc(*pLen + 1);
	if (fread(p, 1, *pLen, f) != *pLen)
		*pLen = 0;
	fclose(f);
	return p;
}

static void put_sdt(SDT *o, uint32_t t)
{
	if (!o)
		return;
	time_t tt = t;
	struct tm tm;
	gmtime_r(&tt, &tm);
	memset(o, 0, sizeof *o);
	o->nYear = tm.tm_year + 1900; o->nMonth = tm.tm_mon + 1; o->nDay = tm.tm_mday;
	o->nHour = tm.tm_hour; o->nMinute = tm.tm_min; o->nSecond = tm.tm_sec;
}

static uint32_t dth_time(const DTH *dt)
{
	struct tm tm = { 0 };
	tm.tm_year = dt->nYear - 1900; tm.tm_mon = dt->nMonth - 1; tm.tm_mday = dt->nDay;
	tm.tm_hour = dt->nHour; tm.tm_min = dt->nMinute; tm.tm_sec = dt->nSecond;
	return (uint32_t) timegm(&tm);
}

//----------------------------------------------------------------
// Database files
//----------------------------------------------------------------
static int db_read(const char *path, DB *d)
{
	FILE *f = fopen(path, "rb");
	if (!f)
		return -1;
	int bad = fread(&d->h, sizeof d->h, 1, f) != 1 || memcmp(d->h.magic, "DB4S", 4);
	d->n = bad ? 0 : d->h.nRecs;
	d->recs = calloc(d->n + 1, sizeof(REC));
	for (uint32_t i = 0; i < d->n; i++)
	{
		REC *r = &d->recs[i];
		bad |= fread(&r->n, 4, 1, f) != 1 || fread(&r->ver, 4, 1, f) != 1;
		r->p = malloc(r->n + 1);
		bad |= fread(r->p, 1, r->n, f) != r->n;
	}
	fclose(f);
	snprintf(d->path, PATHMAX, "%s", path);
	return bad ? -1 : 0;
}

static int db_write(DB *d, const char *path)
{
	FILE *f = fopen(path, "wb");
	if (!f)
		return -1;
	d->h.nRecs = d->n;
	fwrite(&d->h, sizeof d->h, 1, f);
	for (uint32_t i = 0; i < d->n; i++)
	{
		fwrite(&d->recs[i].n, 4, 1, f);
		fwrite(&d->recs[i].ver, 4, 1, f);
		fwrite(d->recs[i].p, 1, d->recs[i].n, f);
	}
	return fclose(f);
}

static void db_save(DB *d)
{
	db_write(d, d->path);
}

static void db_free(DB *d)
{
	for (uint32_t i = 0; i < d->n; i++)
		free(d->recs[i].p);
	free(d->recs);
	free(d);
}

static DB *db_find(const char *path)
{
	for (DB *d = g_dbs; d; d = d->next)
		if (!strcmp(d->path, path))
			return d;
	return NULL;
}

static int is_open(const char *path)
{
	DB *d = db_find(path);
	return d && d->nSess;
}

/* The shared copy of a database, or one read from its file; NULL when missing or not a database. */
static DB *db_get(const char *path)
{
	DB *d = db_find(path);
	if (d)
	{
		d->refs++;
		return d;
	}
	d = calloc(1, sizeof *d);
	if (db_read(path, d))
	{
		db_free(d);
		return NULL;
	}
	d->refs = 1;
	d->next = g_dbs;
	g_dbs = d;
	return d;
}

static void db_put(DB *d)
{
	if (--d->refs)
		return;
	DB **pp = &g_dbs;
	while (*pp != d)
		pp = &(*pp)->next;
	*pp = d->next;
	db_free(d);
}

#define GETDB(name) DB *d = db_get(name); if (!d) return FILENOTFOUNDORCANTOPEN

static int16_t create_db(const char *name, uint32_t keyLth, uint32_t maxRecLth, uint8_t bDataComp, uint8_t bKeyComp,
	uint8_t bBackDoor, uint32_t blkSize, uint8_t sizeFld, int16_t cf, const char *pw, const char *recLog, uint32_t maxRecLog);

//----------------------------------------------------------------
// Record logs
//----------------------------------------------------------------
static int log_header(const char *path, LOGHDR *lh)
{
	FILE *f = fopen(path, "rb");
	if (!f)
		return -1;
	int bad = fread(lh, sizeof *lh, 1, f) != 1 || memcmp(lh->magic, "DB4L", 4);
	fclose(f);
	return bad ? -1 : 0;
}

static int log_write_header(const char *path, const LOGHDR *lh, const char *mode)
{
	FILE *f = fopen(path, mode);
	if (!f)
		return -1;
	fwrite(lh, sizeof *lh, 1, f);
	return fclose(f);
}

static int log_create(const char *path, const char *db, const char *token, uint8_t reset)
{
	LOGHDR lh;
	memset(&lh, 0, sizeof lh);
	memcpy(lh.magic, "DB4L", 4);
	lh.time = (uint32_t) time(NULL);
	lh.reset = reset;
	snprintf(lh.db, PATHMAX, "%s", db);
	snprintf(lh.token, sizeof lh.token, "%s", token);
	return log_write_header(path, &lh, "wb");
}

static void log_entry(DB *d, char op, const uint8_t *data, uint32_t dl, const uint8_t *ud, uint32_t ul)
{
	if (!d->h.logActive || !d->h.recLog[0])
		return;
	FILE *f = fopen(d->h.recLog, "ab");
	if (!f)
		return;
	uint32_t t = (uint32_t) time(NULL);
	fwrite(&t, 4, 1, f);
	fputc(op, f);
	fwrite(&dl, 4, 1, f);
	fwrite(&ul, 4, 1, f);
	fwrite(data, 1, dl, f);
	if (ul)
		fwrite(ud, 1, ul, f);
	fclose(f);
}

//----------------------------------------------------------------
// Sessions
//----------------------------------------------------------------
static SESS *sess_find(void *token)
{
	for (SESS *s = g_sess; s; s = s->next)
		if (s == token)
			return s;
	return NULL;
}

/* The session while its file is on disk; otherwise NULL and *pbConnected 0. */
static SESS *sess_live(void *token, uint8_t *pbConnected)
{
	SESS *s = sess_find(token);
	*pbConnected = s && exists(s->path);
	return *pbConnected ? s : NULL;
}

static SESS *sess_new(int kind, const char *path)
{
	SESS *s = calloc(1, sizeof *s);
	s->kind = kind;
	snprintf(s->path, PATHMAX, "%s", path);
	s->next = g_sess;
	g_sess = s;
	return s;
}

static void sess_free(SESS *s)
{
	SESS **pp = &g_sess;
	while (*pp != s)
		pp = &(*pp)->next;
	*pp = s->next;
	if (s->db)
	{
		s->db->nSess--;
		if (s->db->excl == s)
			s->db->excl = NULL;
		db_put(s->db);
	}
	free(s->cur);
	free(s->ud);
	free(s->buf);
	free(s);
}

#define DBSESS SESS *s = sess_live(token, bConnected); \
	if (!s) return FILENOTFOUNDORCANTOPEN; \
	if (s->kind != S_DB) return INVHANDLE; \
	DB *d = s->db; (void) d
#define CHANGE DBSESS; if (s->ro || d->h.permRO) return INVROSTATE

static int16_t open_db(const char *name, uint8_t bReadOnly, uint8_t bExclusive, int bTemp, uint16_t wKeyVerPairs,
	const char *token, int bPlainOnly, uint32_t *pdwKeyLth, void **Token)
{
	*Token = NULL;
	*pdwKeyLth = 0;
	GETDB(name);
	int16_t rc = OK;
	if (d->h.encrypted && bPlainOnly)
		rc = ENCRYPTED;
	else if (d->h.encrypted && strcmp(token, d->h.password))
	{
		rc = INVSECTOKEN;
		if (d->h.nFailed == MAXFAILED)
			memmove(d->h.failed, d->h.failed + 1, --d->h.nFailed * 4);
		d->h.failed[d->h.nFailed++] = (uint32_t) time(NULL);
		db_save(d);
	}
	else if ((d->excl && !bTemp) || (bExclusive && !bTemp && d->nSess))
		rc = MULTIUSERS;
	if (rc)
	{
		db_put(d);
		return rc;
	}
	SESS *s = sess_new(S_DB, name);
	s->db = d;
	d->nSess++;
	s->ro = bReadOnly || bTemp;
	s->verLth = wKeyVerPairs >> 8;
	if (bExclusive && !bTemp)
		d->excl = s;
	*pdwKeyLth = d->h.keyLth + s->verLth;
	*Token = s;
	return bTemp && d->nSess > 1 ? OPENTEMPOK : OK;
}

//----------------------------------------------------------------
// Records
//----------------------------------------------------------------

/* The index of the first record whose key is not below key. */
static uint32_t find(DB *d, const uint8_t *key, int *pFound)
{
	uint32_t i = 0;
	while (i < d->n && memcmp(d->recs[i].p, key, d->h.keyLth) < 0)
		i++;
	*pFound = i < d->n && !memcmp(d->recs[i].p, key, d->h.keyLth);
	return i;
}

/* Copies record i out as the session sees it, with its version after the key. */
static int16_t put_rec(SESS *s, uint32_t i, uint8_t *pOut, uint32_t *pdwOutLth, uint32_t dwMaxLth)
{
	DB *d = s->db;
	REC *r = &d->recs[i];
	uint32_t K = d->h.keyLth, vl = s->verLth;
	free(s->cur);
	s->cur = dup_pad(r->p, K, K);
	s->curState = CUR_AT;
	*pdwOutLth = r->n + vl;
	if (*pdwOutLth > dwMaxLth)
		return BUFFERTOOSMALL;
	memcpy(pOut, r->p, K);
	putle(pOut + K, r->ver, vl);
	memcpy(pOut + K + vl, r->p + K, r->n - K);
	d->h.stats[READS]++;
	db_save(d);
	return OK;
}

/* The key+record as stored, at least a key long, in *pn bytes; NULL when it is too long. */
static uint8_t *new_rec(DB *d, const uint8_t *pKeyRec, uint32_t *pn)
{
	uint32_t K = d->h.keyLth;
	if (*pn > K && *pn - K > d->h.maxRecLth)
		return NULL;
	uint8_t *p = dup_pad(pKeyRec, *pn, K);
	*pn = *pn < K ? K : *pn;
	return p;
}

static int16_t rec_add(SESS *s, const uint8_t *pKeyRec, uint32_t n, uint8_t bSup, const uint8_t *ud, int16_t udl)
{
	DB *d = s->db;
	int found;
	uint8_t *p = new_rec(d, pKeyRec, &n);
	if (!p)
		return RECTOOLONG;
	uint32_t i = find(d, p, &found);
	if (found)
	{
		free(p);
		return ONFILE;
	}
	d->recs = realloc(d->recs, (d->n + 1) * sizeof(REC));
	memmove(d->recs + i + 1, d->recs + i, (d->n - i) * sizeof(REC));
	d->n++;
	d->recs[i].p = p;
	d->recs[i].n = n;
	d->recs[i].ver = 1;
	d->h.stats[ADDS]++;
	if (!bSup)
		log_entry(d, 'A', p, n, ud, udl);
	return OK;
}

/* chkVer < 0: no version check. */
static int16_t rec_upd(SESS *s, const uint8_t *pKeyRec, uint32_t n, uint8_t bSup, const uint8_t *ud, int16_t udl, int64_t chkVer, uint32_t vl)
{
	DB *d = s->db;
	int found;
	uint8_t *p = new_rec(d, pKeyRec, &n);
	if (!p)
		return RECTOOLONG;
	REC *r = &d->recs[find(d, p, &found)];
	int16_t rc = !found ? NOTFOUND : chkVer >= 0 && getle((uint8_t *) &r->ver, vl) != chkVer ? RECNOTPROTECTED : OK;
	if (rc)
	{
		free(p);
		return rc;
	}
	free(r->p);
	r->p = p;
	r->n = n;
	r->ver++;
	d->h.stats[UPDATES]++;
	if (!bSup)
		log_entry(d, 'U', p, r->n, ud, udl);
	return OK;
}

static void rec_remove(DB *d, uint32_t i, uint8_t bSup, const uint8_t *ud, int16_t udl)
{
	if (!bSup)
		log_entry(d, 'D', d->recs[i].p, d->h.keyLth, ud, udl);
	free(d->recs[i].p);
	memmove(d->recs + i, d->recs + i + 1, (d->n - i - 1) * sizeof(REC));
	d->n--;
	d->h.stats[DELETES]++;
}

/* With bChkVersion the key is followed by the version as the session sees it, 4 bytes when it asked for none. */
static int16_t rec_del(SESS *s, const uint8_t *pKey, uint32_t n, uint8_t bSup, const uint8_t *ud, int16_t udl, uint8_t bChkVersion)
{
	DB *d = s->db;
	uint32_t K = d->h.keyLth, vl = s->verLth ? s->verLth : 4;
	int found;
	uint8_t *p = dup_pad(pKey, n, K + vl);
	uint32_t i = find(d, p, &found);
	int16_t rc = !found ? NOTFOUND : bChkVersion && getle(p + K, vl) != getle((uint8_t *) &d->recs[i].ver, vl) ? RECNOTPROTECTED : OK;
	free(p);
	if (!rc)
		rec_remove(d, i, bSup, ud, udl);
	db_save(d);
	return rc;
}

static int16_t range_del(SESS *s, const uint8_t *pKey1, const uint8_t *pKey2, uint8_t bSup, uint32_t *pdwRecsDeleted,
	const uint8_t *ud, int16_t udl)
{
	DB *d = s->db;
	int found;
	uint32_t i = find(d, pKey1, &found);
	*pdwRecsDeleted = 0;
	while (i < d->n && (!pKey2 || memcmp(d->recs[i].p, pKey2, d->h.keyLth) <= 0))
	{
		rec_remove(d, i, bSup, ud, udl);
		(*pdwRecsDeleted)++;
	}
	db_save(d);
	return *pdwRecsDeleted ? OK : NOTFOUND;
}

/* nMode 1 adds, 2 updates, 3 updates existing keys and adds the rest. */
static int16_t bulk(SESS *s, const uint8_t *pBuffer, uint32_t dwLth, int nMode, uint8_t bChkVersion, uint8_t bSup,
	int16_t *pnAdded, int16_t *pnUpdated, uint32_t *pdwOffsetErr, const uint8_t *ud, int16_t udl)
{
	DB *d = s->db;
	uint32_t K = d->h.keyLth, w = d->h.sizeFld, vl = bChkVersion ? (s->verLth ? s->verLth : 4) : 0, off = 0, n;
	int16_t rc = OK, nAdded = 0, nUpdated = 0;
	while (off < dwLth)
	{
		if (off + w > dwLth || (n = getle(pBuffer + off, w)) > dwLth - off - w || n < K + vl)
		{
			rc = INVLOADBUFFER;
			break;
		}
		const uint8_t *e = pBuffer + off + w;
		uint8_t *kr = malloc(n - vl + 1);
		memcpy(kr, e, K);
		memcpy(kr + K, e + K + vl, n - K - vl);
		int found;
		find(d, kr, &found);
		if (nMode == 1 || (nMode == 3 && !found))
			nAdded += !(rc = rec_add(s, kr, n - vl, bSup, ud, udl));
		else
			nUpdated += !(rc = rec_upd(s, kr, n - vl, bSup, ud, udl, vl ? (int64_t) getle(e + K, vl) : -1, vl));
		free(kr);
		if (rc)
			break;
		off += w + n;
	}
	*pdwOffsetErr = rc ? off : 0;
	if (pnAdded)
		*pnAdded = nAdded;
	if (pnUpdated)
		*pnUpdated = nUpdated;
	db_save(d);
	return rc;
}

static int16_t user_rec(SESS *s, const uint8_t *pData, int16_t n, const uint8_t *ud, int16_t udl)
{
	if (!s->db->h.logActive || !s->db->h.recLog[0])
		return RECLOGINACTIVE;
	log_entry(s->db, 'X', pData, n, ud, udl);
	return OK;
}

//----------------------------------------------------------------
// Sessions and records
//----------------------------------------------------------------
void DllReleasePtr(void *token)
{
	LOCK;
	SESS *s = sess_find(token);
	if (s)
		sess_free(s);
}

int16_t DllClose(void *token, uint32_t *hr)
{
	ENTER;
	SESS *s = sess_find(token);
	if (!s)
		return INVHANDLE;
	sess_free(s);
	return OK;
}

int16_t DllCreateDatabase(const char *name, uint32_t dwKeyLth, uint32_t dwMaxRecLth, uint8_t bDataCompress, uint8_t bKeyCompress,
	uint32_t dwBlkSize, uint32_t dwMaxDataCache, uint32_t dwMaxIndexCache, uint8_t nSizeLenFld, int16_t cf, uint32_t *hr)
{
	ENTER;
	return create_db(name, dwKeyLth, dwMaxRecLth, bDataCompress, bKeyCompress, 0, dwBlkSize, nSizeLenFld, cf, "", "", 0);
}

void DllGetLastComError(void *token, uint32_t *hr)
{
	LOCK;
	*hr = 0;
}

uint8_t DllIsEngineConnected(void *token)
{
	LOCK;
	SESS *s = sess_find(token);
	return s && exists(s->path);
}

int16_t DllOpen(const char *name, uint8_t bReadOnly, uint32_t dwMaxDataCache, uint32_t dwMaxIndexCache, uint32_t dwInitDataCache,
	uint32_t dwInitIndexCache, uint16_t wKeyVerPairs, int16_t nStaleSeconds, uint32_t *pdwKeyLth, uint32_t *hr, void **Token)
{
	ENTER;
	return open_db(name, bReadOnly, 0, 0, wKeyVerPairs, "", 1, pdwKeyLth, Token);
}

int16_t DllEncryptOpen(const char *name, uint16_t wReadOnlyExclusive, uint32_t dwMaxDataCache, uint32_t dwMaxIndexCache,
	uint32_t dwInitDataCache, uint32_t dwInitIndexCache, uint16_t wKeyVerPairs, int16_t nStaleSeconds, uint32_t *pdwKeyLth,
	const char *pw, uint32_t *hr, void **Token)
{
	ENTER;
	return open_db(name, wReadOnlyExclusive >> 8, wReadOnlyExclusive & 0xFF, 0, wKeyVerPairs, pw, 0, pdwKeyLth, Token);
}

int16_t DllOpenTempOpen(const char *name, uint16_t wReadOnlyExclusive, uint32_t dwMaxDataCache, uint32_t dwMaxIndexCache,
	uint32_t dwInitDataCache, uint32_t dwInitIndexCache, uint16_t wKeyVerPairs, int16_t nStaleSeconds, uint32_t *pdwKeyLth,
	const char *token, uint32_t *hr, void **Token)
{
	ENTER;
	return open_db(name, 1, 0, 1, wKeyVerPairs, token, 0, pdwKeyLth, Token);
}

int16_t DllRead(uint32_t dwKeyLth, const uint8_t *pKey, uint8_t *pOut, uint32_t *pdwOutLth, uint32_t dwMaxLth, uint8_t bProtect,
	void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	*pdwOutLth = 0;
	DBSESS;
	int found;
	uint8_t *k = dup_pad(pKey, dwKeyLth, d->h.keyLth);
	uint32_t i = find(d, k, &found);
	if (found)
	{
		free(k);
		return put_rec(s, i, pOut, pdwOutLth, dwMaxLth);
	}
	free(s->cur);
	s->cur = k;
	s->curState = CUR_BEFORE;
	return NOTFOUND;
}

int16_t DllNext(uint8_t *pOut, uint32_t *pdwOutLth, uint32_t dwMaxLth, uint8_t bProtect, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	*pdwOutLth = 0;
	DBSESS;
	int found = 0;
	uint32_t i = s->curState == CUR_NEW ? 0 : find(d, s->cur, &found);
	if (s->curState == CUR_AT && found)
		i++;
	return i < d->n ? put_rec(s, i, pOut, pdwOutLth, dwMaxLth) : EOF;
}

int16_t DllPrev(uint8_t *pOut, uint32_t *pdwOutLth, uint32_t dwMaxLth, uint8_t bProtect, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	*pdwOutLth = 0;
	DBSESS;
	int found;
	uint32_t i = s->curState == CUR_NEW ? d->n : find(d, s->cur, &found);
	return i ? put_rec(s, i - 1, pOut, pdwOutLth, dwMaxLth) : EOF;
}

int16_t DllUpdateExAdd(const uint8_t *pKeyRec, uint32_t dwLth, uint8_t bProtect, uint8_t bSup, uint8_t bNonUpdateRange,
	void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	CHANGE;
	int16_t rc = rec_add(s, pKeyRec, dwLth, bSup, s->ud, s->udl);
	db_save(d);
	return rc;
}

int16_t DllUpdateExUpdate(const uint8_t *pKeyRec, uint32_t dwLth, uint8_t bProtect, uint8_t bSup, uint8_t bNonUpdateRange,
	void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	CHANGE;
	int16_t rc = rec_upd(s, pKeyRec, dwLth, bSup, s->ud, s->udl, -1, 0);
	db_save(d);
	return rc;
}

int16_t DllUpdateExDelete(uint32_t dwKeyLth, const uint8_t *pKey, uint8_t bSup, uint8_t bNonUpdateRange,
	void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	CHANGE;
	return rec_del(s, pKey, dwKeyLth, bSup, s->ud, s->udl, 0);
}

int16_t DllChkVerDelete(uint32_t dwKeyLth, const uint8_t *pKey, uint8_t bSup, uint8_t bNonUpdateRange,
	void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	CHANGE;
	return rec_del(s, pKey, dwKeyLth, bSup, s->ud, s->udl, 1);
}

int16_t DllRangeDelete(uint32_t dwKeyLth, const uint8_t *pKey1, const uint8_t *pKey2, uint8_t bSup, uint32_t *pdwRecsDeleted,
	void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	*pdwRecsDeleted = 0;
	CHANGE;
	return range_del(s, pKey1, pKey2, bSup, pdwRecsDeleted, s->ud, s->udl);
}

int16_t DllBulkUpdateBulkAdd(const uint8_t *pBuffer, uint32_t dwBufferLth, uint8_t bSup, uint8_t bNonUpdateRange,
	int16_t *pnAdded, uint32_t *pdwOffsetErr, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	CHANGE;
	return bulk(s, pBuffer, dwBufferLth, 1, 0, bSup, pnAdded, NULL, pdwOffsetErr, s->ud, s->udl);
}

int16_t DllBulkUpdateBulkUpdate(const uint8_t *pBuffer, uint32_t dwBufferLth, uint8_t bChkVersion, uint8_t bSup,
	uint8_t bNonUpdateRange, int16_t *pnUpdated, uint32_t *pdwOffsetErr, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	CHANGE;
	return bulk(s, pBuffer, dwBufferLth, 2, bChkVersion, bSup, NULL, pnUpdated, pdwOffsetErr, s->ud, s->udl);
}

int16_t DllBulkUpdateBulkAddOrUpdate(const uint8_t *pBuffer, uint32_t dwBufferLth, uint8_t bChkVersion, uint8_t bSup,
	uint8_t bNonUpdateRange, int16_t *pnAdded, int16_t *pnUpdated, uint32_t *pdwOffsetErr, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	CHANGE;
	return bulk(s, pBuffer, dwBufferLth, 3, bChkVersion, bSup, pnAdded, pnUpdated, pdwOffsetErr, s->ud, s->udl);
}

int16_t DllSetRecLogUserDataUpdateAdd(const uint8_t *pKeyRec, uint32_t dwLth, uint8_t bProtect, uint8_t bSup, uint8_t bNonUpdateRange,
	int16_t nUserDataLth, const uint8_t *pUserData, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	CHANGE;
	int16_t rc = rec_add(s, pKeyRec, dwLth, bSup, pUserData, nUserDataLth);
	db_save(d);
	return rc;
}

int16_t DllSetRecLogUserDataUpdateUpdate(const uint8_t *pKeyRec, uint32_t dwLth, uint8_t bProtect, uint8_t bSup, uint8_t bNonUpdateRange,
	int16_t nUserDataLth, const uint8_t *pUserData, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	CHANGE;
	int16_t rc = rec_upd(s, pKeyRec, dwLth, bSup, pUserData, nUserDataLth, -1, 0);
	db_save(d);
	return rc;
}

int16_t DllSetRecLogUserDataUpdateDelete(uint32_t dwKeyLth, const uint8_t *pKey, uint8_t bSup, uint8_t bNonUpdateRange, uint8_t bChkVersion,
	int16_t nUserDataLth, const uint8_t *pUserData, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	CHANGE;
	return rec_del(s, pKey, dwKeyLth, bSup, pUserData, nUserDataLth, bChkVersion);
}

int16_t DllSetRecLogUserDataUpdateRangeDelete(uint32_t dwKeyLth, const uint8_t *pKey1, const uint8_t *pKey2, uint8_t bSup,
	uint32_t *pdwRecsDeleted, int16_t nUserDataLth, const uint8_t *pUserData, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	*pdwRecsDeleted = 0;
	CHANGE;
	return range_del(s, pKey1, pKey2, bSup, pdwRecsDeleted, pUserData, nUserDataLth);
}

int16_t DllSetRecLogUserDataUpdateBulkAdd(const uint8_t *pBuffer, uint32_t dwBufferLth, uint8_t bSup, uint8_t bNonUpdateRange,
	int16_t *pnAdded, uint32_t *pdwOffsetErr, int16_t nUserDataLth, const uint8_t *pUserData, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	CHANGE;
	return bulk(s, pBuffer, dwBufferLth, 1, 0, bSup, pnAdded, NULL, pdwOffsetErr, pUserData, nUserDataLth);
}

int16_t DllSetRecLogUserDataUpdateBulkUpdate(const uint8_t *pBuffer, uint32_t dwBufferLth, uint8_t bChkVersion, uint8_t bSup,
	uint8_t bNonUpdateRange, int16_t *pnUpdated, uint32_t *pdwOffsetErr, int16_t nUserDataLth, const uint8_t *pUserData,
	void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	CHANGE;
	return bulk(s, pBuffer, dwBufferLth, 2, bChkVersion, bSup, NULL, pnUpdated, pdwOffsetErr, pUserData, nUserDataLth);
}

int16_t DllSetRecLogUserDataUpdateBulkAddOrUpdate(const uint8_t *pBuffer, uint32_t dwBufferLth, uint8_t bChkVersion, uint8_t bSup,
	uint8_t bNonUpdateRange, int16_t *pnAdded, int16_t *pnUpdated, uint32_t *pdwOffsetErr, int16_t nUserDataLth,
	const uint8_t *pUserData, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	CHANGE;
	return bulk(s, pBuffer, dwBufferLth, 3, bChkVersion, bSup, pnAdded, pnUpdated, pdwOffsetErr, pUserData, nUserDataLth);
}

int16_t DllLoad(const uint8_t *pInBuf, uint32_t dwInBufferLth, uint8_t bCopy, int16_t nPercFreeData, int16_t nPercFreeIndex,
	uint8_t *pLoadResp, uint16_t wRespLth, uint8_t nSizeLthFld, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	CHANGE;
	uint32_t K = d->h.keyLth, w = nSizeLthFld, off = 0, n, nLoaded = 0;
	int16_t rc = OK;
	while (off < dwInBufferLth && !rc)
	{
		if (off + w > dwInBufferLth || (n = getle(pInBuf + off, w)) > dwInBufferLth - off - w || n < K)
			rc = INVLOADBUFFER;
		else if (d->n && memcmp(pInBuf + off + w, d->recs[d->n - 1].p, K) <= 0)
			rc = nLoaded ? INVLOADBUFFER : INVFIRSTLOADREC;
		else if (!(rc = rec_add(s, pInBuf + off + w, n, 0, s->ud, s->udl)))
		{
			nLoaded++;
			off += w + n;
		}
	}
	db_save(d);
	if (wRespLth >= 4)
		memcpy(pLoadResp, &nLoaded, 4);
	return rc;
}

int16_t DllIDB43ClearClientCache(void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	DBSESS;
	return OK;
}

int16_t DllStatusIndexStatus(uint32_t *pdwTotalL1Entries, uint32_t *pdwUsedL1Entries, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	*pdwTotalL1Entries = *pdwUsedL1Entries = 0;
	DBSESS;
	uint32_t nPerBlock = d->h.blkSize / (d->h.keyLth + 4);
	*pdwUsedL1Entries = d->n;
	*pdwTotalL1Entries = nPerBlock ? (d->n + nPerBlock - 1) / nPerBlock * nPerBlock : 0;
	return OK;
}

int16_t DllEncryptGetFileInfoEx(uint32_t *pdwBlkSize, uint32_t *pdwKeyLth, uint8_t *pbDataComp, int16_t *pnCompFormat, uint8_t *pbKeyComp,
	uint8_t *pbReadOnly, uint8_t *pbPermReadOnly, uint8_t *pbRemote, uint8_t *pbEncrypted, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	DBSESS;
	*pdwBlkSize = d->h.blkSize;
	*pdwKeyLth = d->h.keyLth;
	*pbDataComp = d->h.dataComp;
	*pnCompFormat = d->h.compType;
	*pbKeyComp = d->h.keyComp;
	*pbReadOnly = s->ro;
	*pbPermReadOnly = d->h.permRO;
	*pbRemote = 0;
	*pbEncrypted = d->h.encrypted;
	return OK;
}

//----------------------------------------------------------------
// Files
//----------------------------------------------------------------
static int16_t create_db(const char *name, uint32_t keyLth, uint32_t maxRecLth, uint8_t bDataComp, uint8_t bKeyComp,
	uint8_t bBackDoor, uint32_t blkSize, uint8_t sizeFld, int16_t cf, const char *pw, const char *recLog, uint32_t maxRecLog)
{
	if (exists(name))
		return FILEEXISTS;
	if (recLog[0] && exists(recLog))
		return RECLOGFILEEXISTS;
	DB *d = calloc(1, sizeof *d);
	memcpy(d->h.magic, "DB4S", 4);
	d->h.keyLth = keyLth;
	d->h.maxRecLth = maxRecLth;
	d->h.blkSize = blkSize;
	d->h.sizeFld = sizeFld;
	d->h.dataComp = bDataComp;
	d->h.keyComp = bKeyComp;
	d->h.compType = cf;
	d->h.backDoor = bBackDoor;
	d->h.encrypted = pw[0] != 0;
	snprintf(d->h.password, sizeof d->h.password, "%s", pw);
	if (recLog[0])
	{
		snprintf(d->h.recLog, PATHMAX, "%s", recLog);
		d->h.logActive = 1;
		d->h.maxRecLog = maxRecLog ? maxRecLog : 1 << 20;
		log_create(recLog, name, pw, 0);
	}
	int16_t rc = db_write(d, name) ? FILENOTFOUNDORCANTOPEN : OK;
	db_free(d);
	return rc;
}

int16_t DllDestroy(const char *name, uint32_t *hr)
{
	ENTER;
	if (!exists(name))
		return FILENOTFOUNDORCANTOPEN;
	if (is_open(name))
		return MULTIUSERS;
	return unlink(name) ? FILENOTFOUNDORCANTOPEN : OK;
}

static int by_name(const void *a, const void *b)
{
	return strcmp(*(char * const *) a, *(char * const *) b);
}

int16_t DllDatabaseList(const char *pattern, uint8_t *pOut, uint32_t dwOutLen, uint32_t *pdwActual, uint32_t *pdwNeededLen,
	int16_t *pnEntriesReturned, uint8_t bWantDir, uint32_t *hr)
{
	ENTER;
	*pdwActual = *pdwNeededLen = 0;
	*pnEntriesReturned = 0;
	const char *slash = strrchr(pattern, '/');
	char dir[PATHMAX], path[2 * PATHMAX];
	snprintf(dir, PATHMAX, "%.*s", slash ? (int) (slash - pattern + 1) : 0, pattern);
	DIR *dp = opendir(slash ? dir : ".");
	if (!dp)
		return FILENOTFOUNDORCANTOPEN;
	char **aNames = NULL;
	int n = 0;
	for (struct dirent *e; (e = readdir(dp)); )
	{
		snprintf(path, sizeof path, "%s%s", dir, e->d_name);
		char magic[4] = { 0 };
		FILE *f = fnmatch(slash ? slash + 1 : pattern, e->d_name, 0) ? NULL : fopen(path, "rb");
		if (f && fread(magic, 4, 1, f) == 1 && !memcmp(magic, "DB4S", 4))
		{
			aNames = realloc(aNames, (n + 1) * sizeof *aNames);
			aNames[n++] = strdup(e->d_name);
		}
		if (f)
			fclose(f);
	}
	closedir(dp);
	qsort(aNames, n, sizeof *aNames, by_name);
	for (int i = 0; i < n; i++)
	{
		uint32_t l = (uint32_t) snprintf(path, sizeof path, "%s%s", bWantDir ? dir : "", aNames[i]) + 1;
		if (*pdwNeededLen == *pdwActual && *pdwActual + l <= dwOutLen)
		{
			memcpy(pOut + *pdwActual, path, l);
			*pdwActual += l;
			(*pnEntriesReturned)++;
		}
		*pdwNeededLen += l;
		free(aNames[i]);
	}
	free(aNames);
	return *pdwActual < *pdwNeededLen ? BUFFERTOOSMALL : OK;
}

int16_t DllMarkReadOnly(const char *name, uint8_t bMark, uint32_t *hr)
{
	ENTER;
	GETDB(name);
	d->h.permRO = bMark;
	db_save(d);
	db_put(d);
	return OK;
}

static int16_t log_append_entries(FILE *f, const char *path)
{
	uint32_t len;
	uint8_t *p = read_file(path, &len);
	if (!p || len < sizeof(LOGHDR))
	{
		free(p);
		return UNABLEOPENRECLOG;
	}
	fwrite(p + sizeof(LOGHDR), 1, len - sizeof(LOGHDR), f);
	free(p);
	return OK;
}

int16_t DllSetRecordLoggingRenameDatabase(const char *oldName, const char *newName, const char *newRecLog, const char *aArchives,
	int16_t nArcFiles, uint32_t *hr)
{
	ENTER;
	if (!exists(oldName))
		return FILENOTFOUNDORCANTOPEN;
	if (exists(newName))
		return FILEEXISTS;
	if (is_open(oldName))
		return MULTIUSERS;
	GETDB(oldName);
	LOGHDR lh;
	if (newRecLog[0] && d->h.recLog[0] && !log_header(d->h.recLog, &lh))
	{
		snprintf(lh.db, PATHMAX, "%s", newName);
		char path[PATHMAX];
		snprintf(path, PATHMAX, "%s.new", newRecLog);
		FILE *f = fopen(path, "wb");
		fwrite(&lh, sizeof lh, 1, f);
		for (int i = 0; i < nArcFiles; i++, aArchives += strlen(aArchives) + 1)
			log_append_entries(f, aArchives);
		log_append_entries(f, d->h.recLog);
		fclose(f);
		unlink(d->h.recLog);
		rename(path, newRecLog);
		snprintf(d->h.recLog, PATHMAX, "%s", newRecLog);
	}
	int16_t rc = db_write(d, newName) ? FILENOTFOUNDORCANTOPEN : OK;
	if (!rc)
		unlink(oldName);
	db_put(d);
	return rc;
}

int16_t DllSetRecordLoggingCopyDatabase(const char *newName, const char *newRecLog, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	DBSESS;
	if (exists(newName))
		return FILEEXISTS;
	if (newRecLog[0] && exists(newRecLog))
		return RECLOGFILEEXISTS;
	HDR h = d->h;
	snprintf(d->h.recLog, PATHMAX, "%s", newRecLog);
	d->h.logActive = newRecLog[0] != 0;
	if (newRecLog[0])
		log_create(newRecLog, newName, d->h.password, 0);
	int16_t rc = db_write(d, newName) ? FILENOTFOUNDORCANTOPEN : OK;
	d->h = h;
	return rc;
}

//----------------------------------------------------------------
// Status and text
//----------------------------------------------------------------
static int16_t put_stats(DB *d, uint8_t *pOut, uint16_t wOutLth, uint8_t bClear)
{
	uint32_t a[5] = { d->n, d->h.stats[READS], d->h.stats[ADDS], d->h.stats[UPDATES], d->h.stats[DELETES] };
	for (uint32_t i = 0; i < 5 && (i + 1) * 4 <= wOutLth; i++)
		memcpy(pOut + i * 4, &a[i], 4);
	if (bClear)
	{
		memset(d->h.stats, 0, sizeof d->h.stats);
		db_save(d);
	}
	return OK;
}

int16_t DllGetDatabaseStats(const char *name, uint8_t *pOut, uint16_t wOutLth, int16_t nVersion, uint8_t bClear, uint32_t *hr)
{
	ENTER;
	if (nVersion != 1)
		return WRONGVER;
	GETDB(name);
	put_stats(d, pOut, wOutLth, bClear);
	db_put(d);
	return OK;
}

int16_t DllGetOpenDatabaseStats(uint8_t *pOut, uint16_t wOutLth, int16_t nVersion, uint8_t bClear, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	DBSESS;
	return nVersion != 1 ? WRONGVER : put_stats(d, pOut, wOutLth, bClear);
}

int16_t DllGetStatus(uint8_t *pOut, uint16_t wOutLth, int16_t nVersion, uint32_t *hr)
{
	ENTER;
	if (nVersion != 1)
		return WRONGVER;
	uint32_t a[2] = { 0, 0 };
	for (SESS *s = g_sess; s; s = s->next)
		a[0]++;
	for (DB *d = g_dbs; d; d = d->next)
		a[1]++;
	memcpy(pOut, a, wOutLth < 8 ? wOutLth / 4 * 4 : 8);
	return OK;
}

static int16_t error_text(int16_t rc, uint16_t *pOut, uint32_t wMaxLth, int bShort)
{
	char str[64];
	snprintf(str, sizeof str, "Unknown return code %d", rc);
	for (size_t i = 0; i < sizeof g_aText / sizeof g_aText[0]; i++)
		if (g_aText[i].rc == rc)
			snprintf(str, sizeof str, "%s", bShort ? g_aText[i].strName : g_aText[i].strText);
	size_t n = strlen(str);
	if (n + 1 > wMaxLth)
		return BUFFERTOOSMALL;
	for (size_t i = 0; i <= n; i++)
		pOut[i] = (uint8_t) str[i];
	return OK;
}

int16_t DllGetErrorText(int16_t rc, uint16_t *pOut, uint32_t wMaxLth, int16_t nLCID, uint32_t *hr)
{
	ENTER;
	return error_text(rc, pOut, wMaxLth, 0);
}

int16_t DllGetShortErrorText(int16_t rc, uint16_t *pOut, uint32_t wMaxLth, int16_t nLCID, uint32_t *hr)
{
	ENTER;
	return error_text(rc, pOut, wMaxLth, 1);
}

int16_t DllLockServer(uint8_t bLock, uint32_t *hr, void **Token)
{
	ENTER;
	g_nLocks += bLock ? 1 : g_nLocks > 0 ? -1 : 0;
	return OK;
}

int16_t DllStatusIsInterfaceSupported(const uint8_t *refid, uint32_t *hr)
{
	static const uint8_t aIDB4SRLUDU[16] = { 199, 224, 74, 111, 22, 104, 181, 67, 138, 30, 57, 84, 197, 25, 53, 150 };
	ENTER;
	if (!memcmp(refid, aIDB4SRLUDU, 16))
		return OK;
	*hr = E_NOINTERFACE;
	return COMERROR;
}

//----------------------------------------------------------------
// Compress
//----------------------------------------------------------------
enum { P_BLKSIZE, P_KEYLTH, P_FREEDATA, P_FREEINDEX, P_USEEXISTCOMP, P_DATACOMP, P_KEYCOMP, P_BUFSIZE, P_COMPTYPE,
	P_USEEXISTRECLOG, P_MAXRECLOG, P_CHGENCRYPTION, P_BACKDOOR };

int16_t DllEncryptCompress(const char *name, const uint32_t *pParms, uint32_t *pdwKeyLth, const char *recLog, const char *curPw,
	const char *newPw, uint32_t *hr, void **Token)
{
	ENTER;
	*Token = NULL;
	*pdwKeyLth = 0;
	GETDB(name);
	int16_t rc = d->nSess ? MULTIUSERS : d->h.encrypted && strcmp(curPw, d->h.password) ? INVSECTOKEN : OK;
	if (!rc)
	{
		SESS *s = sess_new(S_COMPRESS, name);
		memcpy(s->parms, pParms, sizeof s->parms);
		snprintf(s->newPw, sizeof s->newPw, "%s", newPw);
		snprintf(s->recLog, PATHMAX, "%s", recLog);
		*pdwKeyLth = pParms[P_KEYLTH] ? pParms[P_KEYLTH] : d->h.keyLth;
		*Token = s;
	}
	db_put(d);
	return rc;
}

int16_t DllCompressNext(uint8_t *pResp, uint16_t wOutLth, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	SESS *s = sess_live(token, bConnected);
	if (!s)
		return FILENOTFOUNDORCANTOPEN;
	if (s->kind != S_COMPRESS)
		return NOTCOMPRESSING;
	if (s->done)
		return EOF;
	GETDB(s->path);
	uint32_t *p = s->parms, K = d->h.keyLth, newK = p[P_KEYLTH] ? p[P_KEYLTH] : K, min = newK < K ? newK : K;
	for (uint32_t i = 1; i < d->n && newK < K; i++)
		if (!memcmp(d->recs[i - 1].p, d->recs[i].p, newK))
		{
			db_put(d);
			return ONFILE;
		}
	for (uint32_t i = 0; i < d->n; i++)
	{
		REC *r = &d->recs[i];
		uint8_t *q = calloc(newK + r->n - K + 1, 1);
		memcpy(q, r->p, min);
		memcpy(q + newK, r->p + K, r->n - K);
		free(r->p);
		r->p = q;
		r->n = newK + r->n - K;
	}
	d->h.keyLth = newK;
	d->h.blkSize = p[P_BLKSIZE] ? p[P_BLKSIZE] : d->h.blkSize;
	if (!p[P_USEEXISTCOMP])
	{
		d->h.dataComp = (uint8_t) p[P_DATACOMP];
		d->h.keyComp = (uint8_t) p[P_KEYCOMP];
	}
	d->h.compType = (int16_t) p[P_COMPTYPE];
	if (!p[P_USEEXISTRECLOG])
	{
		snprintf(d->h.recLog, PATHMAX, "%s", s->recLog);
		d->h.logActive = s->recLog[0] != 0;
		d->h.maxRecLog = p[P_MAXRECLOG] ? p[P_MAXRECLOG] : d->h.maxRecLog;
		if (s->recLog[0] && !exists(s->recLog))
			log_create(s->recLog, s->path, p[P_CHGENCRYPTION] ? s->newPw : d->h.password, 0);
	}
	if (p[P_CHGENCRYPTION])
	{
		snprintf(d->h.password, sizeof d->h.password, "%s", s->newPw);
		d->h.encrypted = s->newPw[0] != 0;
		d->h.backDoor = (uint8_t) p[P_BACKDOOR];
	}
	char path[PATHMAX + 8];
	snprintf(path, sizeof path, "%s.cmp", s->path);
	int16_t rc = db_write(d, path) || rename(path, s->path) ? FILENOTFOUNDORCANTOPEN : OK;
	if (!rc && wOutLth >= 4)
		memcpy(pResp, &d->n, 4);
	db_put(d);
	s->done = 1;
	return rc;
}

int16_t DllRecoverCompress(const char *name, uint8_t *pbCompressed, uint32_t *hr)
{
	ENTER;
	*pbCompressed = 0;
	GETDB(name);
	*pbCompressed = d->h.dataComp;
	db_put(d);
	return OK;
}

//----------------------------------------------------------------
// Hi-speed: the roll-back copy is the file name with ".rbk" added.
//----------------------------------------------------------------
static const char *rbk(const char *name)
{
	static char path[PATHMAX + 8];
	snprintf(path, sizeof path, "%s.rbk", name);
	return path;
}

int16_t DllHiSpeed(uint8_t bCopy, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	DBSESS;
	if (d->nSess != 1)
		return HISPEED;
	db_write(d, rbk(d->path));
	d->h.hsTime = (uint32_t) time(NULL);
	db_save(d);
	return OK;
}

int16_t DllLoSpeed(void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	DBSESS;
	if (unlink(rbk(d->path)))
		return NOTHISPEEDMODE;
	d->h.hsTime = 0;
	db_save(d);
	return OK;
}

int16_t DllRecoverHiSpeed(const char *name, uint32_t *hr)
{
	ENTER;
	if (!exists(rbk(name)))
		return NOTHISPEEDMODE;
	if (is_open(name))
		return MULTIUSERS;
	return rename(rbk(name), name) ? FILENOTFOUNDORCANTOPEN : OK;
}

int16_t DllGetHiSpeedRollBackDate(const char *name, uint32_t *pdwTime, uint16_t *pDate, uint16_t nMaxLth, uint32_t *hr)
{
	ENTER;
	*pdwTime = 0;
	if (!exists(rbk(name)))
		return NOTHISPEEDMODE;
	GETDB(name);
	*pdwTime = d->h.hsTime;
	db_put(d);
	time_t t = *pdwTime;
	struct tm tm;
	char str[32];
	gmtime_r(&t, &tm);
	size_t n = strftime(str, sizeof str, "%Y-%m-%d %H:%M:%S", &tm);
	if (n + 1 > nMaxLth)
		return BUFFERTOOSMALL;
	for (size_t i = 0; i <= n; i++)
		pDate[i] = (uint8_t) str[i];
	return OK;
}

//----------------------------------------------------------------
// Encrypted databases
//----------------------------------------------------------------
int16_t DllEncryptCreateDatabaseEncrypt(const char *name, uint32_t dwKeyLth, uint32_t dwMaxRecLth, uint32_t dwCompBDSizeLen,
	uint32_t dwBlkSize, uint32_t dwMaxDataCache, uint32_t dwMaxIndexCache, int16_t cf, const char *pw, const char *recLog,
	uint32_t dwMaxRecLog, uint32_t *hr)
{
	ENTER;
	return create_db(name, dwKeyLth, dwMaxRecLth, dwCompBDSizeLen >> 24, (dwCompBDSizeLen >> 16) & 0xFF, (dwCompBDSizeLen >> 8) & 0xFF,
		dwBlkSize, dwCompBDSizeLen & 0xFF, cf, pw, recLog, dwMaxRecLog);
}

int16_t DllEncryptGetChallenge(const char *name, uint32_t *pdwChallenge, int16_t *pnYear, int16_t *pnMonth, int16_t *pnDay,
	int16_t *pnHour, int16_t *pnMinute, int16_t *pnSecond, uint32_t *hr)
{
	static int bSeeded;
	ENTER;
	*pdwChallenge = 0;
	*pnYear = *pnMonth = *pnDay = *pnHour = *pnMinute = *pnSecond = 0;
	GETDB(name);
	int bEncrypted = d->h.encrypted;
	db_put(d);
	if (!bEncrypted)
		return NOTENCRYPTED;
	if (!bSeeded++)
		srand((unsigned) time(NULL) ^ (unsigned) getpid());
	*pdwChallenge = (uint32_t) rand() << 16 ^ (uint32_t) rand();
	SDT t;
	put_sdt(&t, (uint32_t) time(NULL));
	*pnYear = t.nYear; *pnMonth = t.nMonth; *pnDay = t.nDay;
	*pnHour = t.nHour; *pnMinute = t.nMinute; *pnSecond = t.nSecond;
	return OK;
}

/* Checks the response to a challenge and hands out the token as 16-bit chars with its '\0'. */
static int16_t sec_token(const char *token, uint32_t dwChallenge, const DTH *dt, uint32_t dwResp, uint16_t *pOut,
	int16_t *pnChars, int16_t nMaxChars)
{
	uint32_t sum = 0;
	*pnChars = 0;
	for (const char *p = token; *p; p++)
		sum += (uint8_t) *p;
	int64_t diff = (int64_t) dth_time(dt) - (int64_t) time(NULL);
	if (diff > 300 || diff < -300)
		return INVCHALRESP;
	if (dwResp != (dwChallenge ^ sum))
		return INVSECTOKEN;
	*pnChars = (int16_t) strlen(token) + 1;
	if (*pnChars > nMaxChars)
		return BUFFERTOOSMALL;
	for (int i = 0; i < *pnChars; i++)
		pOut[i] = (uint8_t) token[i];
	return OK;
}

int16_t DllEncryptGetSecToken(const char *name, uint32_t dwChallenge, const DTH *dt, uint32_t dwResp, uint16_t *pSecToken,
	int16_t *pnSecTokenChars, int16_t nMaxSecTokenChars, uint32_t *hr)
{
	ENTER;
	*pnSecTokenChars = 0;
	GETDB(name);
	int16_t rc = !d->h.encrypted ? NOTENCRYPTED : sec_token(d->h.password, dwChallenge, dt, dwResp, pSecToken, pnSecTokenChars, nMaxSecTokenChars);
	db_put(d);
	return rc;
}

int16_t DllEncryptGetSecTokenLogFile(const char *logName, uint32_t dwChallenge, const DTH *dt, uint32_t dwResp, uint16_t *pSecToken,
	int16_t *pnSecTokenChars, int16_t nMaxSecTokenChars, uint32_t *hr)
{
	ENTER;
	*pnSecTokenChars = 0;
	LOGHDR lh;
	if (log_header(logName, &lh))
		return UNABLEOPENRECLOG;
	return !lh.token[0] ? NOTENCRYPTED : sec_token(lh.token, dwChallenge, dt, dwResp, pSecToken, pnSecTokenChars, nMaxSecTokenChars);
}

int16_t DllEncryptChangeSecToken(const char *name, const char *curToken, const char *newToken, uint32_t *hr)
{
	ENTER;
	GETDB(name);
	int16_t rc = !d->h.encrypted ? NOTENCRYPTED : strcmp(curToken, d->h.password) ? INVSECTOKEN : OK;
	if (!rc)
	{
		snprintf(d->h.password, sizeof d->h.password, "%s", newToken);
		db_save(d);
	}
	db_put(d);
	return rc;
}

int16_t DllEncryptChangeSecTokenLogFile(const char *logName, const char *curToken, const char *newToken, uint32_t *hr)
{
	ENTER;
	LOGHDR lh;
	if (log_header(logName, &lh))
		return UNABLEOPENRECLOG;
	if (!lh.token[0])
		return NOTENCRYPTED;
	if (strcmp(curToken, lh.token))
		return INVSECTOKEN;
	snprintf(lh.token, sizeof lh.token, "%s", newToken);
	return log_write_header(logName, &lh, "r+b") ? UNABLEOPENRECLOG : OK;
}

int16_t DllEncryptGetFailedOpenAttempts(const char *name, uint8_t *pOut, uint32_t *pdwOutLth, uint32_t dwMaxOutLth, uint32_t *hr)
{
	ENTER;
	*pdwOutLth = 0;
	GETDB(name);
	*pdwOutLth = (d->h.nFailed < dwMaxOutLth / 4 ? d->h.nFailed : dwMaxOutLth / 4) * 4;
	memcpy(pOut, d->h.failed, *pdwOutLth);
	db_put(d);
	return OK;
}

//----------------------------------------------------------------
// Record logging
//----------------------------------------------------------------
int16_t DllSetRecordLoggingCreateDatabaseRecordLogging(const char *name, uint32_t dwKeyLth, uint32_t dwMaxRecLth, uint16_t wCompress,
	uint32_t dwBlkSize, uint32_t dwMaxDataCache, uint32_t dwMaxIndexCache, uint8_t nSizeLenFld, int16_t cf, const char *recLog,
	uint32_t dwMaxRecLog, uint32_t *hr)
{
	ENTER;
	return create_db(name, dwKeyLth, dwMaxRecLth, wCompress >> 8, wCompress & 0xFF, 0, dwBlkSize, nSizeLenFld, cf, "", recLog, dwMaxRecLog);
}

int16_t DllSetRecordLoggingSetRecordLogging(const char *name, uint8_t bLogRecords, uint32_t *hr)
{
	ENTER;
	GETDB(name);
	int16_t rc = !d->h.recLog[0] ? RECLOGNOTENABLED : d->h.logActive == (bLogRecords != 0) ? RECLOGSTATEEXISTS : OK;
	if (!rc)
	{
		d->h.logActive = bLogRecords != 0;
		db_save(d);
	}
	db_put(d);
	return rc;
}

int16_t DllSetRecordLoggingResetRecordLog(const char *name, const char *archive, uint32_t *hr)
{
	ENTER;
	GETDB(name);
	LOGHDR lh;
	int16_t rc = !d->h.recLog[0] ? RECLOGNOTENABLED : exists(archive) ? RECLOGARCHIVEEXISTS
		: log_header(d->h.recLog, &lh) || rename(d->h.recLog, archive) ? UNABLEOPENRECLOG : OK;
	if (!rc)
		log_create(d->h.recLog, name, lh.token, 1);
	db_put(d);
	return rc;
}

int16_t DllSetRecordLoggingSetRecordLogUserData(int16_t nDataLth, const uint8_t *pData, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	DBSESS;
	free(s->ud);
	s->ud = nDataLth > 0 ? dup_pad(pData, nDataLth, 0) : NULL;
	s->udl = nDataLth > 0 ? nDataLth : 0;
	return OK;
}

int16_t DllSetRecordLoggingAddUserRecord(int16_t nDataLth, const uint8_t *pData, void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	DBSESS;
	return user_rec(s, pData, nDataLth, s->ud, s->udl);
}

int16_t DllSetRecLogUserDataUpdateAddUserRecord(int16_t nDataLth, const uint8_t *pData, int16_t nUserDataLth, const uint8_t *pUserData,
	void *token, uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	DBSESS;
	return user_rec(s, pData, nDataLth, pUserData, nUserDataLth);
}

int16_t DllSetRecordLogging2AttachRecLogFile(const char *name, const char *recLog, uint8_t bCreateNewRecLog, uint32_t *hr)
{
	ENTER;
	GETDB(name);
	LOGHDR lh;
	int16_t rc = !recLog[0] ? OK : bCreateNewRecLog ? (exists(recLog) ? RECLOGFILEEXISTS : log_create(recLog, name, d->h.password, 0) ? UNABLECREATERECLOGFILE : OK)
		: log_header(recLog, &lh) ? UNABLEOPENRECLOG : OK;
	if (!rc)
	{
		snprintf(d->h.recLog, PATHMAX, "%s", recLog);
		d->h.logActive = recLog[0] != 0;
		db_save(d);
	}
	db_put(d);
	return rc;
}

int16_t DllSetRecordLogging2DetachRecLogFile(const char *name, uint32_t *hr)
{
	ENTER;
	GETDB(name);
	int16_t rc = d->h.recLog[0] ? OK : RECLOGNOTENABLED;
	d->h.recLog[0] = 0;
	d->h.logActive = 0;
	db_save(d);
	db_put(d);
	return rc;
}

int16_t DllEncryptGetRecordLogStatus(const char *name, uint8_t *pbActive, uint8_t *pbEnabled, uint32_t *pdwBufSize, uint8_t *pOutName,
	uint32_t *pdwOutChars, uint32_t dwMaxChars, uint8_t *pbReset, SDT *pDateTime, uint8_t *pbEncrypted, uint32_t *hr)
{
	ENTER;
	*pbActive = *pbEnabled = *pbReset = *pbEncrypted = 0;
	*pdwBufSize = *pdwOutChars = 0;
	put_sdt(pDateTime, 0);
	GETDB(name);
	LOGHDR lh;
	*pbEnabled = d->h.recLog[0] != 0;
	*pbActive = *pbEnabled && d->h.logActive;
	*pdwBufSize = d->h.maxRecLog;
	*pbEncrypted = d->h.encrypted;
	*pdwOutChars = (uint32_t) strlen(d->h.recLog);
	if (*pbEnabled && !log_header(d->h.recLog, &lh))
	{
		*pbReset = lh.reset;
		put_sdt(pDateTime, lh.time);
	}
	int16_t rc = *pdwOutChars > dwMaxChars ? BUFFERTOOSMALL : OK;
	if (!rc)
		memcpy(pOutName, d->h.recLog, *pdwOutChars < dwMaxChars ? *pdwOutChars + 1 : *pdwOutChars);
	db_put(d);
	return rc;
}

//----------------------------------------------------------------
// Reading record logs
//----------------------------------------------------------------

/* Opens a reading session on a log; the name handed out is the log's own or its database's. */
static int16_t open_log(const char *path, const char *pw, const char *token, uint8_t bTimeInput, const DTH *pStart, int bLogName,
	uint8_t *pOutName, uint32_t *pdwOutChars, uint32_t dwMaxChars, SDT *pOutDateTime, void **Token)
{
	LOGHDR lh;
	if (log_header(path, &lh))
		return UNABLEOPENRECLOG;
	if (!pw)
		pw = lh.token;
	if (pw[0] && strcmp(token, pw))
		return INVSECTOKEN;
	const char *name = bLogName ? path : lh.db;
	*pdwOutChars = (uint32_t) strlen(name);
	if (*pdwOutChars > dwMaxChars)
		return BUFFERTOOSMALL;
	memcpy(pOutName, name, *pdwOutChars < dwMaxChars ? *pdwOutChars + 1 : *pdwOutChars);
	put_sdt(pOutDateTime, lh.time);
	SESS *s = sess_new(S_LOG, path);
	s->buf = read_file(path, &s->len);
	s->pos = sizeof(LOGHDR);
	s->start = bTimeInput ? dth_time(pStart) : 0;
	*Token = s;
	return OK;
}

int16_t DllEncryptOpenRecordLog(const char *name, uint8_t bTimeInput, const DTH *pInDateTime, uint8_t *pOutLogFileName,
	uint32_t *pdwOutChars, uint32_t dwMaxChars, SDT *pOutDateTime, const char *token, uint32_t *hr, void **Token)
{
	ENTER;
	*Token = NULL;
	*pdwOutChars = 0;
	GETDB(name);
	int16_t rc = !d->h.recLog[0] ? RECLOGNOTENABLED : open_log(d->h.recLog, d->h.password, token, bTimeInput, pInDateTime, 1,
		pOutLogFileName, pdwOutChars, dwMaxChars, pOutDateTime, Token);
	db_put(d);
	return rc;
}

int16_t DllEncryptOpenRecordLogArchive(const char *archive, uint8_t bTimeInput, const DTH *pInDateTime, uint8_t *pDatabaseFileName,
	uint32_t *pdwOutChars, uint32_t dwMaxChars, SDT *pOutDateTime, const char *token, uint32_t *hr, void **Token)
{
	ENTER;
	*Token = NULL;
	*pdwOutChars = 0;
	return open_log(archive, NULL, token, bTimeInput, pInDateTime, 0, pDatabaseFileName, pdwOutChars, dwMaxChars, pOutDateTime, Token);
}

int16_t DllEncryptOpenRecordLogDisconnected(const char *logName, uint32_t dwBufLth, uint8_t bTimeInput, const DTH *pInDateTime,
	uint8_t *pDatabaseFileName, uint32_t *pdwOutChars, uint32_t dwMaxChars, SDT *pOutDateTime, const char *token, uint32_t *hr, void **Token)
{
	ENTER;
	*Token = NULL;
	*pdwOutChars = 0;
	return open_log(logName, NULL, token, bTimeInput, pInDateTime, 0, pDatabaseFileName, pdwOutChars, dwMaxChars, pOutDateTime, Token);
}

int16_t DllReadRecordLogNextRecordLogRecord(uint8_t *pOut, uint32_t *pdwOutLth, uint32_t dwMaxLth, SDT *pDateOut, void *token,
	uint8_t *bConnected, uint32_t *hr)
{
	ENTER;
	*pdwOutLth = 0;
	SESS *s = sess_live(token, bConnected);
	if (!s)
		return FILENOTFOUNDORCANTOPEN;
	if (s->kind != S_LOG)
		return RECLOGNOTOPEN;
	for (;;)
	{
		if (s->pos + 13 > s->len)
			return EOF;
		const uint8_t *e = s->buf + s->pos;
		uint32_t t = getle(e, 4), n = 9 + getle(e + 5, 4) + getle(e + 9, 4);
		if (t >= s->start)
		{
			*pdwOutLth = n;
			if (n > dwMaxLth)
				return BUFFERTOOSMALL;
			memcpy(pOut, e + 4, n);
			put_sdt(pDateOut, t);
		}
		s->pos += 4 + n;
		if (t >= s->start)
			return OK;
	}
}

int16_t DllReadRecordLogCloseRecordLog(void *token, uint32_t *hr)
{
	ENTER;
	SESS *s = sess_find(token);
	if (!s || s->kind != S_LOG)
		return RECLOGNOTOPEN;
	sess_free(s);
	return OK;
}
