/* Stand-in for kernel32's GetPrivateProfileStringW on non-Windows, where Mono has no such entry
 * point. Built with gcc into libkernel32.so beside the exe (kernel32.targets) and found through the
 * dllmap in the exe's config (app.config). It reads the INI file as UTF-8 text and matches section
 * and key names without regard to case. The string arguments arrive as UTF-16; the buffer is filled
 * with UTF-8 and counted in bytes, since Mono's Marshal.PtrToStringAuto reads bytes on Linux. */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

/* A new UTF-8 copy of a UTF-16 string; NULL stays NULL. */
static char *to_utf8(const uint16_t *s) {
    if (s == NULL) {
        return NULL;
    }
    size_t n = 0;
    while (s[n]) {
        n++;
    }
    unsigned char *out = malloc(n * 3 + 1), *p = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        }
        if (c < 0x80) {
            *p++ = c;
        } else if (c < 0x800) {
            *p++ = 0xC0 | c >> 6;
            *p++ = 0x80 | (c & 0x3F);
        } else if (c < 0x10000) {
            *p++ = 0xE0 | c >> 12;
            *p++ = 0x80 | (c >> 6 & 0x3F);
            *p++ = 0x80 | (c & 0x3F);
        } else {
            *p++ = 0xF0 | c >> 18;
            *p++ = 0x80 | (c >> 12 & 0x3F);
            *p++ = 0x80 | (c >> 6 & 0x3F);
            *p++ = 0x80 | (c & 0x3F);
        }
    }
    *p = 0;
    return (char *)out;
}

static char *trim(char *s) {
    while (isspace((unsigned char)*s)) {
        s++;
    }
    char *end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) {
        *--end = 0;
    }
    return s;
}

/* With a null section the section names are listed, with a null key the key names of the section;
 * each name is ended by a null and the list by one more. A list that does not fit is cut, ended by
 * two nulls and nSize - 2 is returned. Otherwise the key's value, or the default when it is missing,
 * is copied, cut to nSize - 1 bytes when it does not fit, and its length is returned. */
int GetPrivateProfileStringW(const uint16_t *wSection, const uint16_t *wKey, const uint16_t *wDefault,
                             char *buffer, int nSize, const uint16_t *wFilename) {
    char *section = to_utf8(wSection), *key = to_utf8(wKey), *def = to_utf8(wDefault), *filename = to_utf8(wFilename);
    char *list = NULL, *value = NULL, *line = NULL;
    size_t listLen = 0, lineCap = 0;
    FILE *names = open_memstream(&list, &listLen);
    FILE *f = fopen(filename, "r");
    int inSection = 0;
    while (f != NULL && value == NULL && getline(&line, &lineCap, f) != -1) {
        char *s = trim(strncmp(line, "\xEF\xBB\xBF", 3) == 0 ? line + 3 : line);
        char *end = strchr(s, s[0] == '[' ? ']' : '=');
        if (end == NULL) {
            continue;
        }
        *end = 0;
        if (s[0] == '[') {
            s = trim(s + 1);
            if (section == NULL) {
                fwrite(s, 1, strlen(s) + 1, names);
            } else {
                inSection = strcasecmp(s, section) == 0;
            }
        } else if (inSection) {
            s = trim(s);
            if (key == NULL) {
                fwrite(s, 1, strlen(s) + 1, names);
            } else if (strcasecmp(s, key) == 0) {
                value = strdup(trim(end + 1));
            }
        }
    }
    fclose(names);
    int ret;
    if (section == NULL || key == NULL) {
        ret = (int)listLen + 1 > nSize ? nSize - 2 : (int)listLen;
        memcpy(buffer, list, ret);
        buffer[ret] = 0;
        if (ret == nSize - 2) {
            buffer[ret + 1] = 0;
        }
    } else {
        const char *result = value != NULL ? value : def != NULL ? def : "";
        int len = (int)strlen(result);
        ret = len > nSize - 1 ? nSize - 1 : len;
        memcpy(buffer, result, ret);
        buffer[ret] = 0;
    }
    if (f != NULL) {
        fclose(f);
    }
    free(section);
    free(key);
    free(def);
    free(filename);
    free(list);
    free(value);
    free(line);
    return ret;
}
