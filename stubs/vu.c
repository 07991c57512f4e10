/* Stand-in for the simulator VU: no physics, only a table of items that VuSb writes and reads through
   window messages (WM_USER, 0x0400). It opens its main window, handle 0 under the Win32 stand-in, and a
   second window, its process id, whose handle it gives for message 1235; both answer alike.
   Start: vu [item=value ...]; it prints each item=value it stores. */
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <unistd.h>

int window_open(unsigned hwnd);
unsigned GlobalGetAtomNameA(unsigned short atom, char *buffer, int size);

static struct { char name[256]; float value; } items[256];
static int count;

static float *item(const char *name, int add)
{
	int i;
	for (i = 0; i < count; i++)
		if (strcasecmp(items[i].name, name) == 0) return &items[i].value;
	if (!add || count == 256) return NULL;
	strcpy(items[count].name, name);
	return &items[count++].value;
}

/* Stores a text item=value and prints it; returns 1, or 0 for a text without '='. */
static unsigned store(const char *text)
{
	char name[256];
	const char *equals = strchr(text, '=');
	float *value;
	if (equals == NULL || equals - text > 255) return 0;
	memcpy(name, text, equals - text);
	name[equals - text] = 0;
	if ((value = item(name, 1)) == NULL) return 0;
	*value = strtof(equals + 1, NULL);
	printf("%s\n", text);
	fflush(stdout);
	return 1;
}

static unsigned answer(unsigned message, unsigned wParam, unsigned lParam)
{
	char text[256];
	unsigned bits = 0;
	float *value;
	if (message != 0x0400) return 0;
	switch (wParam) {
	case 1234: return 4567;
	case 1235: return getpid();
	case 2345: return 9876;
	case 256: /* an ATOM has 16 bits: lParam carries it sign-extended */
		if (GlobalGetAtomNameA(lParam & 0xFFFF, text, sizeof text) && (value = item(text, 0)) != NULL)
			memcpy(&bits, value, sizeof bits);
		return bits;
	case 512: return GlobalGetAtomNameA(lParam & 0xFFFF, text, sizeof text) ? store(text) : 0;
	}
	return 0;
}

int main(int argc, char **argv)
{
	struct pollfd windows[2] = { { window_open(0), POLLIN }, { window_open(getpid()), POLLIN } };
	unsigned message[4];
	int i, client;
	if (windows[0].fd < 0 || windows[1].fd < 0) {
		fprintf(stderr, "vu: can't open its windows: is VU already running?\n");
		return 1;
	}
	for (i = 1; i < argc; i++) store(argv[i]);
	printf("VU ready: windows 0 and %d\n", getpid());
	fflush(stdout);
	for (;;) {
		poll(windows, 2, -1);
		for (i = 0; i < 2; i++)
			if (windows[i].revents & POLLIN && (client = accept(windows[i].fd, NULL, NULL)) >= 0) {
				if (read(client, message, sizeof message) == sizeof message) {
					message[0] = answer(message[1], message[2], message[3]);
					write(client, message, sizeof message[0]);
				}
				close(client);
			}
	}
}
