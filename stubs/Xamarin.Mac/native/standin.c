/* Stand-in for the macOS AppKit and ServiceManagement C functions that the project calls by P/Invoke: plain, does nothing. */
#include <stddef.h>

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

int SMLoginItemSetEnabled (void *identifier, int enabled)
{
	(void) identifier; (void) enabled;
	return 1;
}

void *SMJobCopyDictionary (void *domain, void *label)
{
	(void) domain; (void) label;
	return NULL;
}
