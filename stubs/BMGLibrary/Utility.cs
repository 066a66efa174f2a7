// Stand-in for the maker's BMGLibrary.Utility, which is not in the repository: the symmetric
// cipher that the level and save files are stored under (AES, Base64 text), and random helpers.
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Xna.Framework;

namespace BMGLibrary
{
    public static class Utility
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("BMGLibrary.Utility.Data.Key.0001");
        private static readonly Random random = new Random();

        public static string EncryptData(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] iv = aes.IV;
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv);
                byte[] data = new byte[iv.Length + cipher.Length];
                iv.CopyTo(data, 0);
                cipher.CopyTo(data, iv.Length);
                return Convert.ToBase64String(data);
            }
        }

        public static string DecryptData(string text)
        {
            byte[] data = Convert.FromBase64String(text.Trim());
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] iv = new byte[16];
                Array.Copy(data, iv, 16);
                return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, data.Length - 16), iv));
            }
        }

        public static int GetRandomInt(int min, int max)
        {
            return random.Next(min, max);
        }

        public static float GetRandomFloat(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        public static Vector2 GetRandomVector2(Vector2 min, Vector2 max)
        {
            return new Vector2(GetRandomFloat(min.X, max.X), GetRandomFloat(min.Y, max.Y));
        }
    }
}
