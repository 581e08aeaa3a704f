using System;
using System.Security.Cryptography;

namespace RalleLio.Silverlight.Utilities.Encrypt
{
    /// <summary>
    /// Verifies RSA signatures (PKCS #1 v1.5) against a public key given as RSAKeyValue XML.
    /// </summary>
    public class RsaManaged
    {
        private readonly RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();

        /// <summary>
        /// Loads the key; an empty or malformed key throws.
        /// </summary>
        public void FromXmlString(string xmlString)
        {
            rsa.FromXmlString(xmlString);
        }

        /// <summary>
        /// True when the signature is the key holder's signature of the data's hash.
        /// </summary>
        public bool ValidateSignature(byte[] data, HashAlgorithm hasher, byte[] signature)
        {
            return rsa.VerifyData(data, hasher, signature);
        }
    }
}
