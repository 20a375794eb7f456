/*
 * Round-trips text through the AES string extensions, in both the key-and-vector form and the
 * single-key form. It also checks that a Base64 key decoding to fewer than 32 bytes throws
 * ArgumentException.
 */
using System;
using System.Text;
using AudioRecoding.Help;
using Xunit;

namespace AudioRecoding.Tests
{
    public class EncryptionExtensionTests
    {
        /// <summary>
        /// 32 ASCII bytes give a full-length key for the keyed form, and the vector is 16 bytes;
        /// both are passed as Base64.
        /// </summary>
        static readonly string Key = Convert.ToBase64String(Encoding.ASCII.GetBytes("0123456789abcdef0123456789abcdef"));
        static readonly string Vector = Convert.ToBase64String(Encoding.ASCII.GetBytes("fedcba9876543210"));

        [Fact]
        public void BothAesFormsGiveBackWhatTheyEncrypted()
        {
            var text = "录音 recording";

            var cbc = text.AESEncryptedString(Key, Vector);
            Assert.NotEqual(text, cbc);
            // The keyed decrypt is expected to return the Base64 of the text's UTF-8 bytes, not
            // the text itself.
            Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes(text)), cbc.AESDecryptString(Key, Vector));

            var ecb = text.AESEncryptedString("short key");
            Assert.Equal(text, ecb.AESDecryptString("short key"));
            // A null input is expected to round-trip to an empty string.
            Assert.Equal("", ((string)null).AESEncryptedString("short key").AESDecryptString("short key"));
        }

        [Fact]
        public void Base64KeyUnder32BytesIsRefused()
        {
            var shortKey = Convert.ToBase64String(new byte[16]);

            Assert.Throws<ArgumentException>(() => "text".AESEncryptedString(shortKey, Vector));
        }
    }
}
