/* Stand-in for logistic.exe, the program the updater starts: says so and stays running until ended. */
#include <stdio.h>
#include <unistd.h>

int main(void)
{
    puts("logistic started");
    fflush(stdout);
    for (;;)
    {
        pause();
    }
}
