/* Stand-in for UsbWriteProtect.dll, the drive's native interface to the USB
   device's write protection, which can't be had here. It only says that
   write protection is off. Built as the drive's .cfg/UsbWriteProtect.dll. */
#include <stdio.h>

int WriteProtectOff(void)
{
    fprintf(stderr, "UsbWriteProtect: write protection off\n");
    return 0;
}
