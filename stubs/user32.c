/*
 * Stand-in for user32.dll under Mono (built into libuser32.so beside LiquidNotify.exe).
 * Only the two calls Form1 makes: GetWindowLong and SetWindowLong. There is no window
 * manager behind it; each window's value is kept per index, so Set returns the previous
 * value and Get returns what was stored (0 when nothing was).
 */
#include <stdlib.h>

struct window_long
{
	void *window;
	int index;
	int value;
	struct window_long *next;
};

static struct window_long *values;

static struct window_long *find(void *window, int index, int create)
{
	struct window_long *v;
	for (v = values; v != NULL; v = v->next)
		if (v->window == window && v->index == index)
			return v;
	if (!create)
		return NULL;
	v = calloc(1, sizeof *v);
	v->window = window;
	v->index = index;
	v->next = values;
	values = v;
	return v;
}

int GetWindowLong(void *window, int index)
{
	struct window_long *v = find(window, index, 0);
	return v != NULL ? v->value : 0;
}

int SetWindowLong(void *window, int index, int value)
{
	struct window_long *v = find(window, index, 1);
	int previous = v->value;
	v->value = value;
	return previous;
}
