/*
 * win32: a stand-in for the Windows DLL functions the log viewer (PELMEDEX.LogViewer, LogWindow.cs)
 * calls where Mono has no equivalent, for running under Mono on X11:
 *   user32    RegisterClipboardFormatA, OpenClipboard, EmptyClipboard, SetClipboardData, CloseClipboard
 *   kernel32  GlobalAlloc, GlobalLock, GlobalUnlock
 *   gdi32     SelectObject, DeleteObject, GetOutlineTextMetrics
 *
 * Built by win32.targets with gcc into libwin32.so beside lorbetia.exe; the dllmap entries in the exe's
 * config (App.config here, which becomes lorbetia.exe.config) send exactly these entry points here.
 *
 * Clipboard: the clipboard Mono's System.Windows.Forms.Clipboard reads under X is the one the process
 * itself serves (the X CLIPBOARD selection, owned by Mono's own window). SetClipboardData keeps the
 * memory it is handed, as Windows does; CloseClipboard puts what was set onto that clipboard by
 * calling Clipboard.SetDataObject in the running Mono, so Paste and other X programs read it.
 * CF_TEXT and CF_UNICODETEXT become the text, a registered format the raw bytes as a MemoryStream
 * (what Windows hands out for a registered format).
 *
 * Text metrics: under Mono, Graphics.GetHdc returns the libgdiplus graphics and Font.ToHfont the
 * Font's own libgdiplus font, which the Font keeps owning (DeleteObject frees nothing). The
 * metrics come from that font through libgdiplus; pitch and family from fontconfig: the spacing of
 * the matched face and the generic family (serif, sans-serif, monospace, cursive, fantasy) that
 * fontconfig's configuration files the face under.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <fontconfig/fontconfig.h>
#include <mono/jit/jit.h>
#include <mono/metadata/debug-helpers.h>

#define CF_TEXT         1
#define CF_UNICODETEXT  13
#define FIRST_REGISTERED_FORMAT 0xC000

/* --- kernel32: global memory; a handle points at its header, the data follows --- */

typedef struct { size_t size; size_t locks; } global_block;

void *GlobalAlloc(unsigned flags, int bytes)
{
	global_block *b = calloc(1, sizeof(global_block) + bytes);
	if (b)
		b->size = bytes;
	return b;
}

void *GlobalLock(void *h)
{
	global_block *b = h;
	if (!b)
		return NULL;
	b->locks++;
	return b + 1;
}

/* Nonzero while the block is still locked. */
intptr_t GlobalUnlock(void *h)
{
	global_block *b = h;
	if (b && b->locks)
		b->locks--;
	return b ? (intptr_t)b->locks : 0;
}

/* --- user32: clipboard --- */

static char **format_names;
static unsigned format_count;

unsigned RegisterClipboardFormatA(const char *name)
{
	unsigned i;
	for (i = 0; i < format_count; i++)
		if (!strcasecmp(format_names[i], name))
			return FIRST_REGISTERED_FORMAT + i;
	format_names = realloc(format_names, (format_count + 1) * sizeof(char *));
	format_names[format_count] = strdup(name);
	return FIRST_REGISTERED_FORMAT + format_count++;
}

typedef struct { unsigned format; global_block *mem; } clip_entry;

static int clipboard_open;
static void *clipboard_window;
static clip_entry *clip_entries;
static unsigned clip_count;

int OpenClipboard(void *window)
{
	if (clipboard_open && window != clipboard_window)
		return 0;
	clipboard_open = 1;
	clipboard_window = window;
	return 1;
}

/* The clipboard owns what was set on it until it is emptied. */
int EmptyClipboard(void)
{
	unsigned i;
	for (i = 0; i < clip_count; i++)
		free(clip_entries[i].mem);
	clip_count = 0;
	return clipboard_open;
}

void *SetClipboardData(unsigned format, void *mem)
{
	unsigned i;
	for (i = 0; i < clip_count && clip_entries[i].format != format; i++)
		;
	if (i == clip_count)
		clip_entries = realloc(clip_entries, ++clip_count * sizeof(clip_entry));
	else
		free(clip_entries[i].mem);
	clip_entries[i].format = format;
	clip_entries[i].mem = mem;
	return mem;
}

static MonoObject *invoke(MonoClass *klass, const char *method, MonoObject *target, void **args)
{
	MonoMethodDesc *desc = mono_method_desc_new(method, 0);
	MonoMethod *m = mono_method_desc_search_in_class(desc, klass);
	MonoObject *exc = NULL;
	mono_method_desc_free(desc);
	mono_runtime_invoke(m, target, args, &exc);
	return exc;
}

/* Hands the formats set since the clipboard was opened to Mono's clipboard. */
int CloseClipboard(void)
{
	MonoDomain *domain = mono_domain_get();
	MonoImage *forms = mono_image_loaded("System.Windows.Forms");
	MonoClass *data_class = mono_class_from_name(forms, "System.Windows.Forms", "DataObject");
	MonoClass *clipboard_class = mono_class_from_name(forms, "System.Windows.Forms", "Clipboard");
	MonoClass *stream_class = mono_class_from_name(mono_get_corlib(), "System.IO", "MemoryStream");
	MonoObject *data = mono_object_new(domain, data_class), *failure = NULL;
	MonoBoolean copy = 1, convert = 0;
	void *value, *args[3];
	unsigned i, pass;
	mono_runtime_object_init(data);
	/* X has one text for all its text targets, which Mono serves from the format "Text": both
	   text formats go there, the Unicode one last, as Windows gives it to Unicode readers. */
	for (pass = 0; pass < 2; pass++)
		for (i = 0; i < clip_count && !failure; i++) {
			global_block *b = clip_entries[i].mem;
			unsigned format = clip_entries[i].format;
			const char *name = "Text";
			if ((format == CF_UNICODETEXT) != pass)
				continue;
			if (format == CF_TEXT)
				value = mono_string_new(domain, (const char *)(b + 1));
			else if (format == CF_UNICODETEXT) {
				const mono_unichar2 *text = (const mono_unichar2 *)(b + 1);
				int length = 0;
				while (length < (int)(b->size / 2) && text[length])
					length++;
				value = mono_string_new_utf16(domain, text, length);
			} else if (format >= FIRST_REGISTERED_FORMAT && format < FIRST_REGISTERED_FORMAT + format_count) {
				MonoArray *bytes = mono_array_new(domain, mono_get_byte_class(), b->size);
				memcpy(mono_array_addr(bytes, char, 0), b + 1, b->size);
				name = format_names[format - FIRST_REGISTERED_FORMAT];
				value = mono_object_new(domain, stream_class);
				args[0] = bytes;
				if ((failure = invoke(stream_class, "MemoryStream:.ctor(byte[])", value, args)))
					break;
			} else
				continue;
			args[0] = mono_string_new(domain, name);
			args[1] = &convert; /* each format on its own, as Windows keeps them */
			args[2] = value;
			failure = invoke(data_class, "DataObject:SetData(string,bool,object)", data, args);
		}
	args[0] = data;
	args[1] = &copy;
	if (!failure)
		failure = invoke(clipboard_class, "Clipboard:SetDataObject(object,bool)", NULL, args);
	clipboard_open = 0;
	return failure == NULL;
}

/* --- gdi32: the font selected into a device context, and its outline text metrics --- */

typedef struct { int32_t x, y; } POINT32;
typedef struct { int32_t left, top, right, bottom; } RECT32;
typedef struct {
	int32_t tmHeight, tmAscent, tmDescent, tmInternalLeading, tmExternalLeading, tmAveCharWidth,
		tmMaxCharWidth, tmWeight, tmOverhang, tmDigitizedAspectX, tmDigitizedAspectY;
	uint8_t tmFirstChar, tmLastChar, tmDefaultChar, tmBreakChar, tmItalic, tmUnderlined, tmStruckOut,
		tmPitchAndFamily, tmCharSet;
} TEXTMETRICA;
typedef struct {
	uint32_t otmSize;
	TEXTMETRICA otmTextMetrics;
	uint8_t otmFiller, otmPanoseNumber[10];
	uint32_t otmfsSelection, otmfsType;
	int32_t otmsCharSlopeRise, otmsCharSlopeRun, otmItalicAngle;
	uint32_t otmEMSquare;
	int32_t otmAscent, otmDescent;
	uint32_t otmLineGap, otmsCapEmHeight, otmsXHeight;
	RECT32 otmrcFontBox;
	int32_t otmMacAscent, otmMacDescent;
	uint32_t otmMacLineGap, otmusMinimumPPEM;
	POINT32 otmptSubscriptSize, otmptSubscriptOffset, otmptSuperscriptSize, otmptSuperscriptOffset;
	uint32_t otmsStrikeoutSize;
	int32_t otmsStrikeoutPosition, otmsUnderscoreSize, otmsUnderscorePosition;
	char *otmpFamilyName, *otmpFaceName, *otmpStyleName, *otmpFullName;
} OUTLINETEXTMETRICA;

/* libgdiplus (no headers ship with it) */
int GdipGetFamily(void *font, void **family);
int GdipDeleteFontFamily(void *family);
int GdipGetFamilyName(void *family, uint16_t name[32], int language);
int GdipGetFontStyle(void *font, int *style);
int GdipGetFontHeight(void *font, void *graphics, float *height);
int GdipGetEmHeight(void *family, int style, uint16_t *height);
int GdipGetCellAscent(void *family, int style, uint16_t *ascent);
int GdipGetCellDescent(void *family, int style, uint16_t *descent);
int GdipGetLineSpacing(void *family, int style, uint16_t *spacing);
int GdipGetFontHeightGivenDPI(void *font, float dpi, float *height);

typedef struct selection { void *dc, *object; struct selection *next; } selection;
static selection *selections;

void *SelectObject(void *dc, void *object)
{
	selection *s;
	void *old;
	for (s = selections; s && s->dc != dc; s = s->next)
		;
	if (!s) {
		s = calloc(1, sizeof(selection));
		s->dc = dc;
		s->next = selections;
		selections = s;
	}
	old = s->object;
	s->object = object;
	return old;
}

int DeleteObject(void *object)
{
	return 1;
}

/* TMPF_ and FF_ bits of tmPitchAndFamily for an outline face of this family name. */
static uint8_t pitch_and_family(const char *face)
{
	static const char *generic[] = { "serif", "sans-serif", "monospace", "cursive", "fantasy" };
	uint8_t bits = 0x06; /* TMPF_VECTOR | TMPF_TRUETYPE */
	FcPattern *pattern = FcPatternCreate(), *match;
	FcResult result;
	FcChar8 *family;
	int i, g, spacing = FC_PROPORTIONAL;
	FcPatternAddString(pattern, FC_FAMILY, (const FcChar8 *)face);
	FcConfigSubstitute(NULL, pattern, FcMatchPattern);
	FcDefaultSubstitute(pattern);
	for (i = 0; bits < 0x10 && FcPatternGetString(pattern, FC_FAMILY, i, &family) == FcResultMatch; i++)
		for (g = 0; g < 5; g++)
			if (!strcmp((const char *)family, generic[g]))
				bits |= (g + 1) << 4; /* FF_ROMAN, FF_SWISS, FF_MODERN, FF_SCRIPT, FF_DECORATIVE */
	match = FcFontMatch(NULL, pattern, &result);
	if (match) {
		FcPatternGetInteger(match, FC_SPACING, 0, &spacing);
		FcPatternDestroy(match);
	}
	FcPatternDestroy(pattern);
	if (spacing == FC_PROPORTIONAL)
		bits |= 0x01; /* TMPF_FIXED_PITCH means variable pitch */
	return bits;
}

int GetOutlineTextMetrics(void *dc, int size, OUTLINETEXTMETRICA *otm)
{
	void *font = SelectObject(dc, NULL), *family;
	uint16_t name16[32], em, ascent, descent, spacing;
	char name[96], *p = name;
	float height, height_at_72;
	int style, i;
	TEXTMETRICA *tm;
	SelectObject(dc, font);
	if (!font)
		return 0;
	if (!otm)
		return sizeof(OUTLINETEXTMETRICA);
	if (size < (int)sizeof(OUTLINETEXTMETRICA) || GdipGetFamily(font, &family) != 0)
		return 0;
	GdipGetFontStyle(font, &style);
	GdipGetFamilyName(family, name16, 0);
	GdipGetEmHeight(family, style, &em);
	GdipGetCellAscent(family, style, &ascent);
	GdipGetCellDescent(family, style, &descent);
	GdipGetLineSpacing(family, style, &spacing);
	GdipDeleteFontFamily(family);
	GdipGetFontHeight(font, dc, &height);
	GdipGetFontHeightGivenDPI(font, 72, &height_at_72); /* the graphics is busy while its hdc is out */
	for (i = 0; i < 32 && name16[i]; i++) { /* UTF-16 (BMP) to UTF-8 */
		if (name16[i] < 0x80)
			*p++ = name16[i];
		else if (name16[i] < 0x800)
			*p++ = 0xC0 | name16[i] >> 6, *p++ = 0x80 | (name16[i] & 0x3F);
		else
			*p++ = 0xE0 | name16[i] >> 12, *p++ = 0x80 | (name16[i] >> 6 & 0x3F), *p++ = 0x80 | (name16[i] & 0x3F);
	}
	*p = 0;

	memset(otm, 0, sizeof(OUTLINETEXTMETRICA));
	otm->otmSize = sizeof(OUTLINETEXTMETRICA);
	tm = &otm->otmTextMetrics;
	tm->tmAscent = (int32_t)(height * ascent / spacing + 0.5f);
	tm->tmDescent = (int32_t)(height * descent / spacing + 0.5f);
	tm->tmHeight = tm->tmAscent + tm->tmDescent;
	tm->tmInternalLeading = tm->tmHeight - (int32_t)(height * em / spacing + 0.5f);
	tm->tmExternalLeading = (int32_t)(height + 0.5f) > tm->tmHeight ? (int32_t)(height + 0.5f) - tm->tmHeight : 0;
	tm->tmWeight = (style & 1) ? 700 : 400;
	tm->tmDigitizedAspectX = tm->tmDigitizedAspectY = (int32_t)(72 * height / height_at_72 + 0.5f);
	tm->tmFirstChar = 0x1E;
	tm->tmLastChar = 0xFF;
	tm->tmDefaultChar = 0x1F;
	tm->tmBreakChar = 0x20;
	tm->tmItalic = (style & 2) ? 1 : 0;
	tm->tmUnderlined = (style & 4) ? 1 : 0;
	tm->tmStruckOut = (style & 8) ? 1 : 0;
	tm->tmPitchAndFamily = pitch_and_family(name);
	otm->otmEMSquare = em;
	otm->otmAscent = tm->tmAscent;
	otm->otmDescent = -tm->tmDescent;
	return sizeof(OUTLINETEXTMETRICA);
}
