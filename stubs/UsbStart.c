/* Stand-in for UsbStart, the drive's launcher program, which can't be had
   here. It runs its arguments as a child process and waits for it, so that a
   process named UsbStart runs while the program starts. */
#include <stdio.h>
#include <sys/wait.h>
#include <unistd.h>

int main(int argc, char *argv[])
{
    int status = 1;
    pid_t pid;

    if (argc < 2) {
        fprintf(stderr, "usage: UsbStart program [args...]\n");
        return 1;
    }
    pid = fork();
    if (pid == 0) {
        execvp(argv[1], argv + 1);
        perror(argv[1]);
        _exit(127);
    }
    if (pid < 0 || waitpid(pid, &status, 0) < 0)
        return 1;
    return WIFEXITED(status) ? WEXITSTATUS(status) : 1;
}
