/* Stand-in for Windows' kernel32.dll, for running RemoteLibrary on Linux: GetSystemTimes, which
 * CpuUsage calls, read from the first line of /proc/stat. */
#include <stdio.h>
#include <stdint.h>
#include <unistd.h>

typedef struct { uint32_t low, high; } FILETIME;

static void fill(FILETIME *time, unsigned long long jiffies, long hz)
{
    /* FILETIME counts 100 ns units. */
    unsigned long long units = jiffies * 10000000ULL / (unsigned long long)hz;
    time->low = (uint32_t)units;
    time->high = (uint32_t)(units >> 32);
}

int GetSystemTimes(FILETIME *idleTime, FILETIME *kernelTime, FILETIME *userTime)
{
    unsigned long long user, nice, system, idle, iowait, irq, softirq;
    FILE *stat = fopen("/proc/stat", "r");
    if (stat == NULL)
        return 0;
    int read = fscanf(stat, "cpu %llu %llu %llu %llu %llu %llu %llu",
                      &user, &nice, &system, &idle, &iowait, &irq, &softirq);
    fclose(stat);
    if (read != 7)
        return 0;

    long hz = sysconf(_SC_CLK_TCK);
    /* As on Windows, kernel time includes idle time. */
    fill(idleTime, idle + iowait, hz);
    fill(kernelTime, system + irq + softirq + idle + iowait, hz);
    fill(userTime, user + nice, hz);
    return 1;
}
