/*
 * Stand-in for Genius.exe, the vendor program of the HaiFeng caller-ID box that HaiFeng starts
 * from the working folder, looks for by process name and kills. The real one writes each call
 * to CID.txt; here a test or a user appends those lines. It runs until it is killed.
 *
 * build: cc -o Genius.exe Genius.c
 */
#include <unistd.h>

int main(void)
{
    for (;;)
        pause();
}
