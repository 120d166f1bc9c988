/* Stand-in for a native (Type 2) plug-in: one export of each shape that ReflectHelper calls, each
 * computing its UTF-8 result from its inputs, and FreeString for the results. */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *join(const char *a, int alen, const char *sep, const char *b, int blen, const char *end, intptr_t *len)
{
    size_t n = alen + strlen(sep) + blen + strlen(end);
    char *out = malloc(n + 1);
    memcpy(out, a, alen);
    strcpy(out + alen, sep);
    memcpy(out + alen + strlen(sep), b, blen);
    strcpy(out + alen + strlen(sep) + blen, end);
    if (len)
        *len = (intptr_t)n;
    return out;
}

static const char *doc_type(const char *ext)
{
    static const char *drawing[] = { "dwg", "exb", "slddrw", "drw", "catdrawing", 0 };
    static const char *doc3d[] = { "sldprt", "sldasm", "prt", "asm", "ipt", "iam", "catpart", "catproduct", "ics", 0 };
    for (int i = 0; drawing[i]; i++)
        if (!strcasecmp(ext, drawing[i]))
            return "Drawing";
    for (int i = 0; doc3d[i]; i++)
        if (!strcasecmp(ext, doc3d[i]))
            return "3DDocument";
    return "Document";
}

static size_t xml_escape(const char *s, char *out)
{
    size_t e = 0;
    for (; *s; s++) {
        const char *r = *s == '&' ? "&amp;" : *s == '<' ? "&lt;" : *s == '"' ? "&quot;" : 0;
        if (r) {
            strcpy(out + e, r);
            e += strlen(r);
        } else
            out[e++] = *s;
    }
    out[e] = 0;
    return e;
}

/* ExternalFunction shape: takes the ExtractPatameter JSON and gives the extract XML, a Node for
 * every "FileName" in it. */
char *ExtractXml(const char *param, int len, intptr_t *result_len)
{
    size_t n = 0;
    char *out = malloc(256 + 24 * (size_t)len), *json = join(param, len, "", "", 0, "", 0);
    const char *key = "\"FileName\":\"", *p = json;
    n += sprintf(out, "<Nodes>");
    while ((p = strstr(p, key))) {
        char name[4096], esc[5 * sizeof name], base_esc[5 * sizeof name];
        size_t k = 0;
        for (p += strlen(key); *p && *p != '"' && k < sizeof name - 1; p++) {
            if (*p == '\\')
                p++;
            name[k++] = *p;
        }
        name[k] = 0;
        const char *base = strrchr(name, '/') ? strrchr(name, '/') + 1 : name;
        const char *ext = strrchr(base, '.') ? strrchr(base, '.') + 1 : "";
        xml_escape(name, esc);
        xml_escape(base, base_esc);
        n += sprintf(out + n, "<Node FileName=\"%s\" DocumentType=\"%s\" ConfigName=\"\" ChildFile=\"\"><Properties><P n=\"name\" v=\"%s\"/></Properties></Node>",
                     esc, doc_type(ext), base_esc);
    }
    n += sprintf(out + n, "</Nodes>");
    free(json);
    *result_len = (intptr_t)n;
    return out;
}

/* ExternalFunction4 shape: the input in upper case, NUL-terminated. */
char *ToUpper(const char *param, int len)
{
    char *out = join(param, len, "", "", 0, "", 0);
    for (char *c = out; *c; c++)
        *c = toupper((unsigned char)*c);
    return out;
}

/* ExternalFunctionP2 shape: the rule and the data as one JSON object, {"Rule":rule,"Data":data}. */
char *RuleAndData(const char *rule, int rlen, const char *data, int dlen, intptr_t *result_len)
{
    char *head = join("{\"Rule\":", 8, "", rule, rlen, "", 0);
    char *out = join(head, (int)strlen(head), ",\"Data\":", data, dlen, "}", result_len);
    free(head);
    return out;
}

/* ExternalFunctionP3 shape: the three inputs joined with '|'. */
void Join3(const char *a, int alen, const char *b, int blen, const char *c, int clen, char **result, intptr_t *result_len)
{
    char *ab = join(a, alen, "|", b, blen, "", 0);
    *result = join(ab, (int)strlen(ab), "|", c, clen, "", result_len);
    free(ab);
}

void FreeString(char *s)
{
    free(s);
}
