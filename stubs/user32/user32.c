/*
 * Stand-in for the Windows user32 library, for the WM_COPYDATA messages that RunSWMM5 and its
 * calling window send each other. A window is reached through the Unix datagram socket
 * user32-<hWnd> in the temp folder; a process's own windows are reached through user32-<pid>.
 * A datagram is the 8-byte target handle followed by the COPYDATASTRUCT's bytes. Datagrams that
 * reach this process are handed to the target window through Mono's XplatUI.SendMessage.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>
#include "address.h"

#define WM_COPYDATA 0x004A
#define MAX_DATAGRAM 65536

typedef struct
{
    intptr_t dwData;
    int cbData;
    void *lpData;
} COPYDATASTRUCT;

static char ownPath[108];

intptr_t SendMessage(intptr_t hWnd, int msg, intptr_t wParam, intptr_t lParam)
{
    COPYDATASTRUCT *cds = (COPYDATASTRUCT *)lParam;
    struct sockaddr_un address;
    char buffer[MAX_DATAGRAM];
    int64_t target = hWnd;
    ssize_t sent;
    int fd;

    (void)wParam;
    if (msg != WM_COPYDATA || !cds || cds->cbData < 0 || cds->cbData > MAX_DATAGRAM - 8)
        return 0;
    memcpy(buffer, &target, 8);
    memcpy(buffer + 8, cds->lpData, cds->cbData);
    socketAddress(target, &address);
    fd = socket(AF_UNIX, SOCK_DGRAM, 0);
    sent = sendto(fd, buffer, 8 + cds->cbData, 0, (struct sockaddr *)&address, sizeof address);
    close(fd);
    return sent == 8 + cds->cbData;
}

/* Invokes System.Windows.Forms.XplatUI.SendMessage(hWnd, WM_COPYDATA, 0, cds) in this process. */
static void deliver(intptr_t hWnd, COPYDATASTRUCT *cds)
{
    void *(*getRootDomain)(void) = dlsym(RTLD_DEFAULT, "mono_get_root_domain");
    void *(*threadAttach)(void *) = dlsym(RTLD_DEFAULT, "mono_thread_attach");
    void (*threadDetach)(void *) = dlsym(RTLD_DEFAULT, "mono_thread_detach");
    void *(*imageLoaded)(const char *) = dlsym(RTLD_DEFAULT, "mono_image_loaded");
    void *(*classFromName)(void *, const char *, const char *) = dlsym(RTLD_DEFAULT, "mono_class_from_name");
    void *(*methodFromName)(void *, const char *, int) = dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
    void *(*runtimeInvoke)(void *, void *, void **, void **) = dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
    void *domain, *thread, *image, *klass, *method, *exception = NULL;
    intptr_t wParam = 0, lParam = (intptr_t)cds;
    int msg = WM_COPYDATA;
    void *args[] = { &hWnd, &msg, &wParam, &lParam };

    if (!getRootDomain || !threadAttach || !threadDetach || !imageLoaded || !classFromName
        || !methodFromName || !runtimeInvoke || !(domain = getRootDomain()))
        return;
    thread = threadAttach(domain);
    image = imageLoaded("System.Windows.Forms");
    klass = image ? classFromName(image, "System.Windows.Forms", "XplatUI") : NULL;
    method = klass ? methodFromName(klass, "SendMessage", 4) : NULL;
    if (method)
        runtimeInvoke(method, NULL, args, &exception);
    threadDetach(thread);
}

/* Receives datagrams for this process's windows. The payload is copied into a new
   COPYDATASTRUCT that stays allocated, as Mono delivers the message later on the form's thread. */
static void *receiveMessages(void *arg)
{
    int fd = (int)(intptr_t)arg;
    char buffer[MAX_DATAGRAM];

    for (;;)
    {
        ssize_t n = recv(fd, buffer, sizeof buffer, 0);
        int64_t target;
        COPYDATASTRUCT *cds;
        if (n < 8)
            continue;
        memcpy(&target, buffer, 8);
        cds = calloc(1, sizeof *cds);
        cds->cbData = (int)(n - 8);
        cds->lpData = malloc(n - 8 + 1);
        memcpy(cds->lpData, buffer + 8, n - 8);
        deliver((intptr_t)target, cds);
    }
    return NULL;
}

__attribute__((constructor)) static void start(void)
{
    struct sockaddr_un address;
    pthread_t thread;
    int fd = socket(AF_UNIX, SOCK_DGRAM, 0);

    socketAddress(getpid(), &address);
    unlink(address.sun_path);
    if (bind(fd, (struct sockaddr *)&address, sizeof address) != 0)
    {
        close(fd);
        return;
    }
    strcpy(ownPath, address.sun_path);
    pthread_create(&thread, NULL, receiveMessages, (void *)(intptr_t)fd);
    pthread_detach(thread);
}

__attribute__((destructor)) static void stop(void)
{
    if (ownPath[0])
        unlink(ownPath);
}
