/*
 * Stand-in for the run server that starts -grid runs. Usage: gridserver <port>; port 0 picks a
 * free one. It listens on 127.0.0.1 and prints "port <n>", then, for each connection, sends a
 * greeting and answers every message it gets, except REQ: a connection that sends REQ is a
 * control connection and gets its answer, OK, only when "cancel" is typed on the input. Each
 * message is printed as "<connection>: <message>", with its CR LF line breaks shown as '|'.
 */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

#define MAX_CONNECTIONS 64

int main(int argc, char **argv)
{
    struct pollfd fds[MAX_CONNECTIONS + 2];
    int isControl[MAX_CONNECTIONS + 2] = { 0 };
    int ids[MAX_CONNECTIONS + 2] = { 0 };
    struct sockaddr_in address;
    socklen_t length = sizeof address;
    int count = 2, nextId = 1, one = 1;
    char buffer[4096];

    if (argc < 2)
    {
        fprintf(stderr, "usage: gridserver <port>\n");
        return 2;
    }
    setvbuf(stdout, NULL, _IOLBF, 0);
    setvbuf(stdin, NULL, _IONBF, 0);
    memset(&address, 0, sizeof address);
    address.sin_family = AF_INET;
    address.sin_port = htons((unsigned short)atoi(argv[1]));
    address.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    fds[0].fd = socket(AF_INET, SOCK_STREAM, 0);
    setsockopt(fds[0].fd, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
    if (bind(fds[0].fd, (struct sockaddr *)&address, sizeof address) != 0 || listen(fds[0].fd, 8) != 0)
    {
        perror("gridserver");
        return 1;
    }
    getsockname(fds[0].fd, (struct sockaddr *)&address, &length);
    printf("port %d\n", ntohs(address.sin_port));
    fds[1].fd = 0;
    for (int i = 0; i < MAX_CONNECTIONS + 2; i++)
        fds[i].events = POLLIN;
    for (;;)
    {
        poll(fds, count, -1);
        if ((fds[0].revents & POLLIN) && count < MAX_CONNECTIONS + 2)
        {
            fds[count].fd = accept(fds[0].fd, NULL, NULL);
            isControl[count] = 0;
            ids[count] = nextId++;
            printf("%d: connected\n", ids[count]);
            send(fds[count].fd, "Ready", 5, 0);
            count++;
        }
        if (fds[1].fd >= 0 && (fds[1].revents & (POLLIN | POLLHUP)))
        {
            if (!fgets(buffer, sizeof buffer, stdin))
                fds[1].fd = -1;
            else if (strncmp(buffer, "cancel", 6) == 0)
            {
                for (int i = 2; i < count; i++)
                {
                    if (isControl[i])
                    {
                        send(fds[i].fd, "OK", 2, 0);
                        printf("%d: sent OK\n", ids[i]);
                    }
                }
            }
        }
        for (int i = 2; i < count; i++)
        {
            ssize_t n;
            if (!(fds[i].revents & (POLLIN | POLLHUP)))
                continue;
            n = recv(fds[i].fd, buffer, sizeof buffer - 1, 0);
            if (n <= 0)
            {
                printf("%d: closed\n", ids[i]);
                close(fds[i].fd);
                fds[i] = fds[count - 1];
                isControl[i] = isControl[count - 1];
                ids[i] = ids[count - 1];
                fds[count - 1].revents = 0;
                count--;
                i--;
                continue;
            }
            buffer[n] = 0;
            for (char *p = buffer; *p; p++)
            {
                if (*p == '\r' && p[1] == '\n')
                    memmove(p, p + 1, strlen(p));
                if (*p == '\n')
                    *p = '|';
            }
            printf("%d: %s\n", ids[i], buffer);
            if (strcmp(buffer, "REQ") == 0)
                isControl[i] = 1;
            else
                send(fds[i].fd, "Received", 8, 0);
        }
    }
}
