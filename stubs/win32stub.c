/* Stand-in for the Windows and C/C++ runtime functions that the module calls (KERNEL32, OLEAUT32,
 * the C runtime's DLL and the module's own native helpers), for a 32-bit Mono on Linux. Not Windows:
 * only what the module's callers need. Built by src/Program.csproj; src/App.config maps the DLL
 * names here. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <pthread.h>

#define WINAPI __attribute__((stdcall))
typedef uint16_t WCHAR;

static __thread unsigned last_error;
static __thread int crt_errno;

/* Heap: each block carries the size asked for just before it. */
typedef struct { uint32_t size, pad; } heap_head;
static int process_heap;

void *WINAPI GetProcessHeap(void) { return &process_heap; }

void *WINAPI HeapAlloc(void *heap, unsigned flags, unsigned bytes)
{
	heap_head *h = malloc(sizeof(heap_head) + bytes);
	if (!h) { last_error = 8; return NULL; }
	h->size = bytes;
	if (flags & 8) memset(h + 1, 0, bytes); /* HEAP_ZERO_MEMORY */
	return h + 1;
}

void *WINAPI HeapReAlloc(void *heap, unsigned flags, void *p, unsigned bytes)
{
	heap_head *h = realloc((heap_head *)p - 1, sizeof(heap_head) + bytes);
	if (!h) { last_error = 8; return NULL; }
	h->size = bytes;
	return h + 1;
}

int WINAPI HeapFree(void *heap, unsigned flags, void *p)
{
	if (p) free((heap_head *)p - 1);
	return 1;
}

unsigned WINAPI HeapSize(void *heap, unsigned flags, void *p) { return ((heap_head *)p - 1)->size; }

/* Pointers are encoded by a per-process cookie; decoding is the same XOR. */
static uintptr_t cookie(void)
{
	static uintptr_t c;
	if (!c) c = ((uintptr_t)getpid() * 2654435761u) | 1;
	return c;
}
void *WINAPI EncodePointer(void *p) { return (void *)((uintptr_t)p ^ cookie()); }
void *WINAPI DecodePointer(void *p) { return (void *)((uintptr_t)p ^ cookie()); }

/* A Win32 critical section is 24 bytes, the size of a pthread mutex here: it is held in place. */
typedef char cs_fits[sizeof(pthread_mutex_t) <= 24 ? 1 : -1];
int InitializeCriticalSectionEx(pthread_mutex_t *cs, unsigned spin, unsigned flags)
{
	pthread_mutexattr_t a;
	pthread_mutexattr_init(&a);
	pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);
	int r = pthread_mutex_init(cs, &a);
	pthread_mutexattr_destroy(&a);
	if (r) { last_error = 8; return 0; }
	return 1;
}
void WINAPI DeleteCriticalSection(pthread_mutex_t *cs) { pthread_mutex_destroy(cs); }

unsigned WINAPI GetLastError(void) { return last_error; }

void WINAPI RaiseException(unsigned code, unsigned flags, unsigned nargs, const unsigned *args)
{
	fprintf(stderr, "Unhandled exception 0x%08X\n", code);
	fflush(NULL);
	_exit((int)code);
}

/* UTF-16 to UTF-8 (the thread's code page here); a null output asks for the size. */
int WINAPI WideCharToMultiByte(unsigned cp, unsigned flags, const WCHAR *src, int n, char *dst, int size,
	const char *defchar, int *useddef)
{
	if (n < 0) { /* -1: up to and with the terminator */
		for (n = 0; src[n]; n++);
		n++;
	}
	int out = 0;
	for (int i = 0; i < n; i++) {
		uint32_t c = src[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && src[i + 1] >= 0xDC00 && src[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (src[++i] - 0xDC00);
		char b[4];
		int k = c < 0x80 ? 1 : c < 0x800 ? 2 : c < 0x10000 ? 3 : 4;
		if (k == 1) b[0] = c;
		else {
			for (int j = k - 1; j > 0; j--, c >>= 6) b[j] = 0x80 | (c & 0x3F);
			b[0] = (0xF00 >> k) | c;
		}
		if (dst && size) {
			if (out + k > size) { last_error = 122; return 0; } /* ERROR_INSUFFICIENT_BUFFER */
			memcpy(dst + out, b, k);
		}
		out += k;
	}
	return out;
}

/* BSTR: a 4-byte byte count before the chars, two zero bytes after them. */
WCHAR *WINAPI SysAllocStringByteLen(const char *src, unsigned len)
{
	uint32_t *p = malloc(4 + len + 2);
	if (!p) return NULL;
	*p = len;
	char *s = (char *)(p + 1);
	if (src) memcpy(s, src, len);
	s[len] = s[len + 1] = 0;
	return (WCHAR *)s;
}
unsigned WINAPI SysStringByteLen(WCHAR *b) { return b ? ((uint32_t *)b)[-1] : 0; }

/* VARIANT: the type at 0, the value at 8. A BSTR is copied deeply; types holding other owned data
 * cannot be copied here. */
typedef struct { uint16_t vt, r1, r2, r3; union { WCHAR *bstr; int64_t v; }; } VARIANT;
int WINAPI VariantCopy(VARIANT *dst, const VARIANT *src)
{
	uint16_t vt = src->vt;
	if (vt == 8) { /* VT_BSTR */
		WCHAR *b = src->bstr ? SysAllocStringByteLen((const char *)src->bstr, SysStringByteLen(src->bstr)) : NULL;
		if (src->bstr && !b) return (int)0x8007000E; /* E_OUTOFMEMORY */
		*dst = *src;
		dst->bstr = b;
		return 0;
	}
	if (vt > 23 || vt == 9 || vt == 12 || vt == 13 || vt == 14 || vt == 15)
		return (int)0x80020008; /* DISP_E_BADVARTYPE */
	*dst = *src;
	return 0;
}

/* Resources: this host has no Win32 resources. */
void *WINAPI FindResourceW(void *inst, WCHAR *name, WCHAR *type) { last_error = 1814; return NULL; }
void *WINAPI FindResourceExW(void *inst, WCHAR *type, WCHAR *name, uint16_t lang) { last_error = 1814; return NULL; }
void *WINAPI LoadResource(void *inst, void *res) { return res; }
void *WINAPI LockResource(void *data) { return data; }
unsigned WINAPI SizeofResource(void *inst, void *res) { return 0; }

/* The module's base module: one instance, this library standing for the module's image. */
void *GetHInstanceAt(void *module, int i) { return i == 0 ? (void *)&process_heap : NULL; }

/* No COM class factories are registered on this host: terminating marks the module done. */
void TermComModule(uint32_t *module) { if (module) module[0] = 0; }

void *new(unsigned bytes) { return malloc(bytes ? bytes : 1); }
void delete(void *p, unsigned bytes) { free(p); }

/* Frees what the module's allocators gave: blocks of 4096 bytes or more were aligned to 32 with
 * the raw pointer stored just below. */
void DeleteBuffer(void *p, unsigned bytes)
{
	if (p && bytes >= 4096) p = ((void **)p)[-1];
	free(p);
}

int *_errno(void) { return &crt_errno; }

int _mbscmp(const unsigned char *a, const unsigned char *b)
{
	if (!a || !b) { crt_errno = 22; fprintf(stderr, "_mbscmp: invalid parameter\n"); return 0x7FFFFFFF; }
	int r = strcmp((const char *)a, (const char *)b);
	return r < 0 ? -1 : r > 0;
}

void _invalid_parameter_noinfo(void) { fprintf(stderr, "invalid parameter passed to a C runtime function\n"); }
void _invalid_parameter_noinfo_noreturn(void)
{
	_invalid_parameter_noinfo();
	fflush(NULL);
	_exit(0x17); /* as Windows' fast fail for an invalid CRT parameter */
}

void _cexit(void) { fflush(NULL); }

/* exception_ptr: no native exceptions cross this host, so it holds two plain words. */
void __ExceptionPtrCopy(void **dst, void *const *src) { dst[0] = src[0]; dst[1] = src[1]; }
void __ExceptionPtrDestroy(void **p) { p[0] = p[1] = NULL; }
