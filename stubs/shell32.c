/* Stand-in for Windows' shell32.dll, for running RemoteLibrary on Linux: SHFileOperation's delete,
 * which FileRW.DeleteFileOrFolder calls. Windows moves the files to the Recycle Bin; this removes
 * them. */
#define _XOPEN_SOURCE 500
#include <ftw.h>
#include <stdio.h>
#include <string.h>

#define FO_DELETE 3

/* WinAPI.SHFILEOPSTRUCT as Mono marshals it here: CharSet.Auto strings come as UTF-8. */
typedef struct {
    void *hwnd;
    unsigned int wFunc;
    const char *pFrom;
    const char *pTo;
    unsigned short fFlags;
    int fAnyOperationsAborted;
    void *hNameMappings;
    const char *lpszProgressTitle;
} SHFILEOPSTRUCT;

static int removeEntry(const char *path, const struct stat *info, int type, struct FTW *ftw)
{
    return remove(path);
}

int SHFileOperation(SHFILEOPSTRUCT *op)
{
    if (op->wFunc != FO_DELETE)
        return 1;
    int failed = 0;
    /* pFrom is a list of names, each ended by a NUL, and the list by an empty name. */
    for (const char *path = op->pFrom; *path != '\0'; path += strlen(path) + 1)
    {
        if (nftw(path, removeEntry, 16, FTW_DEPTH | FTW_PHYS) != 0)
            failed = 1;
    }
    return failed;
}
