/*
 * Stand-in for kernel32's GetPrivateProfileString and WritePrivateProfileString, which Mono does
 * not have (built as libprofile.so; Garvelix.UI.Library's Garvelix.UI.Library.dll.config and Garvelix.Services'
 * Garvelix.Services.dll.config map kernel32's two entries to it). It reads and writes the named INI file: [section] lines, then key=value lines;
 * names match in any case, blanks around names and values are dropped, lines end in CR LF.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct {
	char *section;			/* the section's header line */
	char *last;			/* the end of the section's last line that is not blank */
	char *line, *lineEnd;		/* the key's line, up to and with its line break */
	char *value, *valueEnd;
} PLACE;

static char *read_all(const char *name)
{
	FILE *fp = fopen(name, "rb");
	long size = 0;
	if (fp && !fseek(fp, 0, SEEK_END))
		size = ftell(fp);
	char *text = calloc(1, size + 1);
	if (fp) {
		fseek(fp, 0, SEEK_SET);
		size = fread(text, 1, size, fp);
		text[size] = 0;
		fclose(fp);
	}
	return text;
}

static int blank(char c) { return c == ' ' || c == '\t' || c == '\r' || c == '\n'; }

/* Whether [from, to) without its blanks is name, in any case. */
static int same(const char *from, const char *to, const char *name)
{
	while (from < to && blank(*from))
		from++;
	while (to > from && blank(to[-1]))
		to--;
	return strlen(name) == (size_t)(to - from) && !strncasecmp(from, name, to - from);
}

static PLACE find(char *text, const char *section, const char *key)
{
	PLACE p = { 0 };
	for (char *line = text, *end; *line; line = end) {
		end = strchr(line, '\n');
		end = end ? end + 1 : line + strlen(line);
		char *s = line;
		while (s < end && blank(*s))
			s++;
		if (*s == '[') {
			if (p.section)
				break;
			char *close = memchr(s, ']', end - s);
			if (close && same(s + 1, close, section))
				p.section = line, p.last = end;
		} else if (p.section && s < end) {
			char *equals = memchr(s, '=', end - s);
			p.last = end;
			if (equals && !p.line && same(s, equals, key)) {
				p.line = line, p.lineEnd = end;
				p.value = equals + 1, p.valueEnd = end;
				while (p.value < p.valueEnd && blank(*p.value))
					p.value++;
				while (p.valueEnd > p.value && blank(p.valueEnd[-1]))
					p.valueEnd--;
			}
		}
	}
	return p;
}

/* Copies the value, or the default when there is none, cut to size - 1 characters. */
int GetPrivateProfileString(const char *section, const char *key, const char *defaultValue, char *value, int size,
	const char *fileName)
{
	char *text = read_all(fileName);
	PLACE p = section && key ? find(text, section, key) : (PLACE){ 0 };
	const char *from = p.line ? p.value : defaultValue ? defaultValue : "";
	int n = p.line ? (int)(p.valueEnd - p.value) : (int)strlen(from);
	if (size <= 0)
		n = 0;
	else {
		if (n > size - 1)
			n = size - 1;
		memcpy(value, from, n);
		value[n] = 0;
	}
	free(text);
	return n;
}

/* Sets key=value in the section, adding either where missing; a null value removes the key.
 * Returns nonzero on success (a BOOL). */
int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *fileName)
{
	if (!section)
		return 0;
	char *text = read_all(fileName);
	PLACE p = find(text, section, key);
	char *cut = text + strlen(text), *resume = cut;	/* text in [cut, resume) gives way to the new lines */
	char *add = malloc(strlen(section) + strlen(key) + (value ? strlen(value) : 0) + 16);
	add[0] = 0;
	if (p.line) {
		cut = p.line, resume = p.lineEnd;
		if (value)
			sprintf(add, "%s=%s\r\n", key, value);
	} else if (value) {
		if (p.section)
			cut = resume = p.last;
		if (cut > text && cut[-1] != '\n')
			strcat(add, "\r\n");
		if (!p.section)
			sprintf(add + strlen(add), "[%s]\r\n", section);
		sprintf(add + strlen(add), "%s=%s\r\n", key, value);
	}
	FILE *fp = fopen(fileName, "wb");
	int ok = fp && fwrite(text, 1, cut - text, fp) == (size_t)(cut - text) && fputs(add, fp) >= 0
		&& fputs(resume, fp) >= 0;
	if (fp && fclose(fp))
		ok = 0;
	free(add);
	free(text);
	return ok;
}
