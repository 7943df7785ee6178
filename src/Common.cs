/*
 * Hashes the UTF-8 bytes of a string with MD5 and returns the 16-byte digest as 32 lowercase hex
 * characters, two per byte through the x2 format.
 */
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 共通処理
/// </summary>
public class Common
{
    /// <summary>
    /// 文字列のMD5(16進小文字)を返す ログインハッシュに使う
    /// </summary>
    public static string calcMd5(string srcStr)
    {
        byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(srcStr));
        StringBuilder sb = new StringBuilder();
        foreach (byte b in hash)
        {
            sb.Append(b.ToString("x2"));
        }
        return sb.ToString();
    }
}
