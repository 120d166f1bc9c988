/* Stand-in for the vault's query engine EAPCIQuery.dll: a strategy keeps its role (RT) or its
 * behaviour and method (P); a query answers UTF-8 JSON, with its byte length, that carries the
 * start object it was given and the strategy's settings. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    char *role, *behavior, *method, *result;
} strategy;

static char *copy(const char *s, int len)
{
    char *c = malloc(len + 1);
    memcpy(c, s, len);
    c[len] = 0;
    return c;
}

static void *new_strategy(void)
{
    return calloc(1, sizeof(strategy));
}

static void delete_strategy(strategy *sg)
{
    free(sg->role);
    free(sg->behavior);
    free(sg->method);
    free(sg->result);
    free(sg);
}

/* Writes one JSON string value, escaping quotes, backslashes and control characters. */
static size_t put_string(char *out, const char *s)
{
    size_t n = 0;
    out[n++] = '"';
    for (; s && *s; s++) {
        if (*s == '"' || *s == '\\')
            out[n++] = '\\';
        if ((unsigned char)*s < 0x20)
            n += sprintf(out + n, "\\u%04x", *s);
        else
            out[n++] = *s;
    }
    out[n++] = '"';
    return n;
}

static void answer(strategy *sg, const char *kind, const char *begin, int begin_len, char **result, intptr_t *result_len)
{
    size_t cap = 64 + begin_len + 6 * (strlen(sg->role ? sg->role : "") + strlen(sg->behavior ? sg->behavior : "") + strlen(sg->method ? sg->method : ""));
    char *out = malloc(cap), *start = copy(begin, begin_len);
    size_t n = sprintf(out, "{\"Query\":\"%s\",", kind);
    if (sg->role) {
        n += sprintf(out + n, "\"Role\":");
        n += put_string(out + n, sg->role);
    } else {
        n += sprintf(out + n, "\"Behavior\":");
        n += put_string(out + n, sg->behavior);
        n += sprintf(out + n, ",\"Method\":");
        n += put_string(out + n, sg->method);
    }
    n += sprintf(out + n, ",\"Start\":%s}", start);
    free(start);
    free(sg->result);
    sg->result = out;
    *result = out;
    *result_len = (intptr_t)n;
}

void *NewRTQueryStrategy(void) { return new_strategy(); }
void *DeleteRTQueryStrategy(void *sg) { delete_strategy(sg); return 0; }
void SetRTQueryStrategyRole(strategy *sg, const char *role, int len) { free(sg->role); sg->role = copy(role, len); }
void RTQuery(const char *begin, int len, strategy *sg, char **result, intptr_t *result_len) { answer(sg, "RT", begin, len, result, result_len); }

void *NewPQueryStrategy(void) { return new_strategy(); }
void DeletePQueryStrategy(void *sg) { delete_strategy(sg); }
void SetPQueryStrategyBehavior(strategy *sg, const char *b, int len) { free(sg->behavior); sg->behavior = copy(b, len); }
void SetPQueryStrategyMethod(strategy *sg, const char *m, int len) { free(sg->method); sg->method = copy(m, len); }
void PQuery(const char *begin, int len, strategy *sg, char **result, intptr_t *result_len) { answer(sg, "P", begin, len, result, result_len); }
