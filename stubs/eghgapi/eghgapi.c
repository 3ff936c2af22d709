/*
 * eghgapi.c - STAND-IN for the edge engine's native library (eghgapiWin).
 *
 * The engine is a host program that cannot be had here. This small library plays it so that the
 * suite's own code (RTedge's edge_API and edge_FW, and the programs built on them) can run:
 *  - one engine is one memory-mapped file shared by every process that uses it; its path comes
 *    from the environment variable EGHGAPI_SHM (default /dev/shm/eghgapi);
 *  - tags, services, mailboxes, datasets and collectors live in that file;
 *  - a process that calls EgInit gets a thread that takes its service mailbox's messages: the
 *    framework signals (EGDEFINE.EGFW_SIGNAL) are kept here for edge_FW's _EgFW_Get* calls, every
 *    other number goes to the message callback;
 *  - services are started as processes (a .exe through mono), collectors run as threads of the
 *    process that created them, logs go to stderr.
 * Nothing more: no priorities, no real-time scheduling, no remote nodes, no I/O ports.
 * Built by RTedge.csproj as libeghgapiWin.so beside the assemblies.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <pthread.h>
#include <spawn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <sys/wait.h>
#include <time.h>
#include <unistd.h>

/* status codes: RTedge edge_API.EG_STATUS */
#define EG_NO_ERROR         0
#define EG_ERR_PARAM        ((int)0x80000001u)
#define EG_ERR_FULL         ((int)0x80000002u)
#define EG_ERR_TIMEOUT      ((int)0x80000003u)
#define EG_ERR_SHM          ((int)0x80000004u)
#define EG_ERR_EXIST        ((int)0x80000005u)
#define EG_ERR_NOT_EXIST    ((int)0x80000006u)
#define EG_ERR_MBOX_FULL    ((int)0x80000007u)
#define EG_ERR_SIZE         ((int)0x80000008u)
#define EDGE_TTABLE_NOEMPTY ((int)0x80000501u)
#define ERR_TAG_EXIST       ((int)0x80000502u)
#define ERR_TAG_NOT_EXIST   ((int)0x80000503u)

/* framework signals: RTedge EGDEFINE.EGFW_SIGNAL */
enum {
	SIG_EGFW_ADD_REFTAG = 1001, SIG_EGFW_ADD_REFTAG_OUT, SIG_EGFW_ADD_REFTAG_IN, SIG_EGFW_ADD_COLLECTOR,
	SIG_EGFW_ADD_REFCOLLECTOR, SIG_EGFW_ADD_MAILBOX, SIG_EGFW_ADD_MESSAGE, SIG_EGFW_ADD_TAGTRIGGER,
	SIG_EGFW_GET_TAGTRIGGER_INFO_BEGIN, SIG_EGFW_PROTECTOWN_REQ, SIG_EGFW_INITEND_REQ
};
#define MESS_TAGTRIGGER_UPDATE 2000
#define STATE2DEPEND_INITEND   0x10

/* tag type codes 1..14 (shared/DESIGN.md) */
enum { T_BOOL = 1, T_INT8, T_UINT8, T_INT16, T_UINT16, T_INT32, T_UINT32, T_INT64, T_UINT64, T_FLOAT, T_DOUBLE,
	T_STRING, T_SEGMENT, T_FIFO };
static const uint16_t type_size[] = { 0, 1, 1, 1, 2, 2, 4, 4, 8, 8, 4, 8, 256, 0, 0 };

#define NAME_LEN   64   /* tag names, addresses */
#define SNAME_LEN  32   /* service, mailbox, dataset and collector names */
#define SERV_NAME_MAX 24 /* a service's name as edge_FW's buffers hand it back */
#define TAG_MAX    8192
#define SERV_MAX   128
#define MBOX_MAX   256
#define DSET_MAX   128
#define DLINK_MAX  128
#define CLCT_MAX   128
#define POOL_SIZE  (64u * 1024u * 1024u)
#define MAGIC      0x45474847u
#define KIND_TAG 0
#define KIND_SERVICE 1
#define KIND_MAILBOX 2
#define KIND_DATASET 3
#define KIND_COLLECTOR 4

typedef struct { char name[NAME_LEN]; uint16_t type, size, recs, attr; char source[NAME_LEN]; char comment[128];
	uint64_t hash; uint32_t off; uint16_t head, num; } tag_t;
typedef struct { char name[SNAME_LEN]; char path[256]; char arg[512]; char node[SNAME_LEN]; int64_t pid; } serv_t;
/* a ring of row records: write_pos == read_pos is empty, so it holds row - 1 at most */
typedef struct { char name[SNAME_LEN]; uint32_t col, row, off, wpos, rpos, used; } mbox_t;
typedef struct { char name[SNAME_LEN]; uint32_t n, total; int32_t tag[DLINK_MAX]; uint32_t off[DLINK_MAX]; } dset_t;
typedef struct { char name[SNAME_LEN]; char owner[SNAME_LEN]; uint32_t interval, col, row; uint8_t prio; int32_t dset; } clct_t;
typedef struct { char sender[SNAME_LEN]; int32_t no; uint32_t len; } rec_t;

typedef struct {
	uint32_t magic;
	pthread_mutex_t lock;
	char rtcd[SNAME_LEN];
	uint32_t ntag, nserv, nmbox, ndset, nclct, pool_used;
	/* limits: EgTagInit and _EgSysDefSetting */
	uint32_t tag_lim, serv_lim, mbox_lim, dset_lim, dlink_lim, clct_lim, c2c_col, c2c_row;
	tag_t tag[TAG_MAX];
	serv_t serv[SERV_MAX];
	mbox_t mbox[MBOX_MAX];
	dset_t dset[DSET_MAX];
	clct_t clct[CLCT_MAX];
	uint8_t pool[POOL_SIZE];
} shm_t;

/* marshalled structures: the same layouts as RTedge's C# structs (Pack = 1) */
#pragma pack(push, 1)
typedef struct { char Name[NAME_LEN]; uint16_t Type, Size, RecordCount, Remain; char Source[NAME_LEN];
	char Comment[128]; uint64_t Hash; } EGTAGINFO;
typedef struct { char Name[SNAME_LEN]; char Path[256]; char Arg[512]; char NodeName[SNAME_LEN];
	char MailboxName[SNAME_LEN]; } EGSERVINFO;
typedef struct { char Name[SNAME_LEN]; uint32_t ColSize, RowSize, write_pos, read_pos, record_num; } EGMBOXINFO;
typedef struct { char Name[SNAME_LEN]; uint32_t ItemNum; } EGDSETINFO;
typedef struct { char Name[SNAME_LEN]; char OwnerName[SNAME_LEN]; uint32_t Interval; uint8_t Priority;
	uint32_t ColSize, RowSize; char DatasetName[SNAME_LEN]; } EGCLCTINFO;
typedef struct { uint32_t dwMboxNo, dwSize; } RTCDMEMINFO;
typedef struct { uint32_t v[15]; } EDGESYSTEMCONFIG;
typedef struct { char Name[NAME_LEN]; uint16_t Type, Size; char Address[NAME_LEN]; void *Entry; uint8_t byOldVal[8]; } EGTAGREF;
typedef struct { char CollectorName[SNAME_LEN]; uint32_t dwColSize, dwRowSize; char DatasetName[SNAME_LEN]; } EGCOLLECTORREF;
typedef struct { char MailBoxName[SNAME_LEN]; uint32_t dwColSize, dwRowSize; RTCDMEMINFO MemInfo; } EGMAILBOX;
typedef struct { char Name[NAME_LEN]; uint16_t Type, Size; char Address[NAME_LEN]; void *Entry; uint8_t Count; } EGTAGTRIGGER;
typedef struct { char MailBoxName[SNAME_LEN]; uint32_t dwColSize, dwRowSize; } EGWMAILBOXINFO;
#define EGMESSAGEOBJ_SIZE 346
typedef struct { uint8_t b[EGMESSAGEOBJ_SIZE]; } EGMESSAGEOBJ;
#pragma pack(pop)

typedef int (*msgcb_t)(const char *sender, int no, void *data, int size);
typedef void (*voidcb_t)(void);

static shm_t *E;
static pthread_mutex_t attach_lock = PTHREAD_MUTEX_INITIALIZER;

/* ---------------------------------------------------------------- engine file */
static int attach(void)
{
	if (E) return 0;
	pthread_mutex_lock(&attach_lock);
	if (!E) {
		const char *path = getenv("EGHGAPI_SHM");
		if (!path || !*path) path = "/dev/shm/eghgapi";
		int fd = open(path, O_RDWR | O_CREAT, 0666);
		if (fd >= 0) {
			struct stat st;
			flock(fd, LOCK_EX);
			if (fstat(fd, &st) == 0 && (st.st_size >= (off_t)sizeof(shm_t) || ftruncate(fd, sizeof(shm_t)) == 0)) {
				shm_t *m = mmap(NULL, sizeof(shm_t), PROT_READ | PROT_WRITE, MAP_SHARED, fd, 0);
				if (m != MAP_FAILED) {
					if (m->magic != MAGIC) {
						pthread_mutexattr_t a;
						pthread_mutexattr_init(&a);
						pthread_mutexattr_setpshared(&a, PTHREAD_PROCESS_SHARED);
						pthread_mutexattr_setrobust(&a, PTHREAD_MUTEX_ROBUST);
						pthread_mutex_init(&m->lock, &a);
						m->magic = MAGIC;
					}
					E = m;
				}
			}
			flock(fd, LOCK_UN);
			close(fd);
		}
	}
	pthread_mutex_unlock(&attach_lock);
	return E ? 0 : EG_ERR_SHM;
}

static void lock(void)
{
	if (pthread_mutex_lock(&E->lock) == EOWNERDEAD) pthread_mutex_consistent(&E->lock);
}

static void unlock(void) { pthread_mutex_unlock(&E->lock); }

#define ENTER() do { if (attach() != 0) return EG_ERR_SHM; lock(); } while (0)

static void copy(char *dst, const char *src, size_t n)
{
	if (!src) src = "";
	strncpy(dst, src, n - 1);
	dst[n - 1] = 0;
}

static void sleep_ms(long ms)
{
	struct timespec t = { ms / 1000, (ms % 1000) * 1000000L };
	nanosleep(&t, NULL);
}

static long now_ms(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return t.tv_sec * 1000L + t.tv_nsec / 1000000L;
}

static uint32_t limit_of(uint32_t lim, uint32_t max) { return lim ? lim : max; }

static int pool_alloc(uint32_t size, uint32_t *off)
{
	size = (size + 7u) & ~7u;
	if (size > POOL_SIZE - E->pool_used) return EG_ERR_FULL;
	*off = E->pool_used;
	memset(E->pool + E->pool_used, 0, size);
	E->pool_used += size;
	return 0;
}

static void reset(void)
{
	E->ntag = E->nserv = E->nmbox = E->ndset = E->nclct = E->pool_used = 0;
	E->tag_lim = E->serv_lim = E->mbox_lim = E->dset_lim = E->dlink_lim = E->clct_lim = E->c2c_col = E->c2c_row = 0;
	memset(E->tag, 0, sizeof(E->tag));
	memset(E->serv, 0, sizeof(E->serv));
	memset(E->mbox, 0, sizeof(E->mbox));
	memset(E->dset, 0, sizeof(E->dset));
	memset(E->clct, 0, sizeof(E->clct));
}

/* ---------------------------------------------------------------- tags */
static uint64_t hash_of(const char *s)
{
	uint64_t h = 14695981039346656037ull;
	for (; *s; s++) h = (h ^ (uint8_t)*s) * 1099511628211ull;
	return h;
}

static int tag_find(const char *name)
{
	if (!name) return -1;
	uint64_t h = hash_of(name);
	for (uint32_t i = 0; i < E->ntag; i++)
		if (E->tag[i].hash == h && strcmp(E->tag[i].name, name) == 0) return (int)i;
	return -1;
}

static int tag_create(const char *name, uint16_t type, uint16_t size, uint16_t recs, uint16_t attr, const char *addr,
	const char *comment)
{
	if (!name || !*name || strlen(name) >= NAME_LEN || type < T_BOOL || type > T_FIFO) return EG_ERR_PARAM;
	if (tag_find(name) >= 0) return ERR_TAG_EXIST;
	if (E->ntag >= limit_of(E->tag_lim, TAG_MAX)) return EDGE_TTABLE_NOEMPTY;
	if (type_size[type] && (type != T_STRING || size == 0)) size = type_size[type];
	if (size == 0 || (type == T_FIFO && recs == 0)) return EG_ERR_PARAM;
	if (type != T_FIFO) recs = 1;
	tag_t *t = &E->tag[E->ntag];
	memset(t, 0, sizeof(*t));
	if (pool_alloc((uint32_t)size * recs, &t->off) != 0) return EG_ERR_FULL;
	copy(t->name, name, NAME_LEN);
	copy(t->source, addr, NAME_LEN);
	copy(t->comment, comment, sizeof(t->comment));
	t->type = type; t->size = size; t->recs = recs; t->attr = attr;
	t->hash = hash_of(name);
	E->ntag++;
	return 0;
}

static uint8_t *tag_data(tag_t *t) { return E->pool + t->off; }

/* the value a reader sees: a FIFO shows its oldest record */
static uint8_t *tag_value(tag_t *t)
{
	return tag_data(t) + (t->type == T_FIFO ? (uint32_t)t->head * t->size : 0);
}

static int tag_write(int i, const uint8_t *buf, uint32_t len)
{
	tag_t *t = &E->tag[i];
	if (len > t->size) return EG_ERR_SIZE;
	if (t->type == T_FIFO) {
		/* a full FIFO takes a new record only when created to overwrite its oldest (attribute 1) */
		uint16_t slot = (uint16_t)((t->head + t->num) % t->recs);
		if (t->num == t->recs && !(t->attr & 1)) return EG_ERR_FULL;
		if (t->num == t->recs) t->head = (uint16_t)((t->head + 1) % t->recs);
		else t->num++;
		memset(tag_data(t) + (uint32_t)slot * t->size, 0, t->size);
		memcpy(tag_data(t) + (uint32_t)slot * t->size, buf, len);
	} else {
		memset(tag_data(t), 0, t->size);
		memcpy(tag_data(t), buf, len);
	}
	return 0;
}

static void tag_write_named(const char *name, uint8_t v)
{
	int i = tag_find(name);
	if (i >= 0) tag_write(i, &v, 1);
}

static int tag_at(const char *name, uint32_t index)
{
	if (name) return tag_find(name);
	return index < E->ntag ? (int)index : -1;
}

int _EgTagCreate(const char *name, uint16_t type, uint16_t size, uint16_t recs, uint16_t attr, const char *addr,
	const char *comment)
{
	ENTER();
	int r = tag_create(name, type, size, recs, attr, addr, comment);
	unlock();
	return r;
}

int _EgTagGetInfo(const char *name, uint32_t index, EGTAGINFO *out)
{
	ENTER();
	int i = tag_at(name, index), r = ERR_TAG_NOT_EXIST;
	if (i >= 0) {
		tag_t *t = &E->tag[i];
		memset(out, 0, sizeof(*out));
		copy(out->Name, t->name, NAME_LEN);
		copy(out->Source, t->source, NAME_LEN);
		copy(out->Comment, t->comment, sizeof(out->Comment));
		out->Type = t->type; out->Size = t->size; out->Hash = t->hash;
		out->RecordCount = t->type == T_FIFO ? t->recs : 0;
		out->Remain = t->num;
		r = 0;
	}
	unlock();
	return r;
}

int _EgTagRead(const char *name, uint32_t index, uint8_t *buf, uint32_t len)
{
	ENTER();
	int i = tag_at(name, index), r = ERR_TAG_NOT_EXIST;
	if (i >= 0) {
		tag_t *t = &E->tag[i];
		memcpy(buf, tag_value(t), len < t->size ? len : t->size);
		r = 0;
	}
	unlock();
	return r;
}

int _EgTagWrite(const char *name, const uint8_t *buf, uint32_t len)
{
	ENTER();
	int i = tag_find(name);
	int r = i < 0 ? ERR_TAG_NOT_EXIST : tag_write(i, buf, len);
	unlock();
	return r;
}

/* ---------------------------------------------------------------- mailboxes */
static int mbox_find(const char *name)
{
	if (!name) return -1;
	for (uint32_t i = 0; i < E->nmbox; i++)
		if (E->mbox[i].used && strcmp(E->mbox[i].name, name) == 0) return (int)i;
	return -1;
}

static uint32_t mbox_count(void)
{
	uint32_t n = 0;
	for (uint32_t i = 0; i < E->nmbox; i++) n += E->mbox[i].used ? 1 : 0;
	return n;
}

static int mbox_create(const char *name, uint32_t col, uint32_t row, int *out)
{
	if (!name || !*name || strlen(name) >= SNAME_LEN) return EG_ERR_PARAM;
	if ((*out = mbox_find(name)) >= 0) return EG_ERR_EXIST;
	if (col == 0) col = E->c2c_col ? E->c2c_col : 2048;
	if (row == 0) row = E->c2c_row ? E->c2c_row : 64;
	if (row < 2) row = 2;
	if (mbox_count() >= limit_of(E->mbox_lim, MBOX_MAX)) return EG_ERR_FULL;
	uint32_t i = 0;
	while (i < E->nmbox && E->mbox[i].used) i++;
	if (i >= MBOX_MAX) return EG_ERR_FULL;
	mbox_t *m = &E->mbox[i];
	memset(m, 0, sizeof(*m));
	if (pool_alloc((uint32_t)(sizeof(rec_t) + col) * row, &m->off) != 0) return EG_ERR_FULL;
	copy(m->name, name, SNAME_LEN);
	m->col = col; m->row = row; m->used = 1;
	if (i == E->nmbox) E->nmbox++;
	*out = (int)i;
	return 0;
}

static rec_t *mbox_rec(mbox_t *m, uint32_t pos)
{
	return (rec_t *)(E->pool + m->off + (size_t)pos * (sizeof(rec_t) + m->col));
}

static int mbox_send(const char *dest, const char *sender, int no, const uint8_t *data, uint32_t len)
{
	int i = mbox_find(dest);
	if (i < 0) return EG_ERR_NOT_EXIST;
	mbox_t *m = &E->mbox[i];
	if (len > m->col) return EG_ERR_SIZE;
	if ((m->wpos + 1) % m->row == m->rpos) return EG_ERR_MBOX_FULL;
	rec_t *r = mbox_rec(m, m->wpos);
	copy(r->sender, sender, SNAME_LEN);
	r->no = no; r->len = len;
	if (len) memcpy(r + 1, data, len);
	m->wpos = (m->wpos + 1) % m->row;
	return 0;
}

/* takes the oldest record; a zero timeout only looks once */
static int mbox_receive(const char *name, char *sender, int *no, uint8_t *buf, uint32_t cap, uint32_t *len,
	uint32_t timeout_ms)
{
	long end = now_ms() + timeout_ms;
	for (;;) {
		lock();
		int i = mbox_find(name), r = EG_ERR_TIMEOUT;
		if (i < 0) r = EG_ERR_NOT_EXIST;
		else if (E->mbox[i].wpos != E->mbox[i].rpos) {
			mbox_t *m = &E->mbox[i];
			rec_t *rec = mbox_rec(m, m->rpos);
			if (rec->len > cap) r = EG_ERR_SIZE;
			else {
				copy(sender, rec->sender, SNAME_LEN);
				*no = rec->no; *len = rec->len;
				memcpy(buf, rec + 1, rec->len);
				m->rpos = (m->rpos + 1) % m->row;
				r = 0;
			}
		}
		unlock();
		if (r != EG_ERR_TIMEOUT || now_ms() >= end) return r;
		sleep_ms(2);
	}
}

static void mbox_info(int i, RTCDMEMINFO *info)
{
	info->dwMboxNo = (uint32_t)i + 1;
	info->dwSize = (uint32_t)(sizeof(rec_t) + E->mbox[i].col) * E->mbox[i].row;
}

int _EgMailboxCreate(const char *name, uint32_t col, uint32_t row, RTCDMEMINFO *info)
{
	ENTER();
	int i, r = mbox_create(name, col, row, &i);
	if (r == 0 && info) mbox_info(i, info);
	unlock();
	return r;
}

/* mailbox numbers are 1-based, so an empty RTCDMEMINFO names none */
int EgMailboxDelete(uint32_t no)
{
	ENTER();
	int r = EG_ERR_NOT_EXIST;
	if (no >= 1 && no <= E->nmbox && E->mbox[no - 1].used) {
		E->mbox[no - 1].used = 0;
		r = 0;
	}
	unlock();
	return r;
}

int EgMailboxSendSC(const char *dest, const char *sender, int no, const uint8_t *data, uint32_t len)
{
	ENTER();
	int r = mbox_send(dest, sender, no, data, len);
	unlock();
	return r;
}

int EgMailboxReceive(const char *name, char *sender, int *no, uint8_t *buf, uint32_t cap, uint32_t *len,
	uint32_t timeout_ms)
{
	if (attach() != 0) return EG_ERR_SHM;
	return mbox_receive(name, sender, no, buf, cap, len, timeout_ms);
}

int _EgMailboxGetInfo(const char *name, uint32_t index, EGMBOXINFO *out)
{
	ENTER();
	int i = name ? mbox_find(name) : (index < E->nmbox && E->mbox[index].used ? (int)index : -1);
	int r = EG_ERR_NOT_EXIST;
	if (i >= 0) {
		mbox_t *m = &E->mbox[i];
		copy(out->Name, m->name, SNAME_LEN);
		out->ColSize = m->col; out->RowSize = m->row;
		out->write_pos = m->wpos; out->read_pos = m->rpos; out->record_num = m->row;
		r = 0;
	}
	unlock();
	return r;
}

/* ---------------------------------------------------------------- services */
static void service_tags(const char *name)
{
	static const struct { const char *n; uint16_t t; } st[] = {
		{ "Status", T_UINT8 }, { "Error", T_BOOL }, { "Run", T_BOOL }, { "Live", T_UINT32 }, { "State2Depend", T_UINT8 } };
	char tn[NAME_LEN];
	for (size_t k = 0; k < sizeof(st) / sizeof(st[0]); k++) {
		snprintf(tn, sizeof(tn), "SERVICE.%s.%s", name, st[k].n);
		tag_create(tn, st[k].t, 0, 0, 0, "", "");
	}
}

static void service_state(const char *name, const char *item, uint8_t v)
{
	char tn[NAME_LEN];
	snprintf(tn, sizeof(tn), "SERVICE.%s.%s", name, item);
	tag_write_named(tn, v);
}

static int serv_find(const char *name)
{
	for (uint32_t i = 0; i < E->nserv; i++)
		if (strcmp(E->serv[i].name, name) == 0) return (int)i;
	return -1;
}

/* registers a service: its entry, its mailbox under its name and its SERVICE.<name>.* tags */
static int serv_register(const char *name, const char *path, const char *arg, const char *node)
{
	if (!name || !*name || strlen(name) > SERV_NAME_MAX) return EG_ERR_PARAM;
	int i = serv_find(name), mb;
	if (i < 0) {
		if (E->nserv >= limit_of(E->serv_lim, SERV_MAX)) return EG_ERR_FULL;
		i = (int)E->nserv++;
		memset(&E->serv[i], 0, sizeof(serv_t));
		copy(E->serv[i].name, name, SNAME_LEN);
	}
	serv_t *s = &E->serv[i];
	if (path) copy(s->path, path, sizeof(s->path));
	if (arg) copy(s->arg, arg, sizeof(s->arg));
	if (node) copy(s->node, node, SNAME_LEN);
	mbox_create(name, 0, 0, &mb);
	service_tags(name);
	return i;
}

static pid_t spawned[SERV_MAX];

static void reap(void)
{
	for (int k = 0; k < SERV_MAX; k++)
		if (spawned[k] > 0 && waitpid(spawned[k], NULL, WNOHANG) != 0) spawned[k] = 0;
}

/* whether the program path names exists, with backslashes as slashes as spawn reads it */
static int program_exists(const char *path)
{
	char *p = strdup(path), *c;
	for (c = p; *c; c++) if (*c == '\\') *c = '/';
	int r = access(p, F_OK) == 0;
	free(p);
	return r;
}

/* starts path with arg through /bin/sh; a .exe runs under mono; backslashes become slashes */
static pid_t spawn(const char *path, const char *arg)
{
	size_t n = strlen(path) + strlen(arg ? arg : "") + 32;
	char *cmd = malloc(n), *p;
	size_t pl = strlen(path);
	int exe = pl > 4 && strcasecmp(path + pl - 4, ".exe") == 0;
	snprintf(cmd, n, "exec %s\"%s\" %s", exe ? "mono " : "", path, arg ? arg : "");
	for (p = cmd; *p; p++) if (*p == '\\') *p = '/';
	char *argv[] = { "sh", "-c", cmd, NULL };
	extern char **environ;
	pid_t pid = -1;
	if (posix_spawn(&pid, "/bin/sh", NULL, NULL, argv, environ) != 0) pid = -1;
	free(cmd);
	return pid;
}

int _EgServiceCreate(const char *name, const char *path, const char *arg, const char *node, int64_t *pid)
{
	if (path && *path && !program_exists(path)) return EG_ERR_NOT_EXIST;
	ENTER();
	int i = serv_register(name, path, arg, node);
	if (i >= 0) {
		service_state(name, "Status", 0);
		service_state(name, "State2Depend", 0);
	}
	unlock();
	if (i < 0) return i;
	if (!path || !*path) return EG_ERR_PARAM;
	reap();
	pid_t p = spawn(path, arg);
	if (p <= 0) return EG_ERR_PARAM;
	for (int k = 0; k < SERV_MAX; k++) if (spawned[k] == 0) { spawned[k] = p; break; }
	if (pid) *pid = p;
	lock();
	E->serv[i].pid = p;
	unlock();
	return 0;
}

int _EgServiceGetInfo(uint32_t index, EGSERVINFO *out)
{
	ENTER();
	int r = EG_ERR_NOT_EXIST;
	if (index < E->nserv) {
		serv_t *s = &E->serv[index];
		copy(out->Name, s->name, SNAME_LEN);
		copy(out->Path, s->path, sizeof(out->Path));
		copy(out->Arg, s->arg, sizeof(out->Arg));
		copy(out->NodeName, s->node, SNAME_LEN);
		copy(out->MailboxName, s->name, SNAME_LEN);
		r = 0;
	}
	unlock();
	return r;
}

/* ---------------------------------------------------------------- datasets and collectors */
static int dset_find(const char *name)
{
	if (!name) return -1;
	for (uint32_t i = 0; i < E->ndset; i++)
		if (strcmp(E->dset[i].name, name) == 0) return (int)i;
	return -1;
}

int _EgDatasetCreate(const char *name)
{
	ENTER();
	int r = 0;
	if (!name || !*name || strlen(name) >= SNAME_LEN) r = EG_ERR_PARAM;
	else if (dset_find(name) >= 0) r = EG_ERR_EXIST;
	else if (E->ndset >= limit_of(E->dset_lim, DSET_MAX)) r = EG_ERR_FULL;
	else {
		memset(&E->dset[E->ndset], 0, sizeof(dset_t));
		copy(E->dset[E->ndset++].name, name, SNAME_LEN);
	}
	unlock();
	return r;
}

int _EgDatasetAddTag(const char *dset, const char *tag)
{
	ENTER();
	int d = dset_find(dset), t = tag_find(tag), r = 0;
	if (d < 0) r = EG_ERR_NOT_EXIST;
	else if (t < 0) r = ERR_TAG_NOT_EXIST;
	else if (E->dset[d].n >= limit_of(E->dlink_lim, DLINK_MAX)) r = EG_ERR_FULL;
	else {
		dset_t *s = &E->dset[d];
		s->tag[s->n] = t;
		s->off[s->n++] = s->total;
		s->total += E->tag[t].size;
	}
	unlock();
	return r;
}

int _EgDatasetGetInfo(const char *name, uint32_t index, EGDSETINFO *out)
{
	ENTER();
	int d = name ? dset_find(name) : (index < E->ndset ? (int)index : -1), r = EG_ERR_NOT_EXIST;
	if (d >= 0) {
		copy(out->Name, E->dset[d].name, SNAME_LEN);
		out->ItemNum = E->dset[d].n;
		r = 0;
	}
	unlock();
	return r;
}

/* one member of a dataset: its tag name and its offset in a record; past the end ERR_TAG_NOT_EXIST */
int _EgDatasetGetItem(const char *name, uint32_t item, char *tag, uint32_t *offset)
{
	ENTER();
	int d = dset_find(name), r = EG_ERR_NOT_EXIST;
	if (d >= 0) {
		dset_t *s = &E->dset[d];
		r = ERR_TAG_NOT_EXIST;
		if (item < s->n) {
			copy(tag, E->tag[s->tag[item]].name, NAME_LEN);
			*offset = s->off[item];
			r = 0;
		}
	}
	unlock();
	return r;
}

static void *collector_run(void *arg)
{
	int c = (int)(intptr_t)arg;
	uint8_t *rec = NULL;
	for (;;) {
		lock();
		clct_t k = E->clct[c];
		uint32_t len = 0;
		if (k.dset >= 0 && k.dset < (int32_t)E->ndset) {
			dset_t *s = &E->dset[k.dset];
			len = s->total < k.col ? s->total : k.col;
			rec = realloc(rec, len ? len : 1);
			for (uint32_t j = 0; j < s->n; j++) {
				tag_t *t = &E->tag[s->tag[j]];
				if (s->off[j] + t->size <= len) memcpy(rec + s->off[j], tag_value(t), t->size);
			}
			mbox_send(k.name, k.name, 0, rec, len);
		}
		unlock();
		sleep_ms(k.interval < 10 ? 10 : k.interval);
	}
	return NULL;
}

int _EgCollectorCreate(const char *name, const char *owner, uint32_t interval, uint8_t prio, uint32_t col, uint32_t row,
	const char *dset)
{
	ENTER();
	int r = 0, mb, c = -1;
	for (uint32_t i = 0; i < E->nclct; i++) if (name && strcmp(E->clct[i].name, name) == 0) r = EG_ERR_EXIST;
	if (!name || !*name || strlen(name) >= SNAME_LEN) r = EG_ERR_PARAM;
	else if (r == 0 && dset_find(dset) < 0) r = EG_ERR_NOT_EXIST;
	else if (r == 0 && E->nclct >= limit_of(E->clct_lim, CLCT_MAX)) r = EG_ERR_FULL;
	if (r == 0) r = mbox_create(name, col, row, &mb);
	if (r == 0) {
		c = (int)E->nclct++;
		clct_t *k = &E->clct[c];
		copy(k->name, name, SNAME_LEN);
		copy(k->owner, owner, SNAME_LEN);
		k->interval = interval; k->prio = prio; k->col = E->mbox[mb].col; k->row = E->mbox[mb].row;
		k->dset = dset_find(dset);
	}
	unlock();
	if (c >= 0) {
		pthread_t th;
		if (pthread_create(&th, NULL, collector_run, (void *)(intptr_t)c) == 0) pthread_detach(th);
	}
	return r;
}

int _EgCollectorGetInfo(uint32_t index, EGCLCTINFO *out)
{
	ENTER();
	int r = EG_ERR_NOT_EXIST;
	if (index < E->nclct) {
		clct_t *k = &E->clct[index];
		copy(out->Name, k->name, SNAME_LEN);
		copy(out->OwnerName, k->owner, SNAME_LEN);
		copy(out->DatasetName, k->dset >= 0 ? E->dset[k->dset].name : "", SNAME_LEN);
		out->Interval = k->interval; out->Priority = k->prio; out->ColSize = k->col; out->RowSize = k->row;
		r = 0;
	}
	unlock();
	return r;
}

/* ---------------------------------------------------------------- counts and enumeration */
static int present(int kind, uint32_t i)
{
	return kind != KIND_MAILBOX || E->mbox[i].used;
}

static uint32_t high(int kind)
{
	switch (kind) {
	case KIND_TAG: return E->ntag;
	case KIND_SERVICE: return E->nserv;
	case KIND_MAILBOX: return E->nmbox;
	case KIND_DATASET: return E->ndset;
	case KIND_COLLECTOR: return E->nclct;
	}
	return 0;
}

int _EgGetCount(int kind, uint32_t *count)
{
	ENTER();
	uint32_t n = 0, h = high(kind);
	for (uint32_t i = 0; i < h; i++) n += present(kind, i) ? 1 : 0;
	*count = n;
	unlock();
	return 0;
}

/* fills up to *count indexes of present objects and returns their number in *count */
int _EgGetEnum(int kind, uint32_t *idx, uint32_t *count)
{
	ENTER();
	uint32_t n = 0, h = high(kind);
	for (uint32_t i = 0; i < h && n < *count; i++) if (present(kind, i)) idx[n++] = i;
	*count = n;
	unlock();
	return 0;
}

/* ---------------------------------------------------------------- system set-up */
int EgSetRTCD(const char *name)
{
	ENTER();
	copy(E->rtcd, name, SNAME_LEN);
	unlock();
	return 0;
}

/* the core's first call at boot: a fresh engine whose tag table holds max tags */
int EgTagInit(uint32_t max)
{
	if (max == 0 || max > TAG_MAX) return EG_ERR_PARAM;
	ENTER();
	reset();
	E->tag_lim = max;
	unlock();
	return 0;
}

int EgTagInitSegment(void)
{
	return attach();
}

/* the limits of EgSysDef.xml, in EDGESYSTEMCONFIG's order; 0 keeps a limit as it is */
int _EgSysDefSetting(const EDGESYSTEMCONFIG *c)
{
	static const uint32_t max[7] = { DSET_MAX, DLINK_MAX, CLCT_MAX, SERV_MAX, MBOX_MAX, 0xFFFF, 0xFFFF };
	for (int k = 0; k < 7; k++) if (c->v[k] > max[k]) return EG_ERR_PARAM;
	ENTER();
	uint32_t *lim[7] = { &E->dset_lim, &E->dlink_lim, &E->clct_lim, &E->serv_lim, &E->mbox_lim, &E->c2c_col, &E->c2c_row };
	for (int k = 0; k < 7; k++) if (c->v[k]) *lim[k] = c->v[k];
	unlock();
	return 0;
}

/* system tags: the RTCD name and the size of the tag table */
int _EgSysTagCreate(void)
{
	ENTER();
	uint32_t lim = limit_of(E->tag_lim, TAG_MAX);
	int r = tag_create("EDGESYSTEM.RTCD", T_STRING, SNAME_LEN, 0, 0, "", "RTCD name");
	if (r == 0) tag_write(tag_find("EDGESYSTEM.RTCD"), (uint8_t *)E->rtcd, SNAME_LEN);
	if (tag_create("EDGESYSTEM.TagMaxNum", T_UINT32, 0, 0, 0, "", "tag table size") == 0)
		tag_write(tag_find("EDGESYSTEM.TagMaxNum"), (uint8_t *)&lim, 4);
	unlock();
	return r;
}

/* ---------------------------------------------------------------- the framework part */
static char own[SNAME_LEN];
static msgcb_t on_message;
static voidcb_t on_initend, on_debug;
static pthread_t deliverer;
static volatile int delivering, generation;
static pthread_mutex_t fw_lock = PTHREAD_MUTEX_INITIALIZER;

typedef struct { void *p; int n, size; } list_t;
static list_t l_ref = { 0, 0, sizeof(EGTAGREF) }, l_ref_in = { 0, 0, sizeof(EGTAGREF) },
	l_ref_out = { 0, 0, sizeof(EGTAGREF) }, l_clct = { 0, 0, sizeof(EGCOLLECTORREF) },
	l_mbox = { 0, 0, sizeof(EGMAILBOX) }, l_trig = { 0, 0, sizeof(EGTAGTRIGGER) }, l_msg = { 0, 0, sizeof(EGMESSAGEOBJ) };

static void list_add(list_t *l, const void *item)
{
	pthread_mutex_lock(&fw_lock);
	l->p = realloc(l->p, (size_t)(l->n + 1) * l->size);
	memcpy((char *)l->p + (size_t)l->n++ * l->size, item, l->size);
	pthread_mutex_unlock(&fw_lock);
}

static int list_get(list_t *l, void *out, int index)
{
	int r = EG_ERR_NOT_EXIST;
	pthread_mutex_lock(&fw_lock);
	if (out && index >= 0 && index < l->n) {
		memcpy(out, (char *)l->p + (size_t)index * l->size, l->size);
		r = 0;
	}
	pthread_mutex_unlock(&fw_lock);
	return r;
}

static int list_count(list_t *l)
{
	pthread_mutex_lock(&fw_lock);
	int n = l->n;
	pthread_mutex_unlock(&fw_lock);
	return n;
}

static void log_line(const char *service, const char *mode, const char *text)
{
	time_t t = time(NULL);
	char ts[32];
	strftime(ts, sizeof(ts), "%Y-%m-%d %H:%M:%S", localtime(&t));
	fprintf(stderr, "%s [%s] %s: %s\n", ts, mode ? mode : "", service ? service : "", text ? text : "");
	fflush(stderr);
}

/* a signal's payload that names an object: its bytes, not NUL-terminated */
static void payload_name(const uint8_t *data, uint32_t len, char *name, uint32_t size)
{
	uint32_t n = len < size - 1 ? len : size - 1;
	memcpy(name, data, n);
	name[n] = 0;
}

/* a tag named by a signal's payload, as a reference or a trigger of this service */
static int signal_tag(const uint8_t *data, uint32_t len, EGTAGREF *ref)
{
	char name[NAME_LEN];
	payload_name(data, len, name, NAME_LEN);
	memset(ref, 0, sizeof(*ref));
	lock();
	int i = tag_find(name);
	if (i >= 0) {
		tag_t *t = &E->tag[i];
		copy(ref->Name, t->name, NAME_LEN);
		copy(ref->Address, t->source, NAME_LEN);
		ref->Type = t->type; ref->Size = t->size;
		ref->Entry = tag_data(t);
		memcpy(ref->byOldVal, tag_value(t), t->size < 8 ? t->size : 8);
	}
	unlock();
	if (i < 0) log_line(own, "ERR", "signal names a tag that does not exist");
	return i;
}

static void fw_signal(const char *sender, int no, const uint8_t *data, uint32_t len)
{
	EGTAGREF ref;
	switch (no) {
	case SIG_EGFW_ADD_REFTAG: if (signal_tag(data, len, &ref) >= 0) list_add(&l_ref, &ref); break;
	case SIG_EGFW_ADD_REFTAG_IN: if (signal_tag(data, len, &ref) >= 0) list_add(&l_ref_in, &ref); break;
	case SIG_EGFW_ADD_REFTAG_OUT: if (signal_tag(data, len, &ref) >= 0) list_add(&l_ref_out, &ref); break;
	case SIG_EGFW_ADD_TAGTRIGGER:
		if (signal_tag(data, len, &ref) >= 0) {
			EGTAGTRIGGER tr;
			memset(&tr, 0, sizeof(tr));
			memcpy(tr.Name, ref.Name, NAME_LEN);
			memcpy(tr.Address, ref.Address, NAME_LEN);
			tr.Type = ref.Type; tr.Size = ref.Size; tr.Entry = ref.Entry;
			list_add(&l_trig, &tr);
		}
		break;
	case SIG_EGFW_ADD_REFCOLLECTOR: {
		char name[SNAME_LEN];
		int found = 0;
		EGCOLLECTORREF c;
		payload_name(data, len, name, SNAME_LEN);
		memset(&c, 0, sizeof(c));
		lock();
		for (uint32_t i = 0; i < E->nclct; i++)
			if (strcmp(E->clct[i].name, name) == 0) {
				clct_t *k = &E->clct[i];
				copy(c.CollectorName, k->name, SNAME_LEN);
				copy(c.DatasetName, k->dset >= 0 ? E->dset[k->dset].name : "", SNAME_LEN);
				c.dwColSize = k->col; c.dwRowSize = k->row;
				found = 1;
			}
		unlock();
		if (found) list_add(&l_clct, &c);
		break;
	}
	case SIG_EGFW_ADD_MAILBOX: {
		EGWMAILBOXINFO w;
		EGMAILBOX m;
		int i = -1;
		if (len < sizeof(w)) break;
		memcpy(&w, data, sizeof(w));
		w.MailBoxName[SNAME_LEN - 1] = 0;
		memset(&m, 0, sizeof(m));
		lock();
		mbox_create(w.MailBoxName, w.dwColSize, w.dwRowSize, &i);
		if (i >= 0) mbox_info(i, &m.MemInfo);
		unlock();
		copy(m.MailBoxName, w.MailBoxName, SNAME_LEN);
		m.dwColSize = w.dwColSize; m.dwRowSize = w.dwRowSize;
		list_add(&l_mbox, &m);
		break;
	}
	case SIG_EGFW_ADD_MESSAGE: {
		EGMESSAGEOBJ o;
		memset(&o, 0, sizeof(o));
		memcpy(&o, data, len < sizeof(o) ? len : sizeof(o));
		list_add(&l_msg, &o);
		break;
	}
	case SIG_EGFW_GET_TAGTRIGGER_INFO_BEGIN:
		if (on_message) on_message(sender, MESS_TAGTRIGGER_UPDATE, (void *)data, 0);
		break;
	case SIG_EGFW_INITEND_REQ:
		if (on_initend) on_initend();
		lock();
		service_state(own, "State2Depend", STATE2DEPEND_INITEND);
		unlock();
		break;
	default: /* SIG_EGFW_ADD_COLLECTOR: the collector runs in the engine; SIG_EGFW_PROTECTOWN_REQ: no protection here */
		break;
	}
}

/* takes the service mailbox's messages until EgFinalize or the next EgInit's thread replaces it */
static void *deliver(void *arg)
{
	int gen = (int)(intptr_t)arg;
	uint8_t buf[1 << 16];
	char sender[SNAME_LEN];
	int no;
	uint32_t len;
	while (delivering && gen == generation) {
		int r = mbox_receive(own, sender, &no, buf, sizeof(buf), &len, 50);
		if (r != 0) {
			if (r != EG_ERR_TIMEOUT) sleep_ms(50);
			continue;
		}
		if (no >= SIG_EGFW_ADD_REFTAG && no <= SIG_EGFW_INITEND_REQ) fw_signal(sender, no, buf, len);
		else if (on_message) on_message(sender, no, buf, (int)len);
	}
	return NULL;
}

/* makes the calling process the service name: registered, running, taking its mailbox */
int EgInit(const char *name, msgcb_t cb)
{
	ENTER();
	int i = serv_register(name, NULL, NULL, NULL);
	if (i >= 0) {
		E->serv[i].pid = getpid();
		service_state(name, "Status", 1);
	}
	unlock();
	if (i < 0) return i;
	copy(own, name, SNAME_LEN);
	on_message = cb;
	if (!delivering) {
		delivering = 1;
		if (pthread_create(&deliverer, NULL, deliver, (void *)(intptr_t)++generation) != 0) delivering = 0;
		else pthread_detach(deliverer);
	}
	return 0;
}

/* does not wait for the delivery thread: a handler may be finalizing through another thread */
int EgFinalize(void)
{
	if (!delivering) return 0;
	delivering = 0;
	on_message = NULL;
	lock();
	service_state(own, "Status", 0);
	unlock();
	pthread_mutex_lock(&fw_lock);	/* its configuration goes with it: a next EgInit gets its own */
	l_ref.n = l_ref_in.n = l_ref_out.n = l_clct.n = l_mbox.n = l_trig.n = l_msg.n = 0;
	pthread_mutex_unlock(&fw_lock);
	return 0;
}

int EgFW_AddInitEndFunc(voidcb_t cb) { on_initend = cb; return 0; }
int EgFW_AddDebugFunc(voidcb_t cb) { on_debug = cb; return 0; }
int EgFW_PrintLog(const char *service, const char *mode, const char *text) { log_line(service, mode, text); return 0; }
int _EgFW_PrintSysLog(const char *service, const char *mode, const char *text) { log_line(service, mode, text); return 0; }

int EgFW_SendMessageAsync(const char *service, int no, const uint8_t *data, uint32_t len)
{
	return EgMailboxSendSC(service, own, no, data, len);
}

static int name_out(char *out) { if (!out) return EG_ERR_PARAM; copy(out, own, SERV_NAME_MAX + 1); return 0; }
int _EgFW_GetServiceName(char *out) { return name_out(out); }
int _EgFW_GetServiceRealName(char *out) { return name_out(out); }
int _EgFW_GetServiceMboxName(char *out) { return name_out(out); }

int _EgFW_GetEgTagRef_Count(void) { return list_count(&l_ref); }
int _EgFW_GetEgTagRef_IN_Count(void) { return list_count(&l_ref_in); }
int _EgFW_GetEgTagRef_OUT_Count(void) { return list_count(&l_ref_out); }
int _EgFW_GetCollectorRef_Count(void) { return list_count(&l_clct); }
int _EgFW_GetMailbox_Count(void) { return list_count(&l_mbox); }
int _EgFW_GetTagTrigger_Count(void) { return list_count(&l_trig); }
int _EgFW_GetMessageObj_Count(void) { return list_count(&l_msg); }
int _EgFW_GetTagRef(void *p, int i) { return list_get(&l_ref, p, i); }
int _EgFW_GetTagRef_IN(void *p, int i) { return list_get(&l_ref_in, p, i); }
int _EgFW_GetTagRef_OUT(void *p, int i) { return list_get(&l_ref_out, p, i); }
int _EgFW_GetCollectorRef(void *p, int i) { return list_get(&l_clct, p, i); }
int _EgFW_GetMailBox(void *p, int i) { return list_get(&l_mbox, p, i); }
int _EgFW_GetTagTrigger(void *p, int i) { return list_get(&l_trig, p, i); }
int _EgFW_GetMessageObj(void *p, int i) { return list_get(&l_msg, p, i); }
/* no I/O ports in the stand-in */
int _EgFW_GetEgTagRef_PortInfo_Count(void) { return 0; }
int _EgFW_GetEgTagRef_IN_PortInfo_Count(void) { return 0; }
int _EgFW_GetEgTagRef_OUT_PortInfo_Count(void) { return 0; }
int _EgFW_GetTagRef_PortInfo(void *p, int i) { return EG_ERR_NOT_EXIST; }
int _EgFW_GetTagRef_IN_PortInfo(void *p, int i) { return EG_ERR_NOT_EXIST; }
int _EgFW_GetTagRef_OUT_PortInfo(void *p, int i) { return EG_ERR_NOT_EXIST; }
/* imported by edge_FW but called nowhere: the stand-in keeps no collector list and no state names */
int _EgFW_GetCollector(void *p, int i) { return EG_ERR_NOT_EXIST; }
int _EgFW_GetServiceStateName(char *out) { return EG_ERR_NOT_EXIST; }
