// Stand-in for the GWAEncryptor library, which decrypts the application's own "*.enc" resources.
// The project ships plain files, so GWAApp.LoadAllText never takes the ".enc" path; no decoder is
// provided here.
using System;

namespace GWAEncryptor
{
    public static class Encryptor
    {
        public static string Decrypt(string data)
        {
            throw new NotSupportedException("Zaszyfrowane pliki zasobów (.enc) nie są obsługiwane.");
        }
    }
}
