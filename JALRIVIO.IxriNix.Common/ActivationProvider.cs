using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace JALRIVIO.IxriNix.Common
{
    public class ActivationProvider
    {

        /// <summary>
        /// Convert the activation key to a RSA provider format
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public object ConvertDataToRsaFormat(string data)
        {
            byte[] PemKey = GetPem("PUBLIC KEY", data);
            object result = DecodeRSAPublicKey(PemKey);
            return result;
        }

        /// <summary>
        /// Convert the server certified date 
        /// </summary>
        /// <param name="stream">reciept data in IBinaryStream format</param>
        /// <param name="textBlock">text block byte array</param>
        /// <param name="signatureBlock">signature block byte array</param>
        public void ConvertRecieptToArrayBlocks(Stream stream, out byte[] textBlock, out byte[] signatureBlock)
        {

            using (BinaryReader binaryReader = new BinaryReader(stream))
            {
                int measuredLength = 0;
                byte[] lengthBytes = binaryReader.ReadBytes(4);
                measuredLength = GetBytesLength(lengthBytes, 0);
                textBlock = binaryReader.ReadBytes(measuredLength);

                lengthBytes = binaryReader.ReadBytes(4);
                measuredLength = GetBytesLength(lengthBytes, 0);
                signatureBlock = binaryReader.ReadBytes(measuredLength);
            }
        }

        /// <summary>
        /// Get length int value from converting the four bytes in the data
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public int GetBytesLength(byte[] bytes, int position)
        {
            int result = BitConverter.ToInt32(bytes, position);
            return result;
        }

        /// <summary>
        /// Validate the signature by using crypto services, public key, and encrypted byte array
        /// </summary>
        /// <param name="bytesToVerify"> array of genarated string that contains the generated device ID, Bundle Id, and Cpu ID</param>
        /// <param name="signedBytes">Certified Servever's signature Byte array</param>
        /// <param name="publicKey">Public RSA key</param>
        /// <returns></returns>
        public bool ValidateSignature(byte[] bytesToVerify, byte[] signedBytes, RSAParameters publicKey)
        {
            bool result = false;

            using (RSACryptoServiceProvider publicKeyRSAProvider = new RSACryptoServiceProvider())
            {
                try
                {
                    publicKeyRSAProvider.ImportParameters(publicKey);
                    // Compute SHA1 hash value of the signed bytes.
                    SHA1Managed sha1 = new SHA1Managed();
                    sha1.ComputeHash(signedBytes);

                    //Verify signature
                    result = publicKeyRSAProvider.VerifyData(bytesToVerify, CryptoConfig.MapNameToOID("SHA1"), signedBytes);
                }
                catch (CryptographicException)
                {
                    LoggerService.Current.LogWarning(String.Format("CryptographicException. Failed to validate signature"));
                    return result;
                }
                finally
                {
                    publicKeyRSAProvider.PersistKeyInCsp = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Validate if the server reciept data is correct
        /// </summary>
        /// <param name="deviceId">Generated device id</param>
        /// <param name="currentBundleId">current program bundle id</param>
        /// <param name="orgBundleId">original program bundle id</param>
        /// <param name="currentCpuId">current CPU ID</param>
        /// <returns></returns>
        public bool ValidateRecieptData(string deviceId, string currentBundleId, string orgBundleId, string currentCpuId)
        {

            int x = currentCpuId.GetHashCode();
            String CpuId = Convert.ToString(x);

            if (deviceId != CpuId)
            {
                return false;
            }

            if (currentBundleId != orgBundleId)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// validate the RSA public key by checking that the key is 
        /// not tampered with
        /// </summary>
        /// <param name="activationKey"></param>
        /// <returns></returns>
        public bool ValidatePublicKey(Entities.ActivationPublicKey activationKey)
        {
            int hashCode = activationKey.Key.GetHashCode();
            if(hashCode != activationKey.HashCodeKey)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parse the error result received from the server
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public List<KeyValuePair<string, string>> ParseErrorDataResult(Stream stream)
        {
            using (BinaryReader binaryReader = new BinaryReader(stream))
            {
                List<KeyValuePair<string, string>> resultError = new List<KeyValuePair<string, string>>();
                int recordLength = 0;


                //Check the length of record bytes in the stream
                byte[] lengthBytes = binaryReader.ReadBytes(4);


                //Convert the length bytes to int
                recordLength = GetBytesLength(lengthBytes, 0);

                //loop to check the record lengths
                int measuredLength = 0;


                string errTitle, errDetails;

                while (recordLength > 0)
                {
                    //Record the type of record
                    lengthBytes = binaryReader.ReadBytes(4);
                    recordLength -= 4;


                    //Convert the length bytes to int
                    measuredLength = GetBytesLength(lengthBytes, 0);

                    //record the name
                    byte[] messageType = binaryReader.ReadBytes(measuredLength);
                    recordLength -= measuredLength;
                    errTitle = ConvertBytesToString(messageType);



                    //Record the type of record
                    lengthBytes = binaryReader.ReadBytes(4);
                    recordLength -= 4;


                    //Convert the length bytes to int
                    measuredLength = GetBytesLength(lengthBytes, 0);

                    //record the name
                    byte[] messageDetails = binaryReader.ReadBytes(measuredLength);
                    recordLength -= measuredLength;
                    errDetails = ConvertBytesToString(messageDetails);


                    resultError.Add(new KeyValuePair<string, string>(errTitle, errDetails));
                }

                return resultError;
            }
        }


        /// <summary>
        /// parse the result received from the Server
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="recieptInfo"></param>
        /// <param name="dataBlock"></param>
        /// <param name="signatureBlock"></param>
        public void ParseRecieptDataResult(Stream stream, out List<KeyValuePair<string, string>> recieptInfo, out byte[] dataBlock, out byte[] signatureBlock)
        {
            using (BinaryReader binaryReader = new BinaryReader(stream))
            {
                recieptInfo = new List<KeyValuePair<string, string>>();

                List<byte> resultData = new List<byte>();

                int recordLength = 0;


                //Check the length of record bytes in the stream
                byte[] lengthBytes = binaryReader.ReadBytes(4);


                //Convert the length bytes to int
                recordLength = GetBytesLength(lengthBytes, 0);

                //loop to check the record lengths
                int measuredLength = 0;


                string recordName;
                string recordValue;

                while (recordLength > 0)
                {
                    //Record the type of record
                    lengthBytes = binaryReader.ReadBytes(4);
                    resultData.AddRange(lengthBytes);
                    recordLength -= 4;


                    //Convert the length bytes to int
                    measuredLength = GetBytesLength(lengthBytes, 0);

                    //record the name
                    byte[] fieldName = binaryReader.ReadBytes(measuredLength);
                    resultData.AddRange(fieldName);
                    recordLength -= measuredLength;
                    recordName = ConvertBytesToString(fieldName);



                    //Record the type of record
                    lengthBytes = binaryReader.ReadBytes(4);
                    resultData.AddRange(lengthBytes);
                    recordLength -= 4;


                    //Convert the length bytes to int
                    measuredLength = GetBytesLength(lengthBytes, 0);

                    //record the name
                    byte[] fieldValue = binaryReader.ReadBytes(measuredLength);
                    resultData.AddRange(fieldValue);
                    recordLength -= measuredLength;
                    recordValue = ConvertBytesToString(fieldValue);


                    recieptInfo.Add(new KeyValuePair<string, string>(recordName, recordValue));
                }

                dataBlock = resultData.ToArray();

                //read the signature size
                lengthBytes = binaryReader.ReadBytes(4);

                //Convert the length bytes to int
                measuredLength = GetBytesLength(lengthBytes, 0);


                signatureBlock = binaryReader.ReadBytes(measuredLength);
            }
        }


        /// <summary>
        /// Returns an MD5 hash for the provided string (value). 
        /// </summary>
        /// <param name="value">The string to hash</param>
        /// <returns>An array of 16 bytes containing the hash value</returns>
        private byte[] GetHashValue(string value)
        {
            byte[] textBytes = System.Text.Encoding.ASCII.GetBytes(value);
            byte[] hash = new MD5CryptoServiceProvider().ComputeHash(textBytes);
            return hash;
        }

        /// <summary>
        /// Get the decoded body of a PEM block of the given type
        /// </summary>
        /// <returns></returns>
        private byte[] GetPem(string type, string pem)
        {
            var startTag = String.Format("-----BEGIN {0}-----\n", type);
            var endTag = String.Format("-----END {0}-----", type);

            int s = pem.IndexOf(startTag) + startTag.Length;
            int e = pem.IndexOf(endTag, s);

            string base64 = pem.Substring(s, e - s);

            return Convert.FromBase64String(base64);
        }

        /// <summary>
        /// Decode the RSA public key by outputting RSA Params 
        /// </summary>
        /// <param name="publickey"></param>
        /// <returns></returns>
        private object DecodeRSAPublicKey(byte[] publickey)
        {

            byte[] SeqOID = new byte[] { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };
            byte[] seqOid = new byte[15];

            MemoryStream memoryStream = new MemoryStream(publickey);
            BinaryReader binaryReader = new BinaryReader(memoryStream);
            byte bt = 0;
            ushort twobytes = 0;

            try
            {
                twobytes = binaryReader.ReadUInt16();
                if (twobytes == 0x8130)
                {
                    binaryReader.ReadByte();
                }
                else if (twobytes == 0x8230)
                {
                    binaryReader.ReadInt16();
                }
                else
                    return null;


                seqOid = binaryReader.ReadBytes(15);
                if (!CompareBytearrays(seqOid, SeqOID))
                    return null;

                twobytes = binaryReader.ReadUInt16();
                if (twobytes == 0x8103)
                {
                    binaryReader.ReadByte();
                }
                else if (twobytes == 0x8203)
                {
                    binaryReader.ReadInt16();
                }
                else
                    return null;


                bt = binaryReader.ReadByte();
                if (bt != 0x00)
                {
                    return null;
                }


                twobytes = binaryReader.ReadUInt16();
                if (twobytes == 0x8130)
                {
                    binaryReader.ReadByte();
                }
                else if (twobytes == 0x8230)
                {
                    binaryReader.ReadInt16();
                }
                else
                    return null;

                twobytes = binaryReader.ReadUInt16();
                byte lowbyte = 0x00;
                byte highbyte = 0x00;

                if (twobytes == 0x8102)
                {
                    lowbyte = binaryReader.ReadByte();

                }
                else if (twobytes == 0x8202)
                {
                    highbyte = binaryReader.ReadByte();
                    lowbyte = binaryReader.ReadByte();
                }
                else
                    return null;
                byte[] modint = { lowbyte, highbyte, 0x00, 0x00 };
                int modsize = BitConverter.ToInt32(modint, 0);

                byte firstbyte = binaryReader.ReadByte();
                binaryReader.BaseStream.Seek(-1, SeekOrigin.Current);

                if (firstbyte == 0x00)
                {
                    binaryReader.ReadByte();
                    modsize -= 1;
                }

                byte[] modulus = binaryReader.ReadBytes(modsize);

                if (binaryReader.ReadByte() != 0x02)
                {
                    return null;
                }
                int expbytes = (int)binaryReader.ReadByte();
                byte[] exponent = binaryReader.ReadBytes(expbytes);


                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                RSAParameters RSAKeyInfo = new RSAParameters();
                RSAKeyInfo.Modulus = modulus;
                RSAKeyInfo.Exponent = exponent;
                rsa.ImportParameters(RSAKeyInfo);

                return RSAKeyInfo;
            }
            catch (Exception)
            {
                LoggerService.Current.LogWarning(String.Format("Failed to Decode RSA public key"));
                return null;
            }
            finally
            {
                binaryReader.Close();
            }
        }


        private bool CompareBytearrays(byte[] a, byte[] b)
        {
            if (a.Length != b.Length)
                return false;
            int i = 0;
            foreach (byte c in a)
            {
                if (c != b[i])
                    return false;
                i++;
            }
            return true;
        }

        private string ConvertBytesToString(byte[] bytes)
        {
            System.Text.Encoding encoder = new UTF8Encoding();
            return encoder.GetString(bytes);
        }
    }
}
