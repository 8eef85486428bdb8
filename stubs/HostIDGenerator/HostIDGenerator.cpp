// Stand-in for HostIDGenerator.dll, the native host-ID library that ServerIDManager
// (034, License/ServerIDManager.cs) calls through DllImport. GetMachineHostID hands back, as a
// BSTR, this machine's host ID: /etc/machine-id (or D-Bus's copy) hashed with FNV-1a 64 and
// written as four groups of four hex digits, cut to iBufLength - 1 characters. It returns the
// number of characters written, 0 when the machine has no ID.
#include <cstdint>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <fstream>
#include <string>

static std::string ReadMachineID()
{
    const char* paths[] = { "/etc/machine-id", "/var/lib/dbus/machine-id" };
    for (const char* path : paths)
    {
        std::ifstream file(path);
        std::string id;
        if (file && std::getline(file, id) && !id.empty())
        {
            return id;
        }
    }
    return std::string();
}

// A BSTR as Mono allocates and frees it off Windows (g_malloc/g_free): a 4-byte length in
// bytes, then the UTF-16 characters and a terminating 0; the pointer is to the characters.
static char16_t* AllocBSTR(const std::string& text)
{
    uint32_t bytes = (uint32_t)(text.size() * sizeof(char16_t));
    char* block = (char*)malloc(sizeof(uint32_t) + bytes + sizeof(char16_t));
    if (block == nullptr)
    {
        return nullptr;
    }
    memcpy(block, &bytes, sizeof(uint32_t));
    char16_t* chars = (char16_t*)(block + sizeof(uint32_t));
    for (size_t i = 0; i < text.size(); ++i)
    {
        chars[i] = (char16_t)(unsigned char)text[i];
    }
    chars[text.size()] = 0;
    return chars;
}

extern "C" uint64_t GetMachineHostID(char16_t** sHostID, int iBufLength)
{
    std::string machineID = ReadMachineID();
    if (sHostID == nullptr || machineID.empty() || iBufLength <= 1)
    {
        return 0;
    }

    uint64_t hash = 14695981039346656037ULL;
    for (unsigned char c : machineID)
    {
        hash ^= c;
        hash *= 1099511628211ULL;
    }

    char hex[17];
    snprintf(hex, sizeof(hex), "%016llX", (unsigned long long)hash);
    std::string hostID = std::string(hex, 4) + "-" + std::string(hex + 4, 4) + "-" + std::string(hex + 8, 4) + "-" + std::string(hex + 12, 4);
    if (hostID.size() > (size_t)(iBufLength - 1))
    {
        hostID.resize(iBufLength - 1);
    }

    *sHostID = AllocBSTR(hostID);
    return *sHostID == nullptr ? 0 : hostID.size();
}
