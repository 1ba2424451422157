/*
 * Stand-in for the Windows profile API of kernel32 (GetProfileStringA, WriteProfileStringA,
 * GetPrivateProfileStringA, WritePrivateProfileStringA), which GetKeyDotNet.WindowsProfile
 * calls through DllImport("kernel32"). Built by GetKeyDotNet into libkernel32.so beside
 * GetKeyDotNet.dll, where Mono finds it.
 *
 * It reads and writes real INI files: the profile is win.ini in the folder named by WINDIR,
 * else in the home folder; a private profile is the named file, with backslashes read as /
 * (a bare file name lies in the same folder as win.ini). Sections and keys match without case.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define MAX_LINE 4096

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = '\0';
    return s;
}

static void resolve_path(const char *file_name, char *path, size_t size)
{
    const char *dir = getenv("WINDIR");
    char name[MAX_LINE];
    char *p;

    snprintf(name, sizeof name, "%s", file_name);
    for (p = name; *p; p++)
        if (*p == '\\') *p = '/';
    if (strchr(name, '/') != NULL) {
        snprintf(path, size, "%s", name);
        return;
    }
    if (dir == NULL || *dir == '\0') dir = getenv("HOME");
    snprintf(path, size, "%s/%s", dir ? dir : ".", name);
}

/* The section named by a "[name]" line, or NULL when the line is no section header. */
static char *section_of(char *line)
{
    char *s = trim(line), *close;
    if (*s != '[' || (close = strchr(s, ']')) == NULL) return NULL;
    *close = '\0';
    return trim(s + 1);
}

/* The key of a "key=value" line, with *value pointing at the value; NULL for other lines. */
static char *key_of(char *line, char **value)
{
    char *eq = strchr(line, '=');
    if (eq == NULL) return NULL;
    *eq = '\0';
    *value = trim(eq + 1);
    return trim(line);
}

unsigned int GetPrivateProfileStringA(const char *section, const char *key, const char *def,
                                      char *buffer, unsigned int size, const char *file_name)
{
    char path[MAX_LINE], line[MAX_LINE], copy[MAX_LINE];
    const char *result = def ? def : "";
    char found[MAX_LINE];
    int in_section = 0;
    FILE *f;
    size_t n;

    if (buffer == NULL || size == 0) return 0;
    resolve_path(file_name, path, sizeof path);
    if (section != NULL && key != NULL && (f = fopen(path, "r")) != NULL) {
        while (fgets(line, sizeof line, f) != NULL) {
            char *name, *k, *v;
            strcpy(copy, line);
            if ((name = section_of(copy)) != NULL) {
                in_section = strcasecmp(name, section) == 0;
                continue;
            }
            strcpy(copy, line);
            if (in_section && (k = key_of(copy, &v)) != NULL && strcasecmp(k, key) == 0) {
                snprintf(found, sizeof found, "%s", v);
                result = found;
                break;
            }
        }
        fclose(f);
    }
    n = strlen(result);
    if (n > size - 1) n = size - 1;
    memcpy(buffer, result, n);
    buffer[n] = '\0';
    return (unsigned int)n;
}

int WritePrivateProfileStringA(const char *section, const char *key, const char *value,
                               const char *file_name)
{
    char path[MAX_LINE], line[MAX_LINE], copy[MAX_LINE];
    char *text = NULL;
    size_t length = 0, capacity = 0;
    int in_section = 0, section_seen = 0, written = 0;
    FILE *f;

    if (section == NULL || key == NULL) return 0;
    resolve_path(file_name, path, sizeof path);

    /* The file is rebuilt in memory: the key's line is replaced (or dropped for a NULL value),
       or added at the end of its section, or with a new section at the end of the file. */
#define APPEND(str) do { size_t l_ = strlen(str); \
        if (length + l_ + 1 > capacity) { capacity = (length + l_ + 1) * 2; text = realloc(text, capacity); } \
        memcpy(text + length, str, l_ + 1); length += l_; } while (0)
    APPEND("");
    if ((f = fopen(path, "r")) != NULL) {
        while (fgets(line, sizeof line, f) != NULL) {
            char *name, *k, *v;
            if (strchr(line, '\n') == NULL) strcat(line, "\n");
            strcpy(copy, line);
            if ((name = section_of(copy)) != NULL) {
                if (in_section && !written && value != NULL) {
                    snprintf(copy, sizeof copy, "%s=%s\n", key, value);
                    APPEND(copy);
                    written = 1;
                }
                in_section = strcasecmp(name, section) == 0;
                section_seen |= in_section;
                APPEND(line);
                continue;
            }
            strcpy(copy, line);
            if (in_section && (k = key_of(copy, &v)) != NULL && strcasecmp(k, key) == 0) {
                if (value != NULL && !written) {
                    snprintf(copy, sizeof copy, "%s=%s\n", key, value);
                    APPEND(copy);
                }
                written = 1;
                continue;
            }
            APPEND(line);
        }
        fclose(f);
    }
    if (!written && value != NULL) {
        if (!section_seen) {
            snprintf(copy, sizeof copy, "[%s]\n", section);
            APPEND(copy);
        }
        snprintf(copy, sizeof copy, "%s=%s\n", key, value);
        APPEND(copy);
    }
#undef APPEND

    if ((f = fopen(path, "w")) == NULL) {
        free(text);
        return 0;
    }
    fputs(text, f);
    fclose(f);
    free(text);
    return 1;
}

unsigned int GetProfileStringA(const char *section, const char *key, const char *def,
                               char *buffer, unsigned int size)
{
    return GetPrivateProfileStringA(section, key, def, buffer, size, "win.ini");
}

int WriteProfileStringA(const char *section, const char *key, const char *value)
{
    return WritePrivateProfileStringA(section, key, value, "win.ini");
}
