/*
 * Part of the user32 stand-in: where a window's messages go. A window or process id is reached
 * through the Unix datagram socket user32-<id> in the temp folder (TMPDIR, else /tmp). The
 * calling-program stand-in (stubs/host) uses the same rule.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/un.h>

/* The socket address of window or process id. */
static void socketAddress(long long id, struct sockaddr_un *address)
{
    const char *temp = getenv("TMPDIR");
    memset(address, 0, sizeof *address);
    address->sun_family = AF_UNIX;
    snprintf(address->sun_path, sizeof address->sun_path, "%s/user32-%lld",
             temp && *temp ? temp : "/tmp", id);
}
