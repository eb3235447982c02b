/*
 * Stand-in for the SWMM 5 engine library (swmm5_*.dll). It is copied beside RunSWMM5.exe under
 * each name SWMM5Fns imports. It reads the simulation period and time steps from the input's
 * [OPTIONS] section and steps through that period one routing step at a time. It routes no
 * water: the mass-balance errors are 0, the report holds the options and a run summary, and the
 * results file holds the elapsed time, in days, at each reporting step.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define ERR_INPUT_FILE 303
#define ERR_START_END 209
#define ERR_NOT_OPEN 405

static FILE *rptFile;
static char outPath[4096];
static double totalSeconds, currentSeconds;
static double routingStep, reportStep;
static long stepCount;
static int isOpen;

/* Days since 1 Jan 1970 of a proleptic Gregorian date. */
static long daysFromCivil(long y, int m, int d)
{
    y -= m <= 2;
    long era = (y >= 0 ? y : y - 399) / 400;
    long yoe = y - era * 400;
    long doy = (153 * (m + (m > 2 ? -3 : 9)) + 2) / 5 + d - 1;
    return era * 146097 + yoe * 365 + yoe / 4 - yoe / 100 + doy - 719468;
}

/* MM/DD/YYYY as days, or -1 when it is not a date. */
static double parseDate(const char *s)
{
    int m, d, y;
    if (sscanf(s, "%d/%d/%d", &m, &d, &y) != 3 || m < 1 || m > 12 || d < 1 || d > 31)
        return -1;
    return (double)daysFromCivil(y, m, d);
}

/* HH:MM[:SS] or plain seconds as seconds, or -1 when it can't be read. */
static double parseClock(const char *s, int plainIsSeconds)
{
    int h = 0, m = 0, sec = 0;
    int n = sscanf(s, "%d:%d:%d", &h, &m, &sec);
    if (n >= 2)
        return h * 3600.0 + m * 60.0 + sec;
    if (n == 1 && plainIsSeconds)
        return atof(s);
    return -1;
}

static int fail(int code, const char *message)
{
    if (rptFile)
        fprintf(rptFile, "\n  ERROR %d: %s\n", code, message);
    return code;
}

int swmm_open(char *inp, char *rpt, char *out)
{
    char line[1024], key[256], value[256];
    double startDate = -1, endDate = -1, startTime = 0, endTime = 0;
    int inOptions = 0;
    FILE *f;

    isOpen = 0;
    routingStep = 20;
    reportStep = 900;
    rptFile = fopen(rpt, "w");
    snprintf(outPath, sizeof outPath, "%s", out);
    if (rptFile)
        fprintf(rptFile, "  SWMM engine stand-in\n  Input: %s\n", inp);
    f = fopen(inp, "r");
    if (!f)
        return fail(ERR_INPUT_FILE, "cannot open input file.");
    while (fgets(line, sizeof line, f))
    {
        char *p = line;
        while (isspace((unsigned char)*p))
            p++;
        if (*p == '[')
        {
            inOptions = strncasecmp(p, "[OPTIONS]", 9) == 0;
            continue;
        }
        if (!inOptions || *p == ';' || sscanf(p, "%255s %255s", key, value) != 2)
            continue;
        if (strcasecmp(key, "START_DATE") == 0)
            startDate = parseDate(value);
        else if (strcasecmp(key, "END_DATE") == 0)
            endDate = parseDate(value);
        else if (strcasecmp(key, "START_TIME") == 0)
            startTime = parseClock(value, 0);
        else if (strcasecmp(key, "END_TIME") == 0)
            endTime = parseClock(value, 0);
        else if (strcasecmp(key, "ROUTING_STEP") == 0)
            routingStep = parseClock(value, 1);
        else if (strcasecmp(key, "REPORT_STEP") == 0)
            reportStep = parseClock(value, 1);
    }
    fclose(f);
    if (startDate < 0 || endDate < 0 || startTime < 0 || endTime < 0)
        return fail(ERR_START_END, "invalid or missing start or end date in [OPTIONS]:\n  START_DATE, START_TIME, END_DATE and END_TIME are needed.");
    totalSeconds = (endDate - startDate) * 86400.0 + endTime - startTime;
    if (totalSeconds <= 0)
        return fail(ERR_START_END, "the end of the simulation is not after its start.");
    if (routingStep <= 0 || reportStep <= 0)
        return fail(ERR_START_END, "invalid ROUTING_STEP or REPORT_STEP.");
    fprintf(rptFile, "  Duration: %.0f s\n  Routing step: %g s\n  Report step: %g s\n",
            totalSeconds, routingStep, reportStep);
    isOpen = 1;
    return 0;
}

int swmm_start(int saveFlag)
{
    (void)saveFlag;
    currentSeconds = 0;
    stepCount = 0;
    return isOpen ? 0 : ERR_NOT_OPEN;
}

int swmm_step(double *elapsedTime)
{
    if (!isOpen)
        return ERR_NOT_OPEN;
    if (currentSeconds >= totalSeconds)
    {
        *elapsedTime = 0;
        return 0;
    }
    currentSeconds += routingStep;
    if (currentSeconds > totalSeconds)
        currentSeconds = totalSeconds;
    stepCount++;
    *elapsedTime = currentSeconds / 86400.0;
    return 0;
}

int swmm_end(void)
{
    if (!isOpen)
        return ERR_NOT_OPEN;
    fprintf(rptFile, "\n  Run summary\n  Routing steps taken: %ld\n  Simulated: %.0f of %.0f s\n",
            stepCount, currentSeconds, totalSeconds);
    return 0;
}

int swmm_getMassBalErr(float *runoffErr, float *flowErr, float *qualErr)
{
    *runoffErr = 0;
    *flowErr = 0;
    *qualErr = 0;
    return 0;
}

int swmm_close(void)
{
    if (rptFile)
        fclose(rptFile);
    rptFile = NULL;
    if (isOpen)
    {
        FILE *out = fopen(outPath, "w");
        if (out)
        {
            for (double t = reportStep; t <= currentSeconds; t += reportStep)
                fprintf(out, "%.6f\n", t / 86400.0);
            fclose(out);
        }
    }
    isOpen = 0;
    return 0;
}
