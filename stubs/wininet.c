/* Stand-in for Windows' wininet.dll: connected when a network interface other than loopback is up and running. */
#include <ifaddrs.h>
#include <net/if.h>

int InternetGetConnectedState(int *flags, int reserved)
{
    struct ifaddrs *all, *i;
    int up = 0;
    if (getifaddrs(&all) == 0)
    {
        for (i = all; i; i = i->ifa_next)
        {
            if ((i->ifa_flags & IFF_UP) && (i->ifa_flags & IFF_RUNNING) && !(i->ifa_flags & IFF_LOOPBACK))
            {
                up = 1;
            }
        }
        freeifaddrs(all);
    }
    *flags = up ? 2 : 0x20; /* INTERNET_CONNECTION_LAN, INTERNET_CONNECTION_OFFLINE */
    return up;
}
