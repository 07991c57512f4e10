/* Stand-in for the few Win32 functions (User32 SendMessage, kernel32 GlobalAddAtom, GlobalDeleteAtom,
   GlobalGetAtomNameA, GetTickCount) that VuSb and the VU stand-in call, for Linux.
   A window is a Unix socket in the abstract namespace named after its handle; SendMessage connects to it
   and waits for the answer. Handle 0 is the main window of the running VU stand-in (Mono's
   Process.MainWindowHandle is always 0). Global atoms live in a table in /dev/shm shared by all processes. */
#include <fcntl.h>
#include <stddef.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <sys/file.h>
#include <sys/mman.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <time.h>
#include <unistd.h>

#define FIRST_ATOM 0xC000
#define ATOMS 1024

typedef struct { unsigned count; char name[256]; } Atom;

static socklen_t window_address(unsigned hwnd, struct sockaddr_un *address)
{
	memset(address, 0, sizeof *address);
	address->sun_family = AF_UNIX;
	return offsetof(struct sockaddr_un, sun_path) + 1
		+ snprintf(address->sun_path + 1, sizeof address->sun_path - 1, "win32-window-%u", hwnd);
}

/* Opens the window with the given handle: returns the socket on which its messages arrive, or -1. */
int window_open(unsigned hwnd)
{
	struct sockaddr_un address;
	int s = socket(AF_UNIX, SOCK_STREAM, 0);
	if (bind(s, (struct sockaddr *)&address, window_address(hwnd, &address)) == 0 && listen(s, 16) == 0) return s;
	close(s);
	return -1;
}

unsigned SendMessage(int hWnd, int Msg, unsigned wParam, unsigned lParam)
{
	struct sockaddr_un address;
	unsigned message[4] = { hWnd, Msg, wParam, lParam }, answer = 0;
	int s = socket(AF_UNIX, SOCK_STREAM, 0);
	if (connect(s, (struct sockaddr *)&address, window_address(hWnd, &address)) == 0
		&& write(s, message, sizeof message) == sizeof message && read(s, &answer, sizeof answer) != sizeof answer)
		answer = 0;
	close(s);
	return answer;
}

/* Maps the shared atom table and locks it; atoms_unlock ends the lock. */
static Atom *atoms_lock(int *fd)
{
	Atom *table;
	*fd = open("/dev/shm/win32-atoms", O_RDWR | O_CREAT, 0666);
	if (*fd < 0) return NULL;
	flock(*fd, LOCK_EX);
	if (ftruncate(*fd, ATOMS * sizeof(Atom)) == 0
		&& (table = mmap(NULL, ATOMS * sizeof(Atom), PROT_READ | PROT_WRITE, MAP_SHARED, *fd, 0)) != MAP_FAILED)
		return table;
	close(*fd);
	return NULL;
}

static void atoms_unlock(Atom *table, int fd)
{
	munmap(table, ATOMS * sizeof(Atom));
	close(fd);
}

unsigned short GlobalAddAtom(const char *name)
{
	int fd, i, unused = -1;
	unsigned short atom = 0;
	Atom *table;
	if (name == NULL || name[0] == 0 || strlen(name) > 255 || (table = atoms_lock(&fd)) == NULL) return 0;
	for (i = 0; i < ATOMS && atom == 0; i++)
		if (table[i].count == 0) { if (unused < 0) unused = i; }
		else if (strcasecmp(table[i].name, name) == 0) { table[i].count++; atom = FIRST_ATOM + i; }
	if (atom == 0 && unused >= 0) {
		table[unused].count = 1;
		strcpy(table[unused].name, name);
		atom = FIRST_ATOM + unused;
	}
	atoms_unlock(table, fd);
	return atom;
}

/* Returns 0 once the atom's count is lowered, else the atom. */
unsigned short GlobalDeleteAtom(unsigned short atom)
{
	int fd;
	Atom *table;
	if (atom < FIRST_ATOM || atom >= FIRST_ATOM + ATOMS || (table = atoms_lock(&fd)) == NULL) return atom;
	if (table[atom - FIRST_ATOM].count > 0) table[atom - FIRST_ATOM].count--, atom = 0;
	atoms_unlock(table, fd);
	return atom;
}

unsigned GlobalGetAtomNameA(unsigned short atom, char *buffer, int size)
{
	int fd;
	unsigned length = 0;
	Atom *table;
	if (size <= 0 || atom < FIRST_ATOM || atom >= FIRST_ATOM + ATOMS || (table = atoms_lock(&fd)) == NULL) return 0;
	if (table[atom - FIRST_ATOM].count > 0) {
		snprintf(buffer, size, "%s", table[atom - FIRST_ATOM].name);
		length = strlen(buffer);
	}
	atoms_unlock(table, fd);
	return length;
}

unsigned GetTickCount(void)
{
	struct timespec now;
	clock_gettime(CLOCK_MONOTONIC, &now);
	return (unsigned)(now.tv_sec * 1000 + now.tv_nsec / 1000000);
}
