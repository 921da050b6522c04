/*
 * Checks the check digit of a NIP tax number; a string passes only when it is exactly ten ASCII
 * digits and the weighted sum matches.
 */
namespace GWA.Engine.Adapters
{
    public static class Weryfikacja
    {
        private static readonly int[] WagiNIP = { 6, 5, 7, 2, 3, 4, 5, 6, 7 };

        /// <summary>
        /// Numer NIP: 10 cyfr, ostatnia jest sumą ważoną pierwszych dziewięciu modulo 11.
        /// </summary>
        public static bool NIP(string nip)
        {
            if (nip == null || nip.Length != 10)
                return false;
            int suma = 0;
            for (int i = 0; i < 10; i++)
            {
                if (nip[i] < '0' || nip[i] > '9')
                    return false;
                if (i < 9)
                    suma += (nip[i] - '0') * WagiNIP[i];
            }
            // A remainder of 10 matches no digit, so such numbers fail: for 123456789 the sum is
            // 230, and 230 % 11 = 10.
            return suma % 11 == nip[9] - '0';
        }
    }
}
