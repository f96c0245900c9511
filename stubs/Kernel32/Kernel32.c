/* Stand-in for Windows' Kernel32 performance counter: the two Kernel32.dll calls of BrainTimer
   (QueryPerformanceCounter, QueryPerformanceFrequency) over clock_gettime(CLOCK_MONOTONIC),
   counting nanoseconds. Both return a Win32 BOOL. */
#include <time.h>

int QueryPerformanceCounter(long long *lpPerformanceCount)
{
    struct timespec now;
    if (clock_gettime(CLOCK_MONOTONIC, &now) != 0)
        return 0;
    *lpPerformanceCount = (long long)now.tv_sec * 1000000000LL + now.tv_nsec;
    return 1;
}

int QueryPerformanceFrequency(long long *lpFrequency)
{
    *lpFrequency = 1000000000LL;
    return 1;
}
