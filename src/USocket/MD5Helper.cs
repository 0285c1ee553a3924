/*
 * Hashes a string's UTF-8 bytes with MD5 and hex-encodes the digest.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CalriVex
{
    public class MD5Helper
    {
        //32位小写十六进制 md5
        public static string GetMd5String(string str)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(str)));
        }
    }
}
