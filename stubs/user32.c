/*
 * Stand-in for Windows' USER32.DLL, which these machines lack. Only the three
 * functions that SingleInstForm and Form1 call are here. Mono loads it as
 * libUSER32.DLL.so from beside the program.
 */

/* The same id for the same name, in the range of registered messages (0xC000 to 0xFFFF). */
int RegisterWindowMessageA(const char *name)
{
	unsigned int hash = 2166136261u;
	while (*name)
		hash = (hash ^ (unsigned char)*name++) * 16777619u;
	return 0xC000 + (int)(hash % 0x4000);
}

/* Reaches no other process: here no window message crosses processes. */
int BroadcastSystemMessageA(int flags, int *recipients, int msg, int wParam, int lParam)
{
	return 0;
}

int SetForegroundWindow(void *hWnd)
{
	return 1;
}
