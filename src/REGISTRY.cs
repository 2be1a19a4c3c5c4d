using System.Text;

namespace RemoteLibrary
{
    public class REGISTRY
    {
        // Key characters lie in 0x80-0xFF: ASCII text never turns into ',', '\r' or '\n', which
        // ConfigFile and FileRead split on, and Korean text stays in its own block.
        private static readonly char[] key = { '\u00A5', '\u00C3', '\u0097', '\u00E8', '\u00B6' };

        /// <summary>
        /// XORs each character with the key, so the same call encrypts and decrypts.
        /// </summary>
        public static string EncryptDecrypt(string text)
        {
            StringBuilder builder = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                builder.Append((char)(text[i] ^ key[i % key.Length]));
            }
            return builder.ToString();
        }
    }
}
