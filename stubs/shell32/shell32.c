/*
 * Stand-in for the Windows shell32.dll icon calls that TresGrep makes, for Mono on Linux:
 * SHGetFileInfo (src/viewer/ExtViewer.cs, ExtractAssociatedIcon: the icon of a viewer .exe,
 * without which the viewer is not kept) and SHGetStockIconInfo (src/common/UacUtil.cs: the UAC
 * shield on the settings dialog's file-association box). It also stands in for user32.dll's
 * DestroyIcon, which frees the icons these calls hand out.
 * There is no shell to ask for the real icons: every file gets the same plain program icon, and
 * the stock icon (TresGrep asks only for the shield, SIID_SHIELD) is a plain shield. An icon
 * handle here is what Mono's System.Drawing.Icon.FromHandle takes: a libgdiplus bitmap made by
 * GdipCreateHICONFromBitmap (GDI+ is started by System.Drawing before any of these calls).
 * Built as libshell32.so beside TresGrep.exe; TresGrep.exe.config maps shell32.dll and user32.dll's
 * DestroyIcon to it.
 */
#include <stdint.h>

/* libgdiplus */
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, unsigned char *scan0, void **bitmap);
int GdipCreateHICONFromBitmap(void *bitmap, void **hicon);
int GdipDisposeImage(void *image);
#define PixelFormat32bppARGB 0x0026200A

#define SHGFI_ICON      0x0100
#define SHGFI_SMALLICON 0x0001

/* Only the icon handle of these structures is used; it comes first in SHFILEINFO. */
typedef struct { void *hIcon; } SHFILEINFO;
typedef struct { uint32_t cbSize; void *hIcon; int iSysImageIndex; int iIcon; } SHSTOCKICONINFO;

/* A program window: a grey frame, a blue title bar and a white client area. */
static uint32_t program(int x, int y, int size)
{
	if (x == 0 || y == 0 || x == size - 1 || y == size - 1) return 0xFF404040;
	if (y < size / 4) return 0xFF2060C0;
	return 0xFFFFFFFF;
}

/* A shield, quartered blue and yellow, narrowing to a point at the bottom. */
static uint32_t shield(int x, int y, int size)
{
	int inset = y < size / 2 ? 1 : 1 + (y - size / 2);
	if (x < inset || x >= size - inset) return 0x00000000;
	return ((x < size / 2) == (y < size / 2)) ? 0xFF1E50C8 : 0xFFF0C020;
}

/* A size x size icon drawn by pixel, or NULL. */
static void *make_icon(int size, uint32_t (*pixel)(int, int, int))
{
	uint32_t bits[32 * 32];
	void *bitmap = 0, *icon = 0;
	for (int y = 0; y < size; y++)
		for (int x = 0; x < size; x++)
			bits[y * size + x] = pixel(x, y, size);
	if (GdipCreateBitmapFromScan0(size, size, size * 4, PixelFormat32bppARGB, (unsigned char *)bits, &bitmap) != 0)
		return 0;
	/* The icon is a copy of the bitmap, so neither the bitmap nor bits is needed afterwards. */
	if (GdipCreateHICONFromBitmap(bitmap, &icon) != 0)
		icon = 0;
	GdipDisposeImage(bitmap);
	return icon;
}

/* DWORD_PTR SHGetFileInfo(LPCSTR pszPath, DWORD dwFileAttributes, SHFILEINFO *psfi, UINT cbFileInfo, UINT uFlags) */
uintptr_t SHGetFileInfo(const char *pszPath, uint32_t dwFileAttributes, SHFILEINFO *psfi, uint32_t cbFileInfo, uint32_t uFlags)
{
	if (uFlags & SHGFI_ICON) {
		psfi->hIcon = make_icon(uFlags & SHGFI_SMALLICON ? 16 : 32, program);
		return psfi->hIcon != 0;
	}
	return 1;
}

/* HRESULT SHGetStockIconInfo(SHSTOCKICONID siid, UINT uFlags, SHSTOCKICONINFO *psii) */
int32_t SHGetStockIconInfo(uint32_t siid, uint32_t uFlags, SHSTOCKICONINFO *psii)
{
	if (uFlags & SHGFI_ICON) {
		psii->hIcon = make_icon(uFlags & SHGFI_SMALLICON ? 16 : 32, shield);
	}
	return 0;
}

/* user32.dll: BOOL DestroyIcon(HICON hIcon) */
int DestroyIcon(void *hIcon)
{
	return hIcon != 0 && GdipDisposeImage(hIcon) == 0;
}
