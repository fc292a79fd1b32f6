/*
 * Keeps the PIN as a random 16-byte salt plus the SHA-256 hash of salt and PIN, both stored as
 * base64 in AppData. SetPin replaces both fields together. Verify rehashes the entered PIN with
 * the stored salt and compares in fixed time, returning false on blank or undecodable values.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DaugybosSala;

internal static class PinService
{
    public static void SetPin(AppData data, string pin)
    {
        var salt = RandomNumberGenerator.GetBytes(16);
        var hash = HashPin(pin, salt);
        data.PinSalt = Convert.ToBase64String(salt);
        data.PinHash = Convert.ToBase64String(hash);
    }

    public static bool Verify(AppData data, string pin)
    {
        if (string.IsNullOrWhiteSpace(pin) || string.IsNullOrWhiteSpace(data.PinSalt) || string.IsNullOrWhiteSpace(data.PinHash))
        {
            return false;
        }

        try
        {
            var salt = Convert.FromBase64String(data.PinSalt);
            var expected = Convert.FromBase64String(data.PinHash);
            var actual = HashPin(pin, salt);
            return CryptographicOperations.FixedTimeEquals(actual, expected);
        }
        catch
        {
            // Corrupt salt/hash values simply fail authentication and keep the app recoverable.
            return false;
        }
    }

    /// <summary>
    /// Example: a 16-byte salt and PIN "1234" form a 20-byte buffer, salt first, hashed to 32
    /// bytes; SetPin and Verify both depend on this order.
    /// </summary>
    private static byte[] HashPin(string pin, byte[] salt)
    {
        var pinBytes = Encoding.UTF8.GetBytes(pin);
        var value = new byte[salt.Length + pinBytes.Length];
        Buffer.BlockCopy(salt, 0, value, 0, salt.Length);
        Buffer.BlockCopy(pinBytes, 0, value, salt.Length, pinBytes.Length);
        return SHA256.HashData(value);
    }
}
