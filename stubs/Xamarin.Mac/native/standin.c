/* Stand-in for the macOS AppKit and ServiceManagement C functions that the project calls by P/Invoke: plain, draws
   nothing; the login items that SMLoginItemSetEnabled turns on are kept (by the CFString's text) until turned off. */
#include <stddef.h>
#include <string.h>

typedef struct { double x, y, width, height; } CGRect;

void NSRectFillUsingOperation (CGRect rect, int op)
{
	(void) rect; (void) op;
}

void NSDrawNinePartImage (CGRect frame, void *topLeft, void *topEdge, void *topRight, void *leftEdge, void *center, void *rightEdge,
	void *bottomLeft, void *bottomEdge, void *bottomRight, long op, double alpha, int flipped)
{
	(void) frame; (void) topLeft; (void) topEdge; (void) topRight; (void) leftEdge; (void) center; (void) rightEdge;
	(void) bottomLeft; (void) bottomEdge; (void) bottomRight; (void) op; (void) alpha; (void) flipped;
}

#define MAX_LOGIN_ITEMS 16
static char login_items [MAX_LOGIN_ITEMS][256];

static int find_login_item (const char *identifier)
{
	for (int i = 0; i < MAX_LOGIN_ITEMS; i++)
		if (login_items [i][0] && strcmp (login_items [i], identifier) == 0)
			return i;
	return -1;
}

int SMLoginItemSetEnabled (const char *identifier, int enabled)
{
	int i = find_login_item (identifier);
	if (i >= 0 && !enabled)
		login_items [i][0] = 0;
	if (i >= 0 || !enabled)
		return 1;
	for (i = 0; i < MAX_LOGIN_ITEMS; i++) {
		if (!login_items [i][0]) {
			strncpy (login_items [i], identifier, sizeof (login_items [i]) - 1);
			return 1;
		}
	}
	return 0;
}

/* Any non-NULL answer means the job is registered; the caller only compares it with NULL. */
void *SMJobCopyDictionary (const char *domain, const char *label)
{
	(void) domain;
	int i = find_login_item (label);
	return i >= 0 ? login_items [i] : NULL;
}
