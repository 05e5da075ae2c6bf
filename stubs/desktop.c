/* Stand-in for the Windows desktop and for ALLARIA, for Linux, where neither is.
 * Built as stubs/user32.dll and stubs/shell32.Dll it gives user32's FindWindow and shell32's Shell_NotifyIcon;
 * built as the program stubs/BackgroundSwitcher it stands in for ALLARIA.
 * Windows and tray icons are files in the current folder, so that processes share them. */
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <unistd.h>

typedef struct {
	int cbSize;
	intptr_t hWnd;
	int uID;
} NOTIFYICONDATA;

// A window is a file named by its title, holding its hWnd: the pid of the process that owns it.
intptr_t FindWindow(const char *lpClassName, const char *lpWindowName) {
	long hWnd = 0;
	FILE *f = fopen(lpWindowName, "r");
	if (f) {
		// A killed program's windows are gone
		if (fscanf(f, "%ld", &hWnd) != 1 || kill(hWnd, 0)) {
			hWnd = 0;
		}
		fclose(f);
	}
	return hWnd;
}

// A tray icon is a file tray.HWND.UID; NIM_ADD is 0, NIM_DELETE is 2.
int Shell_NotifyIcon(int cmd, NOTIFYICONDATA *data) {
	char name[64];
	snprintf(name, sizeof name, "tray.%ld.%d", (long)data->hWnd, data->uID);
	if (cmd == 0) {
		FILE *f = fopen(name, "wx");
		return f && !fclose(f);
	}
	return cmd == 2 && !remove(name);
}

// ALLARIA: opens its hidden window, adds its tray icon and waits until it is killed.
int main(void) {
	NOTIFYICONDATA data = { sizeof data, getpid(), 1 };
	FILE *f = fopen("Dordevan's Background Switcher Hidden Window", "w");
	fprintf(f, "%d", getpid());
	fclose(f);
	Shell_NotifyIcon(0, &data);
	for (;;) {
		pause();
	}
}
