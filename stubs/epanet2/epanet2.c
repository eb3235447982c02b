/*
 * Stand-in for the EPANET 2 toolkit library (epanet2.dll, epanet2_2.dll). It reads the
 * simulation period and time steps from the input's [TIMES] section and steps through that period:
 * hydraulic periods, then quality periods. It solves no network: the report holds the times read
 * and the number of periods solved, and the output file holds the number of periods solved and
 * the time reached, in seconds, for hydraulics and quality. Times are counted in 64-bit longs,
 * as EPANETFns marshals them.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define ERR_INPUT_FILE 302
#define ERR_OPTION_VALUE 213

static FILE *rptFile;
static char outPath[4096];
static long duration, hydStep, qualStep;
static long hydTime, qualTime, hydPeriods, qualPeriods;

/* Decimal hours or H:MM[:SS], then an optional unit word (SEC, MIN, HOURS, DAYS) for a decimal
   value, as seconds; -1 when it can't be read. */
static long parseTime(const char *value, const char *unit)
{
    int h = 0, m = 0, s = 0;
    char *end;
    double number;

    if (strchr(value, ':'))
        return sscanf(value, "%d:%d:%d", &h, &m, &s) >= 2 ? h * 3600L + m * 60L + s : -1;
    number = strtod(value, &end);
    if (end == value || *end || number < 0)
        return -1;
    switch (toupper((unsigned char)unit[0]))
    {
    case 'S':
        return (long)number;
    case 'M':
        return (long)(number * 60);
    case 'D':
        return (long)(number * 86400);
    default:
        return (long)(number * 3600);
    }
}

static int fail(int code, const char *message)
{
    if (rptFile)
        fprintf(rptFile, "\n  Error %d: %s\n", code, message);
    return code;
}

int ENopen(char *inp, char *rpt, char *out)
{
    char line[1024], first[64], second[64], value[64], unit[64];
    int inTimes = 0;
    FILE *f;

    duration = 0;
    hydStep = 3600;
    qualStep = 300;
    hydPeriods = qualPeriods = 0;
    snprintf(outPath, sizeof outPath, "%s", out);
    rptFile = fopen(rpt, "w");
    if (rptFile)
        fprintf(rptFile, "  EPANET engine stand-in\n  Input: %s\n", inp);
    f = fopen(inp, "r");
    if (!f)
        return fail(ERR_INPUT_FILE, "cannot open input file.");
    while (fgets(line, sizeof line, f))
    {
        char *p = line;
        long *target = NULL;
        int n;
        while (isspace((unsigned char)*p))
            p++;
        if (*p == '[')
        {
            inTimes = strncasecmp(p, "[TIMES]", 7) == 0;
            continue;
        }
        unit[0] = 0;
        if (!inTimes || *p == ';' || (n = sscanf(p, "%63s %63s %63s %63s", first, second, value, unit)) < 2)
            continue;
        if (strcasecmp(first, "DURATION") == 0)
        {
            target = &duration;
            strcpy(unit, n > 2 ? value : "");
            strcpy(value, second);
        }
        else if (n >= 3 && strcasecmp(second, "TIMESTEP") == 0 && strcasecmp(first, "HYDRAULIC") == 0)
            target = &hydStep;
        else if (n >= 3 && strcasecmp(second, "TIMESTEP") == 0 && strcasecmp(first, "QUALITY") == 0)
            target = &qualStep;
        if (target && (*target = parseTime(value, unit)) < 0)
        {
            fclose(f);
            return fail(ERR_OPTION_VALUE, "invalid time value in [TIMES].");
        }
    }
    fclose(f);
    if (hydStep <= 0 || qualStep <= 0)
        return fail(ERR_OPTION_VALUE, "a time step in [TIMES] is zero.");
    fprintf(rptFile, "  Duration: %ld s\n  Hydraulic time step: %ld s\n  Quality time step: %ld s\n",
            duration, hydStep, qualStep);
    return 0;
}

int ENopenH(void)
{
    return 0;
}

int ENinitH(int saveFlag)
{
    (void)saveFlag;
    hydTime = 0;
    hydPeriods = 0;
    return 0;
}

int ENrunH(long *t)
{
    *t = hydTime;
    hydPeriods++;
    return 0;
}

/* Moves time to the next period: one step on, never past the duration; a step of 0 at the end. */
static int advance(long *time, long step, long *tstep)
{
    *tstep = duration - *time < step ? duration - *time : step;
    *time += *tstep;
    return 0;
}

int ENnextH(long *tstep)
{
    return advance(&hydTime, hydStep, tstep);
}

int ENcloseH(void)
{
    return 0;
}

int ENopenQ(void)
{
    return 0;
}

int ENinitQ(int saveFlag)
{
    (void)saveFlag;
    qualTime = 0;
    qualPeriods = 0;
    return 0;
}

int ENrunQ(long *t)
{
    *t = qualTime;
    qualPeriods++;
    return 0;
}

int ENnextQ(long *tstep)
{
    return advance(&qualTime, qualStep, tstep);
}

int ENcloseQ(void)
{
    return 0;
}

int ENreport(void)
{
    if (rptFile)
        fprintf(rptFile, "\n  Hydraulic periods solved: %ld, to %ld s\n  Quality periods solved: %ld, to %ld s\n",
                hydPeriods, hydTime, qualPeriods, qualTime);
    return 0;
}

int ENclose(void)
{
    if (rptFile)
        fclose(rptFile);
    rptFile = NULL;
    if (hydPeriods > 0)
    {
        FILE *out = fopen(outPath, "w");
        if (out)
        {
            fprintf(out, "hydraulic %ld %ld\nquality %ld %ld\n", hydPeriods, hydTime, qualPeriods, qualTime);
            fclose(out);
        }
    }
    return 0;
}
