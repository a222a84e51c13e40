/*
 * Stand-in for the five native device drivers (hppccompio, hppdcompio, FXCompChannel, mvusbews
 * and d4channel). It is not a USB or Dot4 driver: it carries the channel over a TCP connection to
 * an endpoint on this machine that plays the device, so that the stream classes can run where no
 * device is attached. stubs/Stubs.targets builds it once under each driver's library name.
 *
 * Only the entry points the stream classes call are here. On Linux a bool comes back as a
 * 4-byte int, a string arrives as a UTF-8 char* and a "ref ulong" as a uint64_t*.
 */
#include <netdb.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

/* each library keeps one channel, as each driver does */
static int channel = -1;

static int connect_to(const char *host, const char *port)
{
	struct addrinfo hints, *found, *ai;
	int fd = -1;

	memset(&hints, 0, sizeof hints);
	hints.ai_family = AF_UNSPEC;
	hints.ai_socktype = SOCK_STREAM;
	if (host == NULL || getaddrinfo(host, port, &hints, &found) != 0)
		return -1;
	for (ai = found; ai != NULL && fd < 0; ai = ai->ai_next) {
		fd = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol);
		if (fd >= 0 && connect(fd, ai->ai_addr, ai->ai_addrlen) != 0) {
			close(fd);
			fd = -1;
		}
	}
	freeaddrinfo(found);
	return fd;
}

static int open_channel(const char *host, const char *port)
{
	int fd = connect_to(host, port);

	if (fd < 0)
		return 0;
	if (channel >= 0)
		close(channel);
	channel = fd;
	return 1;
}

static int close_channel(void)
{
	if (channel < 0)
		return 0;
	close(channel);
	channel = -1;
	return 1;
}

/* waits until data arrives; *size becomes 0 when the peer has closed */
static int read_channel(unsigned char *bytes, uint64_t *size)
{
	ssize_t n;

	if (channel < 0)
		return 0;
	n = recv(channel, bytes, (size_t)*size, 0);
	if (n < 0)
		return 0;
	*size = (uint64_t)n;
	return 1;
}

static int write_channel(const unsigned char *bytes, uint64_t *size)
{
	uint64_t sent = 0;
	ssize_t n;

	if (channel < 0)
		return 0;
	while (sent < *size) {
		n = send(channel, bytes + sent, (size_t)(*size - sent), MSG_NOSIGNAL);
		if (n <= 0)
			return 0;
		sent += (uint64_t)n;
	}
	*size = sent;
	return 1;
}

/* USB composite bulk channel: port is "host:port" */
int OpenBulk(const char *port)
{
	char host[256];
	const char *colon = port == NULL ? NULL : strrchr(port, ':');

	if (colon == NULL || (size_t)(colon - port) >= sizeof host)
		return 0;
	memcpy(host, port, (size_t)(colon - port));
	host[colon - port] = '\0';
	return open_channel(host, colon + 1);
}

int CloseBulk(void)
{
	return close_channel();
}

int ReadBulk(unsigned char *bytes, uint64_t *size)
{
	return read_channel(bytes, size);
}

int WriteBulk(const unsigned char *bytes, uint64_t *size)
{
	return write_channel(bytes, size);
}

/* Dot4 service channel: the service name and stream flag select nothing here */
int OpenConnection(const char *address, int port, const char *serviceName, int stream)
{
	char portText[16];

	(void)serviceName;
	(void)stream;
	snprintf(portText, sizeof portText, "%d", port);
	return open_channel(address, portText);
}

int Close(void)
{
	return close_channel();
}

int Read(unsigned char *bytes, uint64_t *size)
{
	return read_channel(bytes, size);
}

int Write(const unsigned char *bytes, uint64_t *size)
{
	return write_channel(bytes, size);
}
