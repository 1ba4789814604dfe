/* Stand-in for the three Windows console calls of SUSIDCLI (kernel32 is not on this host).
   A handle is a file descriptor; the console mode bits map onto the terminal's termios flags. */
#include <termios.h>
#include <stdint.h>

#define STD_INPUT_HANDLE ((uint32_t)-10)
#define ENABLE_LINE_INPUT 0x0002
#define ENABLE_ECHO_INPUT 0x0004

intptr_t GetStdHandle(uint32_t nStdHandle)
{
    return nStdHandle == STD_INPUT_HANDLE ? 0 : -1;
}

int GetConsoleMode(intptr_t hConsoleHandle, uint32_t *lpMode)
{
    struct termios t;
    if (tcgetattr((int)hConsoleHandle, &t) != 0)
        return 0;
    *lpMode = ((t.c_lflag & ICANON) ? ENABLE_LINE_INPUT : 0) | ((t.c_lflag & ECHO) ? ENABLE_ECHO_INPUT : 0);
    return 1;
}

int SetConsoleMode(intptr_t hConsoleHandle, uint32_t dwMode)
{
    struct termios t;
    if (tcgetattr((int)hConsoleHandle, &t) != 0)
        return 0;
    t.c_lflag = (dwMode & ENABLE_LINE_INPUT) ? (t.c_lflag | ICANON) : (t.c_lflag & ~ICANON);
    t.c_lflag = (dwMode & ENABLE_ECHO_INPUT) ? (t.c_lflag | ECHO) : (t.c_lflag & ~ECHO);
    return tcsetattr((int)hConsoleHandle, TCSANOW, &t) == 0;
}
