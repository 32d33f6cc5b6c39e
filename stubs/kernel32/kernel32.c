/*
 * Stand-in for the Windows kernel32.dll console calls that the /console run uses
 * (src/TresGrep/Program.cs: AttachConsole, FreeConsole), for Mono on Linux.
 * There the process already writes to the terminal it was started from, so there is
 * no console to attach or free: both calls answer TRUE and do nothing.
 * Built as libkernel32.so beside TresGrep.exe; TresGrep.exe.config maps kernel32.dll to it.
 */

/* BOOL AttachConsole(DWORD dwProcessId) */
int AttachConsole(unsigned int dwProcessId)
{
	return 1;
}

/* BOOL FreeConsole(void) */
int FreeConsole(void)
{
	return 1;
}
