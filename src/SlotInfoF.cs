/*
 * Encode wraps a string in two marker characters, reverses it, Base64-encodes its ASCII bytes and
 * reverses the result, and Decode undoes each step in the opposite order.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using System.Text;

namespace TELRELOR
{
    public static class SlotInfoF
    {
        static byte s = 3;
        static byte k = 109;
        static byte l = 51;
        static byte m = 27;
        static byte n = 45;
        static byte a = 58;
        static int Fce() {
            return 117;
        }
        public static string Encode(string str)
        {
            string rev = Reverse((char)Fce() + str + (char)k);
            // Characters outside ASCII become question marks here, so Decode hands them back
            // changed.
            byte[] ss = System.Text.Encoding.ASCII.GetBytes((ObscuredString)rev);
            string base64 = System.Convert.ToBase64String(ss);

            return Reverse(base64);
        }

        public static string Decode(string str)
        {
            string base64 = Reverse(str);
            byte[] rev = Convert.FromBase64String(base64);
            string s = System.Text.Encoding.ASCII.GetString(rev);
            string pad = s;
            // Strips the two markers, and the suffix marker now comes first; fewer than two
            // decoded characters make Remove throw.
            pad = pad.Remove(0, 1);
            pad = pad.Remove(pad.Length - 1);
            return Reverse(pad);
        }

        private static string Reverse(string s)
        {
            char[] charArray = s.ToCharArray();
            // Swaps mirrored pairs, so an odd middle character stays in place.
            for (int i = 0; i < charArray.Length / 2; i++)
            {
                char temp = charArray[i];
                charArray[i] = charArray[charArray.Length - i - 1];
                charArray[charArray.Length - i - 1] = temp;
            }
            return new string(charArray);
        }
    }
}
