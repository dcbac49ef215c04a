using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace JALRIVIO.IxriNix.UI.Utils
{
    public static class CertificationValidator
    {
        /// <summary>
        /// Validates, chain and dates, the certificate that signed the program file (Authenticode).
        /// A program file that carries no signature passes.
        /// </summary>
        public static bool Validate()
        {
            X509Certificate signer;
            try
            {
                signer = X509Certificate.CreateFromSignedFile(Assembly.GetExecutingAssembly().Location);
            }
            catch (CryptographicException)
            {
                return true;
            }

            return new X509Certificate2(signer).Verify();
        }
    }
}
