/*
 * Stand-in for ICATelemetryWrapper.dll, the telemetry library that src/IcaTelemetry/TelemetryHelper.cs
 * calls (default DllImports: narrow strings, return 1 = TELEMETRY_ERROR_SUCCESS, 0 = failure).
 * Portable C: builds as a Windows DLL and, for the tests, as a shared library off Windows.
 *
 * A context collects name/value properties for one domain. Attaching the sink takes the file named
 * by the environment variable ICA_TELEMETRY_FILE; each send appends one line to it:
 *     <domain> TAB <message type> [TAB <name>=<value>]... LF
 * With the variable unset, sending writes nothing and succeeds.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#else
#define EXPORT __attribute__((visibility("default")))
#endif

enum { TELEMETRY_ERROR_FAILURE = 0, TELEMETRY_ERROR_SUCCESS = 1 };

typedef struct { char *name, *value; } TelemetryProperty;
typedef struct { size_t capacity, size; TelemetryProperty *props; } TelemetryPropertiesList;
typedef struct { char *domain, *sink; TelemetryPropertiesList list; } TelemetryContext;

static char *Copy(const char *s)
{
    char *copy = malloc(strlen(s) + 1);
    return copy ? strcpy(copy, s) : NULL;
}

EXPORT int WrapperTelemetryContextCreate(const char *domain, TelemetryContext **telemetryOut)
{
    TelemetryContext *c;
    if (!telemetryOut)
        return TELEMETRY_ERROR_FAILURE;
    *telemetryOut = NULL;
    if (!domain || !(c = calloc(1, sizeof *c)))
        return TELEMETRY_ERROR_FAILURE;
    if (!(c->domain = Copy(domain)))
    {
        free(c);
        return TELEMETRY_ERROR_FAILURE;
    }
    *telemetryOut = c;
    return TELEMETRY_ERROR_SUCCESS;
}

EXPORT int WrapperTelemetryContextAttachSink(TelemetryContext *c)
{
    const char *file = getenv("ICA_TELEMETRY_FILE");
    if (!c)
        return TELEMETRY_ERROR_FAILURE;
    free(c->sink);
    c->sink = file && *file ? Copy(file) : NULL;
    return file && *file && !c->sink ? TELEMETRY_ERROR_FAILURE : TELEMETRY_ERROR_SUCCESS;
}

EXPORT void WrapperTelemetryContextDestroy(TelemetryContext *c)
{
    size_t i;
    if (!c)
        return;
    for (i = 0; i < c->list.size; i++)
    {
        free(c->list.props[i].name);
        free(c->list.props[i].value);
    }
    free(c->list.props);
    free(c->sink);
    free(c->domain);
    free(c);
}

/* Hands out the context's property list (TelemetryPropertiesList); it lives until the context is destroyed. */
EXPORT int WrapperTelemetryContextAddProperties(TelemetryContext *c, TelemetryPropertiesList **propertiesOut)
{
    if (!c || !propertiesOut)
        return TELEMETRY_ERROR_FAILURE;
    *propertiesOut = &c->list;
    return TELEMETRY_ERROR_SUCCESS;
}

EXPORT int WrapperTelemetryContextAddProperty(TelemetryContext *c, const char *name, const char *value)
{
    TelemetryProperty p;
    if (!c || !name)
        return TELEMETRY_ERROR_FAILURE;
    if (c->list.size == c->list.capacity)
    {
        size_t capacity = c->list.capacity ? 2 * c->list.capacity : 8;
        TelemetryProperty *props = realloc(c->list.props, capacity * sizeof *props);
        if (!props)
            return TELEMETRY_ERROR_FAILURE;
        c->list.props = props;
        c->list.capacity = capacity;
    }
    p.name = Copy(name);
    p.value = Copy(value ? value : "");
    if (!p.name || !p.value)
    {
        free(p.name);
        free(p.value);
        return TELEMETRY_ERROR_FAILURE;
    }
    c->list.props[c->list.size++] = p;
    return TELEMETRY_ERROR_SUCCESS;
}

EXPORT int WrapperTelemetryContextSend(TelemetryContext *c, const char *messageType)
{
    FILE *f;
    size_t i;
    int ok;
    if (!c)
        return TELEMETRY_ERROR_FAILURE;
    if (!c->sink)
        return TELEMETRY_ERROR_SUCCESS;
    if (!(f = fopen(c->sink, "a")))
        return TELEMETRY_ERROR_FAILURE;
    ok = fprintf(f, "%s\t%s", c->domain, messageType ? messageType : "") >= 0;
    for (i = 0; ok && i < c->list.size; i++)
        ok = fprintf(f, "\t%s=%s", c->list.props[i].name, c->list.props[i].value) >= 0;
    ok = ok && fputc('\n', f) != EOF;
    return fclose(f) == 0 && ok ? TELEMETRY_ERROR_SUCCESS : TELEMETRY_ERROR_FAILURE;
}

/* Sends, then hands out the property list that was sent. */
EXPORT int WrapperTelemetryContextSendWithProperties(TelemetryContext *c, const char *messageType, TelemetryPropertiesList **propertiesOut)
{
    int ret = WrapperTelemetryContextSend(c, messageType);
    if (ret == TELEMETRY_ERROR_SUCCESS)
        ret = WrapperTelemetryContextAddProperties(c, propertiesOut);
    return ret;
}
