/*
 * Encodes a string's UTF-8 bytes as URL-safe Base64 with the padding removed. For example, "ab"
 * encodes to "YWI=" and is returned as "YWI".
 */
namespace CopyTrader.Infrastructure.Resources;

internal static class Base64UrlExtensions
{
    internal static string ToBase64(this string input)
    {
        var bytes = System.Text.Encoding.UTF8.GetBytes(input);
        return Convert.ToBase64String(bytes)
            .Replace("+", "-")
            .Replace("/", "_")
            .TrimEnd('=');
    }
}
