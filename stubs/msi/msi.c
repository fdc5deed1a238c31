/* Stand-in for msi.dll (the Windows Installer), of which PptLauncher calls one function,
   MsiLocateComponent. Built on non-Windows machines into PptLauncher's output folder as libmsi.so,
   which Mono loads for DllImport("msi.dll"). It looks the component up in its own table: the file
   that MSI_COMPONENT_TABLE names, one "{GUID} path" a line. With no table every GUID is unknown. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define INSTALLSTATE_UNKNOWN -1
#define INSTALLSTATE_ABSENT 2
#define INSTALLSTATE_LOCAL 3

int MsiLocateComponent(const char *szComponent, char *path, unsigned int *bufferSize)
{
    const char *tableFile = getenv("MSI_COMPONENT_TABLE");
    FILE *table = tableFile ? fopen(tableFile, "r") : NULL;
    char line[4096];
    int state = INSTALLSTATE_UNKNOWN;
    size_t guidLength = strlen(szComponent);

    while (table && fgets(line, sizeof line, table))
    {
        line[strcspn(line, "\r\n")] = '\0';
        if (strncasecmp(line, szComponent, guidLength) != 0 || line[guidLength] != ' ')
            continue;

        const char *found = line + guidLength + 1;
        if (access(found, F_OK) != 0)
        {
            state = INSTALLSTATE_ABSENT;
            break;
        }

        size_t length = strlen(found);
        if (path && *bufferSize > 0)
        {
            size_t copied = length < *bufferSize ? length : *bufferSize - 1;
            memcpy(path, found, copied);
            path[copied] = '\0';
        }
        *bufferSize = (unsigned int)length;
        state = INSTALLSTATE_LOCAL;
        break;
    }

    if (table)
        fclose(table);
    return state;
}
