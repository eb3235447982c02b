/*
 * Stand-in for the calling program that starts RunSWMM5. Usage: host <RunSWMM5.exe> <args...>.
 * Its window handle is its process id, put in place of an argument "{handle}". It starts
 * "mono RunSWMM5.exe <args>", prints each WM_COPYDATA message it gets as one line, and sends the
 * lines typed on its input:
 *   send <Msg> [Error] [Error2]   a Data for the handle last received in a Msg 6
 *   text <string>                 the string as ASCII
 * It prints "exit <code>" and ends when RunSWMM5 ends. Messages travel as the user32 stand-in's
 * datagrams: the 8-byte target handle, then the bytes of the payload.
 */
#include <poll.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <sys/wait.h>
#include <unistd.h>
#include "../user32/address.h"

/* FormRunSWMM5.Data, as .NET lays it out: 56 bytes. */
typedef struct
{
    int32_t Msg;
    double EllapseTime;
    double Now;
    int64_t Error;
    float Error2;
    int64_t CancelHandle;
    int32_t ScenarioIndex;
} Data;

static void printMessage(const char *buffer, ssize_t n, int64_t *cancelHandle)
{
    if (n == sizeof(Data))
    {
        Data data;
        memcpy(&data, buffer, sizeof data);
        printf("Msg=%d EllapseTime=%.6f Now=%.6f Error=%lld Error2=%g CancelHandle=%lld ScenarioIndex=%d\n",
               data.Msg, data.EllapseTime, data.Now, (long long)data.Error, data.Error2,
               (long long)data.CancelHandle, data.ScenarioIndex);
        if (data.Msg == 6)
            *cancelHandle = data.CancelHandle;
    }
    else
    {
        printf("text %.*s\n", (int)n, buffer);
    }
}

/* Sends one typed line to the child's window; other lines are ignored. */
static void sendLine(char *line, pid_t child, int64_t cancelHandle)
{
    char buffer[4096 + 8];
    struct sockaddr_un address;
    size_t size;
    Data data;
    int fd, ok;

    line[strcspn(line, "\r\n")] = 0;
    memcpy(buffer, &cancelHandle, 8);
    if (strncmp(line, "text ", 5) == 0)
    {
        size = strlen(line + 5);
        memcpy(buffer + 8, line + 5, size);
    }
    else if (strncmp(line, "send ", 5) == 0)
    {
        long long error = 0;
        memset(&data, 0, sizeof data);
        sscanf(line + 5, "%d %lld %f", &data.Msg, &error, &data.Error2);
        data.Error = error;
        size = sizeof data;
        memcpy(buffer + 8, &data, size);
    }
    else
    {
        return;
    }
    socketAddress(child, &address);
    fd = socket(AF_UNIX, SOCK_DGRAM, 0);
    ok = sendto(fd, buffer, 8 + size, 0, (struct sockaddr *)&address, sizeof address) >= 0;
    close(fd);
    if (!ok)
        printf("not sent: %s\n", line);
}

int main(int argc, char **argv)
{
    struct sockaddr_un address;
    char handle[32], buffer[65536], line[4096];
    int64_t cancelHandle = 0;
    int fd, status, inputOpen = 1, exited = 0;
    pid_t child;

    if (argc < 2)
    {
        fprintf(stderr, "usage: host <RunSWMM5.exe> <args...>\n");
        return 2;
    }
    setvbuf(stdout, NULL, _IOLBF, 0);
    setvbuf(stdin, NULL, _IONBF, 0);
    snprintf(handle, sizeof handle, "%d", (int)getpid());
    socketAddress(getpid(), &address);
    unlink(address.sun_path);
    fd = socket(AF_UNIX, SOCK_DGRAM, 0);
    if (bind(fd, (struct sockaddr *)&address, sizeof address) != 0)
    {
        perror("bind");
        return 1;
    }
    argv[0] = "mono";
    for (int i = 2; i < argc; i++)
    {
        if (strcmp(argv[i], "{handle}") == 0)
            argv[i] = handle;
    }
    child = fork();
    if (child == 0)
    {
        execvp("mono", argv);
        perror("mono");
        _exit(127);
    }
    for (;;)
    {
        struct pollfd fds[2] = { { fd, POLLIN, 0 }, { 0, POLLIN, 0 } };
        if (!exited)
            exited = waitpid(child, &status, WNOHANG) == child;
        poll(fds, inputOpen ? 2 : 1, exited ? 0 : 100);
        if (fds[0].revents & POLLIN)
        {
            ssize_t n = recv(fd, buffer, sizeof buffer, 0);
            if (n >= 8)
                printMessage(buffer + 8, n - 8, &cancelHandle);
            continue;
        }
        if (exited)
            break;
        if (inputOpen && (fds[1].revents & (POLLIN | POLLHUP)))
        {
            if (fgets(line, sizeof line, stdin))
                sendLine(line, child, cancelHandle);
            else
                inputOpen = 0;
        }
    }
    unlink(address.sun_path);
    printf("exit %d\n", WIFEXITED(status) ? WEXITSTATUS(status) : 128 + WTERMSIG(status));
    return 0;
}
