/*
 * Turns a password string into the lowercase hexadecimal text of its SHA-256 hash, two digits per
 * byte, so the result always has 64 characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace JaldeRo
{
    public class ClassHash
    {
        public ClassHash()
        {
        }

        public string GetHashCode(string heslo)
        {
            SHA256Managed crypt = new SHA256Managed();
            string hash = String.Empty;

            // ASCII encoding turns every character outside ASCII into '?' before hashing.
            foreach (byte theByte in crypt.ComputeHash(Encoding.ASCII.GetBytes(heslo)))
            {
                hash += theByte.ToString("x2");
            }

            return hash;
        }

    }
}
