/* Stand-in for the two Windows shell functions RendaVex calls through P/Invoke, which Mono lacks:
   uxtheme.dll SetWindowTheme and shlwapi.dll StrCmpLogicalW. Mapped by <dllmap> in RendaVex.dll.config. */
#include <stdint.h>

typedef uint16_t wchar16;

/* No visual themes under Mono: accept the call and leave the window as it is (S_OK). */
int SetWindowTheme(void *hwnd, const wchar16 *appName, const wchar16 *partList)
{
    return 0;
}

static wchar16 fold(wchar16 c)
{
    return (c >= 'A' && c <= 'Z') ? (wchar16)(c + ('a' - 'A')) : c;
}

static int is_digit(wchar16 c)
{
    return c >= '0' && c <= '9';
}

/* Compares case-insensitively, with runs of digits compared by their numeric value ("file2" < "file10"). */
int StrCmpLogicalW(const wchar16 *a, const wchar16 *b)
{
    while (*a && *b)
    {
        if (is_digit(*a) && is_digit(*b))
        {
            while (*a == '0') a++;
            while (*b == '0') b++;
            const wchar16 *ea = a, *eb = b;
            while (is_digit(*ea)) ea++;
            while (is_digit(*eb)) eb++;
            if (ea - a != eb - b)
                return (ea - a) < (eb - b) ? -1 : 1;
            for (; a < ea; a++, b++)
                if (*a != *b)
                    return *a < *b ? -1 : 1;
            continue;
        }
        wchar16 ca = fold(*a), cb = fold(*b);
        if (ca != cb)
            return ca < cb ? -1 : 1;
        a++;
        b++;
    }
    return *a ? 1 : (*b ? -1 : 0);
}
