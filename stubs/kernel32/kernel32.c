/* Stand-in for the three kernel32 functions that LC_send calls, for Linux: a named file mapping is
   the POSIX shared memory object "/" + name, and the tick count comes from the monotonic clock. */
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <time.h>

/* The handle is the descriptor plus one, so that NULL stays "no such mapping". */
void *OpenFileMapping(int desiredAccess, int inheritHandle, const char *name)
{
	char path[256];
	snprintf(path, sizeof path, "/%s", name);
	int fd = shm_open(path, O_RDWR, 0);
	return fd < 0 ? NULL : (void *)(intptr_t)(fd + 1);
}

/* Maps read-write; a size of 0 maps the whole object. */
void *MapViewOfFile(void *mapping, int desiredAccess, int offsetHigh, int offsetLow, int size)
{
	int fd = (int)(intptr_t)mapping - 1;
	struct stat st;
	if (fstat(fd, &st) != 0)
		return NULL;
	off_t offset = ((off_t)(unsigned)offsetHigh << 32) | (unsigned)offsetLow;
	size_t length = size != 0 ? (size_t)(unsigned)size : (size_t)(st.st_size - offset);
	void *view = mmap(NULL, length, PROT_READ | PROT_WRITE, MAP_SHARED, fd, offset);
	return view == MAP_FAILED ? NULL : view;
}

int GetTickCount(void)
{
	struct timespec now;
	clock_gettime(CLOCK_MONOTONIC, &now);
	return (int)(uint32_t)(now.tv_sec * 1000 + now.tv_nsec / 1000000);
}
