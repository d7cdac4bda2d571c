/*
 * Stand-in for advapi32.dll (Windows) under Mono on Linux.
 * Only InitializeSecurityDescriptor and SetSecurityDescriptorDacl, which the project uses to
 * prepare an absolute SECURITY_DESCRIPTOR for CreateFileMapping (the stand-in's shared memory
 * is created with mode 0666, so the descriptor carries no further meaning here).
 * Errors go through the kernel32 stand-in's SetLastError (errno + GetLastError).
 */
#include <stdint.h>
#include <string.h>

#define API __attribute__((visibility("default")))
extern void SetLastError(uint32_t e);       /* from libkernel32.so */

/* absolute SECURITY_DESCRIPTOR (winnt.h layout) */
typedef struct { uint8_t Revision, Sbz1; uint16_t Control; void *Owner, *Group, *Sacl, *Dacl; } SD;

API int InitializeSecurityDescriptor(SD *sd, uint32_t rev)
{
	if (rev != 1) { SetLastError(1305); return 0; } /* ERROR_UNKNOWN_REVISION */
	if (!sd) { SetLastError(87); return 0; }
	memset(sd, 0, sizeof *sd);
	sd->Revision = 1;
	SetLastError(0); return 1;
}

API int SetSecurityDescriptorDacl(SD *sd, int present, void *dacl, int defaulted)
{
	if (!sd || sd->Revision != 1) { SetLastError(1338); return 0; } /* ERROR_INVALID_SECURITY_DESCR */
	sd->Control &= ~(0x4 | 0x8);                  /* SE_DACL_PRESENT, SE_DACL_DEFAULTED */
	if (present) { sd->Control |= 0x4; if (defaulted) sd->Control |= 0x8; }
	sd->Dacl = present ? dacl : NULL;
	SetLastError(0); return 1;
}
