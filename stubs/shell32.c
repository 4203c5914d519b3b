/* Stand-in for the two functions of Windows' shell32.dll that FileOperations and RecycleBin call
 * (SHFileOperationA, SHEmptyRecycleBin), for systems that have no shell32. Built by
 * src/DuplicateFilesFinder.csproj as libshell32.so; DuplicateFilesFinder.dll.config maps both
 * spellings of the DLL's name to it under Mono. It shows no dialogs. The recycle bin is the folder
 * $XDG_DATA_HOME/Trash/files, else ~/.local/share/Trash/files. */
#define _XOPEN_SOURCE 700
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <fnmatch.h>
#include <ftw.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define FO_MOVE 1
#define FO_COPY 2
#define FO_DELETE 3
#define FOF_ALLOWUNDO 0x40

struct file_op {
    int hwnd;
    int function;
    const char *from;
    const char *to;
    short flags;
    int any_operations_aborted;
    int name_mappings;
    const char *progress_title;
};

/* '\\' separates path parts as '/' does; a trailing separator names the same folder. */
static void to_slashes(char *path)
{
    size_t length = strlen(path);
    for (size_t i = 0; i < length; i++)
        if (path[i] == '\\') path[i] = '/';
    while (length > 1 && path[length - 1] == '/') path[--length] = 0;
}

static const char *last_part(const char *path)
{
    const char *slash = strrchr(path, '/');
    return slash ? slash + 1 : path;
}

static int make_dirs(const char *path)
{
    char buf[4096];
    snprintf(buf, sizeof buf, "%s", path);
    for (char *p = buf + 1; *p; p++) {
        if (*p != '/') continue;
        *p = 0;
        if (mkdir(buf, 0777) != 0 && errno != EEXIST) return errno;
        *p = '/';
    }
    return mkdir(buf, 0777) != 0 && errno != EEXIST ? errno : 0;
}

static int remove_entry(const char *path, const struct stat *st, int type, struct FTW *ftw)
{
    (void) st; (void) type; (void) ftw;
    return remove(path) != 0 ? errno : 0;
}

static int remove_all(const char *path)
{
    return nftw(path, remove_entry, 16, FTW_DEPTH | FTW_PHYS);
}

static int apply_item(int function, int flags, char *item, const char *to);

static int copy_all(const char *from, const char *to)
{
    struct stat st;
    if (lstat(from, &st) != 0) return errno;
    if (S_ISDIR(st.st_mode)) {
        if (mkdir(to, st.st_mode & 07777) != 0 && errno != EEXIST) return errno;
        char entries[4096];
        snprintf(entries, sizeof entries, "%s/*", from);
        return apply_item(FO_COPY, 0, entries, to);
    }
    int in = open(from, O_RDONLY);
    if (in < 0) return errno;
    int out = open(to, O_WRONLY | O_CREAT | O_TRUNC, st.st_mode & 07777);
    if (out < 0) { int rc = errno; close(in); return rc; }
    char buf[65536];
    ssize_t n;
    int rc = 0;
    while ((n = read(in, buf, sizeof buf)) > 0)
        if (write(out, buf, n) != n) { rc = errno ? errno : EIO; break; }
    if (n < 0) rc = errno;
    close(in);
    if (close(out) != 0 && rc == 0) rc = errno;
    return rc;
}

static int move_to(const char *from, const char *to)
{
    if (rename(from, to) == 0) return 0;
    if (errno != EXDEV) return errno;
    int rc = copy_all(from, to);
    return rc ? rc : remove_all(from);
}

static void recycle_bin(char *buf, size_t size)
{
    const char *data = getenv("XDG_DATA_HOME");
    if (data && *data)
        snprintf(buf, size, "%s/Trash/files", data);
    else
        snprintf(buf, size, "%s/.local/share/Trash/files", getenv("HOME") ? getenv("HOME") : "");
}

/* Carries out the operation on one existing item. */
static int apply(int function, int flags, const char *item, const char *to)
{
    char target[4096];
    if (function == FO_DELETE && !(flags & FOF_ALLOWUNDO)) return remove_all(item);
    if (function == FO_DELETE) {
        char bin[4096];
        recycle_bin(bin, sizeof bin);
        int rc = make_dirs(bin);
        if (rc) return rc;
        snprintf(target, sizeof target, "%s/%s", bin, last_part(item));
        for (int n = 2; access(target, F_OK) == 0; n++)
            snprintf(target, sizeof target, "%s/%s.%d", bin, last_part(item), n);
        return move_to(item, target);
    }
    snprintf(target, sizeof target, "%s/%s", to, last_part(item));
    return function == FO_MOVE ? move_to(item, target) : copy_all(item, target);
}

static int not_dots(const struct dirent *entry)
{
    return strcmp(entry->d_name, ".") && strcmp(entry->d_name, "..");
}

/* An item whose last part holds a wildcard stands for the entries of its folder that match it. */
static int apply_item(int function, int flags, char *item, const char *to)
{
    char *pattern = (char *) last_part(item);
    if (!strpbrk(pattern, "*?")) return access(item, F_OK) == 0 ? apply(function, flags, item, to) : ENOENT;
    char folder[4096];
    snprintf(folder, sizeof folder, "%.*s", (int) (pattern - item), item);
    struct dirent **entries;
    int count = scandir(*folder ? folder : ".", &entries, not_dots, NULL);
    if (count < 0) return errno;
    int rc = 0;
    for (int i = 0; i < count; i++) {
        if (rc == 0 && fnmatch(pattern, entries[i]->d_name, 0) == 0) {
            char path[4096];
            snprintf(path, sizeof path, "%s%s", folder, entries[i]->d_name);
            rc = apply(function, flags, path, to);
        }
        free(entries[i]);
    }
    free(entries);
    return rc;
}

/* The source is a list of paths, each ended by a NUL. Mono's marshaler ends a string at its first
 * NUL, so only the list's first path arrives here; the bytes after it are not the caller's. */
int SHFileOperationA(struct file_op *op)
{
    char item[4096], to[4096] = "";
    op->any_operations_aborted = 0;
    if (op->function < FO_MOVE || op->function > FO_DELETE || !op->from || !*op->from) return EINVAL;
    snprintf(item, sizeof item, "%s", op->from);
    if (op->to) snprintf(to, sizeof to, "%s", op->to);
    to_slashes(item);
    to_slashes(to);
    return apply_item(op->function, op->flags, item, to);
}

unsigned int SHEmptyRecycleBin(void *hwnd, const void *root_path, unsigned int flags)
{
    (void) hwnd; (void) root_path; (void) flags;
    char all[4096];
    recycle_bin(all, sizeof all);
    strncat(all, "/*", sizeof all - strlen(all) - 1);
    int rc = apply_item(FO_DELETE, 0, all, NULL);
    return rc == ENOENT ? 0 : rc;
}
