/*
 * Stand-in for kernel32's GetPrivateProfileString, which Linux lacks: the one function of it that
 * RenvaTec's IniFile reads ECRConf.ini with. Mapped from "kernel32" by the dllmap in
 * 002_RenvaTec/App.config. As on Windows for a given section and key: [section] headers and
 * key=value lines, names compared without case, the value trimmed and its surrounding quotes
 * dropped, the default where the file, section or key is missing; the result is cut to size-1
 * characters and its length returned.
 */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *end = s + strlen(s);
    while (isspace((unsigned char)*s)) s++;
    while (end > s && isspace((unsigned char)end[-1])) end--;
    *end = 0;
    return s;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *returned, int size, const char *path)
{
    char line[1024];
    const char *value = def ? def : "";
    int in_section = 0, length;
    FILE *file = fopen(path, "r");

    while (file && fgets(line, sizeof line, file)) {
        char *text = trim(line), *separator;
        if (*text == '[' && (separator = strchr(text, ']'))) {
            *separator = 0;
            in_section = strcasecmp(trim(text + 1), section) == 0;
        } else if (in_section && *text != ';' && (separator = strchr(text, '='))) {
            *separator = 0;
            if (strcasecmp(trim(text), key) == 0) {
                char *found = trim(separator + 1);
                length = strlen(found);
                if (length >= 2 && (*found == '"' || *found == '\'') && found[length - 1] == *found) {
                    found[length - 1] = 0;
                    found++;
                }
                value = found;
                break;
            }
        }
    }
    if (size <= 0) length = 0;
    else {
        length = strlen(value);
        if (length > size - 1) length = size - 1;
        memmove(returned, value, length);
        returned[length] = 0;
    }
    if (file) fclose(file);
    return length;
}
