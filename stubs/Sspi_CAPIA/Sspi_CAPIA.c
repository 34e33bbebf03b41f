/*
 * Sspi_CAPIA: a plain stand-in for the native SSPI helper (Sspi_CAPIA.dll) that Interop.Sspi
 * calls. SSPI is a sign-in service; this stand-in signs nobody in. It keeps real client handles
 * and real buffers, knows the packages "Negotiate", "Kerberos" and "NTLM" (any case), and
 * computes each outbound token from the package, the target, the credentials and the input
 * token. No cryptography is involved.
 *
 * Built by Interop.Sspi.csproj with gcc into libSspi_CAPIA.so, the name Mono loads for
 * DllImport("Sspi_CAPIA.dll"), beside Interop.Sspi.dll.
 *
 * Codes: 0 is success; failures use the SSPI status values below.
 */
#include <pthread.h>
#include <pwd.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define SEC_E_OK                   0x00000000u
#define SEC_E_INSUFFICIENT_MEMORY  0x80090300u
#define SEC_E_INVALID_HANDLE       0x80090301u
#define SEC_E_SECPKG_NOT_FOUND     0x80090305u
#define SEC_E_INVALID_TOKEN        0x80090308u
#define SEC_E_NO_CREDENTIALS       0x8009030Eu

#define NAME_LEN    256
#define TOKEN_HASH  16

static const char *known_packages[] = { "Negotiate", "Kerberos", "NTLM" };

typedef struct
{
	int in_use;
	int package;                 /* index into known_packages */
	char target[NAME_LEN];       /* empty when created without a target SPN */
	int has_credentials;
	char principal[NAME_LEN];    /* DOMAIN\user, or the login name */
	uint64_t secret;             /* mixed from the password, 0 for the login's own credentials */
	uint32_t sequence;           /* tokens prepared so far */
} client_t;

static client_t *clients;     /* grows as needed; a handle is its index plus one */
static int client_count;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static void copy_name(char *to, const char *from)
{
	to[0] = '\0';
	if (from != NULL)
	{
		strncpy(to, from, NAME_LEN - 1);
		to[NAME_LEN - 1] = '\0';
	}
}

/* FNV-1a, 64 bit. */
static uint64_t mix(uint64_t h, const void *data, size_t size)
{
	const unsigned char *p = data;
	size_t i;
	for (i = 0; i < size; i++)
	{
		h ^= p[i];
		h *= 0x100000001B3ull;
	}
	return h;
}

static uint64_t mix_string(uint64_t h, const char *s)
{
	return mix(h, s, strlen(s) + 1);
}

/* 0 is never a valid handle. Call with lock held. */
static client_t *find_client(int Client)
{
	if (Client < 1 || Client > client_count || !clients[Client - 1].in_use)
		return NULL;
	return &clients[Client - 1];
}

static unsigned int create_client(const char *PackageName, const char *TargetSPN, int *Client)
{
	int package = -1;
	int i;
	unsigned int result = SEC_E_INSUFFICIENT_MEMORY;

	for (i = 0; PackageName != NULL && i < (int)(sizeof(known_packages) / sizeof(known_packages[0])); i++)
		if (strcasecmp(PackageName, known_packages[i]) == 0)
			package = i;
	if (package < 0)
		return SEC_E_SECPKG_NOT_FOUND;

	pthread_mutex_lock(&lock);
	for (i = 0; i < client_count && clients[i].in_use; i++)
		;
	if (i == client_count)
	{
		int count = client_count > 0 ? client_count * 2 : 16;
		client_t *grown = realloc(clients, count * sizeof(client_t));
		if (grown != NULL)
		{
			memset(grown + client_count, 0, (count - client_count) * sizeof(client_t));
			clients = grown;
			client_count = count;
		}
	}
	if (i < client_count)
	{
		memset(&clients[i], 0, sizeof(clients[i]));
		clients[i].in_use = 1;
		clients[i].package = package;
		copy_name(clients[i].target, TargetSPN);
		*Client = i + 1;
		result = SEC_E_OK;
	}
	pthread_mutex_unlock(&lock);
	return result;
}

unsigned int CreateSspiClient(const char *PackageName, int *Client)
{
	return create_client(PackageName, NULL, Client);
}

unsigned int CreateSspiClientEx(const char *PackageName, const char *TargetSPN, int *Client)
{
	return create_client(PackageName, TargetSPN, Client);
}

unsigned int FreeSspiClient(int Client)
{
	unsigned int result = SEC_E_INVALID_HANDLE;
	client_t *c;

	pthread_mutex_lock(&lock);
	c = find_client(Client);
	if (c != NULL)
	{
		memset(c, 0, sizeof(*c));
		result = SEC_E_OK;
	}
	pthread_mutex_unlock(&lock);
	return result;
}

/* The credentials of the user this process runs as. */
unsigned int AcquireCredentials(int Client)
{
	unsigned int result = SEC_E_INVALID_HANDLE;
	struct passwd *pw = getpwuid(getuid());
	const char *user = pw != NULL ? pw->pw_name : getenv("USER");
	client_t *c;

	pthread_mutex_lock(&lock);
	c = find_client(Client);
	if (c != NULL)
	{
		copy_name(c->principal, user != NULL ? user : "");
		c->secret = 0;
		c->has_credentials = 1;
		result = SEC_E_OK;
	}
	pthread_mutex_unlock(&lock);
	return result;
}

unsigned int AcquireAlternateCredentials(int Client, const char *Domain, const char *User, const char *Password)
{
	unsigned int result = SEC_E_INVALID_HANDLE;
	client_t *c;

	if (User == NULL || User[0] == '\0')
		return SEC_E_NO_CREDENTIALS;

	pthread_mutex_lock(&lock);
	c = find_client(Client);
	if (c != NULL)
	{
		c->principal[0] = '\0';
		if (Domain != NULL && Domain[0] != '\0')
		{
			strncat(c->principal, Domain, NAME_LEN - 2);
			strcat(c->principal, "\\");
		}
		strncat(c->principal, User, NAME_LEN - 1 - strlen(c->principal));
		c->secret = mix_string(0xCBF29CE484222325ull, Password != NULL ? Password : "");
		c->has_credentials = 1;
		result = SEC_E_OK;
	}
	pthread_mutex_unlock(&lock);
	return result;
}

unsigned int AllocBuffer(int Size, void **Buffer)
{
	if (Size < 0)
		return SEC_E_INSUFFICIENT_MEMORY;
	*Buffer = malloc(Size > 0 ? (size_t)Size : 1);
	return *Buffer != NULL ? SEC_E_OK : SEC_E_INSUFFICIENT_MEMORY;
}

unsigned int FreeBuffer(void **Buffer)
{
	free(*Buffer);
	*Buffer = NULL;
	return SEC_E_OK;
}

/*
 * The token is: the package name, a zero byte, the sequence number of this token (one byte),
 * then TOKEN_HASH bytes mixed from the package, target, principal, secret, sequence and input.
 * The first token of an exchange comes with no input (InSize 0).
 */
unsigned int PrepareOutboundPackage(int Client, int InSize, const void *InBuffer, int *OutSize, void **OutBuffer)
{
	unsigned int result;
	unsigned char hash[TOKEN_HASH];
	const char *package;
	size_t name_len;
	uint64_t h1, h2;
	int i;
	client_t *c;

	if (InSize < 0 || (InSize > 0 && InBuffer == NULL))
		return SEC_E_INVALID_TOKEN;

	pthread_mutex_lock(&lock);
	c = find_client(Client);
	if (c == NULL)
	{
		pthread_mutex_unlock(&lock);
		return SEC_E_INVALID_HANDLE;
	}
	if (!c->has_credentials)
	{
		pthread_mutex_unlock(&lock);
		return SEC_E_NO_CREDENTIALS;
	}

	package = known_packages[c->package];
	h1 = mix_string(0xCBF29CE484222325ull, package);
	h1 = mix_string(h1, c->target);
	h1 = mix_string(h1, c->principal);
	h1 = mix(h1, &c->secret, sizeof(c->secret));
	h1 = mix(h1, &c->sequence, sizeof(c->sequence));
	h1 = mix(h1, InBuffer, (size_t)InSize);
	h2 = mix(h1 ^ 0x5BD1E995ull, InBuffer, (size_t)InSize);
	h2 = mix_string(h2, package);
	for (i = 0; i < 8; i++)
	{
		hash[i] = (unsigned char)(h1 >> (8 * i));
		hash[8 + i] = (unsigned char)(h2 >> (8 * i));
	}

	name_len = strlen(package) + 1;
	*OutSize = (int)(name_len + 1 + TOKEN_HASH);
	result = AllocBuffer(*OutSize, OutBuffer);
	if (result == SEC_E_OK)
	{
		unsigned char *out = *OutBuffer;
		memcpy(out, package, name_len);
		out[name_len] = (unsigned char)c->sequence;
		memcpy(out + name_len + 1, hash, TOKEN_HASH);
		c->sequence++;
	}
	else
	{
		*OutSize = 0;
	}
	pthread_mutex_unlock(&lock);
	return result;
}
