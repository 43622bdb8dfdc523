/* Stand-in for Windows Installer's msi.dll (libmsi.so, reached by DllImport("msi") on Mono):
 * MsiEnumRelatedProducts over the installed-products file that the msiexec stand-in changes.
 * The file is named by the setting MSI_PRODUCTS_FILE; each line is "{UpgradeCode} {ProductCode}". */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define ERROR_SUCCESS 0
#define ERROR_INVALID_PARAMETER 87
#define ERROR_NO_MORE_ITEMS 259

/* CharSet.Auto marshals as UTF-8 on Mono/Linux; lpProductBuf holds at least 39 characters. */
unsigned int MsiEnumRelatedProducts(const char *upgradeCode, int reserved, int index, char *lpProductBuf)
{
    const char *path = getenv("MSI_PRODUCTS_FILE");
    char upgrade[64], product[64], line[256];
    FILE *f;
    int found = 0;

    if (upgradeCode == NULL || lpProductBuf == NULL || reserved != 0 || index < 0)
        return ERROR_INVALID_PARAMETER;
    if (path == NULL || (f = fopen(path, "r")) == NULL)
        return ERROR_NO_MORE_ITEMS;
    while (fgets(line, sizeof line, f) != NULL)
    {
        if (sscanf(line, "%63s %63s", upgrade, product) == 2 && strcasecmp(upgrade, upgradeCode) == 0 && found++ == index)
        {
            fclose(f);
            strncpy(lpProductBuf, product, 39);
            lpProductBuf[38] = '\0';
            return ERROR_SUCCESS;
        }
    }
    fclose(f);
    return ERROR_NO_MORE_ITEMS;
}
