/*
 * Encrypt and Decrypt share one byte layout: a 12-byte random nonce, then the 16-byte
 * authentication tag, then ciphertext as long as the UTF-8 input. For example, "abc" gives 12 + 16
 * + 3 = 31 bytes, which is 44 Base64 characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 세이브, 채보, 곡 정보, 버전 파일 암호화. (AES-GCM, Base64 문자열)
/// </summary>
public static class CryptManager
{
    private const int NONCE_SIZE = 12;
    private const int TAG_SIZE = 16;
    /// <summary>
    /// A SHA-256 hash is 32 bytes, so every call uses the same AES-256 key.
    /// </summary>
    private static readonly byte[] KEY = SHA256.HashData(Encoding.UTF8.GetBytes("WJMAX_CRYPT_KEY"));

    public static string Encrypt(string text)
    {
        byte[] plain = Encoding.UTF8.GetBytes(text);
        byte[] result = new byte[NONCE_SIZE + TAG_SIZE + plain.Length];
        var nonce = result.AsSpan(0, NONCE_SIZE);
        // A fresh random nonce on each call makes equal texts encrypt differently.
        RandomNumberGenerator.Fill(nonce);

        using (var aes = new AesGcm(KEY, TAG_SIZE))
        {
            aes.Encrypt(nonce, plain, result.AsSpan(NONCE_SIZE + TAG_SIZE), result.AsSpan(NONCE_SIZE, TAG_SIZE));
        }
        return Convert.ToBase64String(result);
    }

    // 암호화되지 않았거나 변조된 문자열이면 예외를 던진다.
    public static string Decrypt(string text)
    {
        byte[] data = Convert.FromBase64String(text);
        if (data.Length < NONCE_SIZE + TAG_SIZE)
            throw new CryptographicException("암호화된 데이터가 아닙니다.");

        byte[] plain = new byte[data.Length - NONCE_SIZE - TAG_SIZE];
        using (var aes = new AesGcm(KEY, TAG_SIZE))
        {
            aes.Decrypt(data.AsSpan(0, NONCE_SIZE), data.AsSpan(NONCE_SIZE + TAG_SIZE), data.AsSpan(NONCE_SIZE, TAG_SIZE), plain);
        }
        return Encoding.UTF8.GetString(plain);
    }
}
