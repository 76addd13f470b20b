/*
 * kernel32.dll の代替（スタブ）。Mono on Linux 専用。
 * IniBase (src/WaohSpacer/IniFile.cs) が使う GetPrivateProfileStringA と
 * WritePrivateProfileStringA を、INI ファイルの読み書きとして実装する。
 * Windows では本物の kernel32.dll が使われ、これは使われない。
 * ビルド: gcc -shared -fPIC -o libkernel32.so kernel32.c
 * 読み込み: LD_PRELOAD=.../libkernel32.so mono WaohSpacer.exe
 */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

#define LINE_SIZE 4096

/* IniBase は '\\' 区切りのパスを渡すので '/' 区切りに直す */
static void unix_path(const char *path, char *out)
{
	snprintf(out, LINE_SIZE, "%s", path);
	for (; *out; out++)
	{
		if (*out == '\\')
		{
			*out = '/';
		}
	}
}

/* 前後の空白・改行を取り除く */
static char *trim(char *s)
{
	char *end;
	while (isspace((unsigned char)*s))
	{
		s++;
	}
	end = s + strlen(s);
	while (end > s && isspace((unsigned char)end[-1]))
	{
		*--end = '\0';
	}
	return s;
}

/* 1行を解釈する。戻り値 1: [セクション]、2: キー=値、0: それ以外 */
static int parse(char *line, char **name, char **value)
{
	char *s = trim(line), *p;
	if (*s == '[' && (p = strchr(s, ']')) != NULL)
	{
		*p = '\0';
		*name = trim(s + 1);
		return 1;
	}
	if (*s == ';' || (p = strchr(s, '=')) == NULL)
	{
		return 0;
	}
	*p = '\0';
	*name = trim(s);
	*value = trim(p + 1);
	return 2;
}

/* セクション・キーの値を読み込む。無ければ初期値。コピーした文字数を返す */
int GetPrivateProfileStringA(const char *section, const char *key, const char *defaultValue,
	char *returnedString, int size, const char *fileName)
{
	char path[LINE_SIZE], line[LINE_SIZE], *name, *value;
	const char *result = defaultValue != NULL ? defaultValue : "";
	int inSection = 0, kind;
	FILE *fp;

	unix_path(fileName, path);
	fp = fopen(path, "r");
	while (fp != NULL && fgets(line, sizeof line, fp) != NULL)
	{
		kind = parse(line, &name, &value);
		if (kind == 1)
		{
			inSection = strcasecmp(name, section) == 0;
		}
		else if (kind == 2 && inSection && strcasecmp(name, key) == 0)
		{
			result = value;
			break;
		}
	}
	snprintf(returnedString, size, "%s", result);
	if (fp != NULL)
	{
		fclose(fp);
	}
	return (int)strlen(returnedString);
}

/* セクション・キーに値を書き込む。キーやセクションが無ければ追加し、他の行はそのまま残す */
int WritePrivateProfileStringA(const char *section, const char *key, const char *value,
	const char *fileName)
{
	char path[LINE_SIZE], line[LINE_SIZE], copy[LINE_SIZE], *name, *oldValue;
	char *text = NULL;
	size_t length = 0;
	int inSection = 0, foundSection = 0, written = 0, kind;
	FILE *out = open_memstream(&text, &length);
	FILE *fp;

	unix_path(fileName, path);
	fp = fopen(path, "r");
	while (fp != NULL && fgets(line, sizeof line, fp) != NULL)
	{
		strcpy(copy, line);
		kind = parse(copy, &name, &oldValue);
		if (kind == 1)
		{
			/* セクションの終わりまでにキーが無かったら末尾に追加 */
			if (inSection && !written)
			{
				fprintf(out, "%s=%s\r\n", key, value);
				written = 1;
			}
			inSection = strcasecmp(name, section) == 0;
			foundSection |= inSection;
		}
		else if (kind == 2 && inSection && !written && strcasecmp(name, key) == 0)
		{
			fprintf(out, "%s=%s\r\n", key, value);
			written = 1;
			continue;
		}
		fputs(line, out);
	}
	if (fp != NULL)
	{
		fclose(fp);
	}
	if (!written)
	{
		fflush(out);
		if (length > 0 && text[length - 1] != '\n')
		{
			fputs("\r\n", out);
		}
		if (!foundSection)
		{
			fprintf(out, "[%s]\r\n", section);
		}
		fprintf(out, "%s=%s\r\n", key, value);
	}
	fclose(out);

	fp = fopen(path, "w");
	if (fp == NULL)
	{
		free(text);
		return 0;
	}
	fwrite(text, 1, length, fp);
	free(text);
	return fclose(fp) == 0;
}
