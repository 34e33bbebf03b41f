/*
 * Stores a key identifier (category and instance) with a cipher suite name, converts it to and
 * from one "~@~"-separated string, and orders entries by category, then instance, then cipher
 * suite. Missing or malformed text parses to an empty entry rather than failing.
 */
using System;

namespace PELMEDEX.LogViewer {
    public class CryptoKeyInfo : IComparable<CryptoKeyInfo> {
        CryptoKeyId m_keyId;
        string m_cipherSuite;

        /// <summary>
        /// Empty strings rather than nulls, so is_empty returns true for a default entry.
        /// </summary>
        public CryptoKeyInfo() {
            m_keyId = new CryptoKeyId("", "");
            m_cipherSuite = "";
        }

        public CryptoKeyInfo(CryptoKeyId keyId, string cipherSuite) {
            m_keyId = keyId;
            m_cipherSuite = cipherSuite;
        }

        public bool is_asymmetic_cipher() {
            return norsavio_interop.is_asymmetric_cipher_suite(m_cipherSuite);
        }

        /// <summary>
        /// "logs~@~main" gives category "logs", instance "main" and the AES256 default;
        /// "logs~@~main~@~RSA" gives cipher suite "RSA". Everything after the second separator,
        /// further separators included, becomes the cipher suite.
        /// </summary>
        public static CryptoKeyInfo from_persistent_string(string value) {
            if (string.IsNullOrEmpty(value)) {
                return new CryptoKeyInfo();
            }

            var category_index = value.IndexOf("~@~");
            if (category_index == -1) {
                return new CryptoKeyInfo();
            }

            var category = value.Substring(0, category_index);
            var second = value.Substring(category_index + 3);
            var sep2_index = second.IndexOf("~@~");
            if (sep2_index == -1) {
                var instance = second;
                return new CryptoKeyInfo(new CryptoKeyId(category, instance), "AES256");
            }
            else {
                var instance = second.Substring(0, sep2_index);
                var cipherSuite = second.Substring(sep2_index + 3);
                return new CryptoKeyInfo(new CryptoKeyId(category, instance), cipherSuite);
            }
        }

        /// <summary>
        /// Always writes all three parts, so from_persistent_string gets back the same values as
        /// long as the category and instance contain no "~@~".
        /// </summary>
        public string as_persistent_string() {
            return string.Format("{0}~@~{1}~@~{2}", m_keyId.category(), m_keyId.instance(), m_cipherSuite);
        }

        public bool is_empty() {
            return string.IsNullOrEmpty(m_keyId.category()) && string.IsNullOrEmpty(m_keyId.instance()) && string.IsNullOrEmpty(m_cipherSuite);
        }

        public CryptoKeyId keyId { get { return m_keyId; } }
        public string cipherSuite { get { return m_cipherSuite; } }

        /// <summary>
        /// A null argument sorts before this entry; full ties on category and instance fall through
        /// to the cipher suite.
        /// </summary>
        public int CompareTo(CryptoKeyInfo rhs) {
            if (rhs == null) {
                return 1;
            }

            var id_comparison = key_id_compare(m_keyId, rhs.m_keyId);
            if (id_comparison != 0) {
                return id_comparison;
            }

            id_comparison = string.Compare(m_keyId.instance(), rhs.m_keyId.instance());
            if (id_comparison != 0) {
                return id_comparison;
            }

            return string.Compare(m_cipherSuite, rhs.m_cipherSuite);
        }

        // Compares both the category and instance of the key id.
        public bool key_id_equals(CryptoKeyId rhs) {
            return key_id_compare(m_keyId, rhs) == 0;
        }

        /// <summary>
        /// Instance only decides when the categories compare equal.
        /// </summary>
        static int key_id_compare(CryptoKeyId lhs, CryptoKeyId rhs) {
            var category_compare = string.Compare(lhs.category(), rhs.category());
            if (category_compare != 0)
            {
                return category_compare;
            }

            return string.Compare(lhs.instance(), rhs.instance());
        }
    }
}
