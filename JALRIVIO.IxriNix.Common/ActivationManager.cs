/*
 * Decides whether the app is licensed and, if it is not, enforces a daily quota of free images. At
 * construction it reads the stored license record and public key from disk. It then checks the
 * key, the receipt signature, and the receipt's device and bundle fields against this machine's
 * processor ID. If any check fails, it hooks the photo manager's events: images found during a
 * preflight are counted against the remaining quota, processed images reduce it, and a timer
 * refills it at midnight. ProcessActivation runs a background thread that fetches the server's
 * public key, requests and verifies a signed receipt, saves both, and reports through the caller's
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Net;
using System.IO;
using JALRIVIO.IxriNix.Common.Entities;
using JALRIVIO.IxriNix.Common.Utils;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Management;
using JALRIVIO.IxriNix.Common;
using JALRIVIO.IxriNix.Common.Entities;
using System.Collections.Concurrent;

namespace JALRIVIO.IxriNix.Common
{
    /// <summary>
    /// Singleton reached through Current; the private constructor does all loading and validation.
    /// </summary>
    public class ActivationManager
    {
        /// <summary>
        /// Value that ResetDailyLimit writes into both the property and the saved state on every
        /// refill.
        /// </summary>
        public const int FreeDailyLimit = 20;

        /// <summary>
        /// Built during type initialization, so the first use of the class reads files and may
        /// query WMI for the processor ID.
        /// </summary>
        private static readonly ActivationManager _instance = new ActivationManager();
        private ActivationProvider _activationProvider = new ActivationProvider();
        /// <summary>
        /// License record, filled from the license file or ActivationInfo.Default. During
        /// activation, GetPostData and HandleRecieptResponse change it in memory before it is
        /// saved.
        /// </summary>
        private ActivationInfo _activationInfo;
        /// <summary>
        /// Public key, either loaded by LoadActivationKey or rebuilt from the server's key text
        /// after a receipt passes validation.
        /// </summary>
        private ActivationPublicKey _activationKey;

        private string _getKeyUri = ServerInfo.getIxriNixUrl("https","/app_services/winapp/receipt/public_key");
        /// <summary>
        /// Built with an empty query, so the URL ends in "?" and GetPostData appends its
        /// "deviceId=...&amp;bundleId=...&amp;activationCode=..." text directly.
        /// </summary>
        private string _getRecieptUri = ServerInfo.getIxriNixUrl ("https", "/app_services/winapp/receipt", "");
        /// <summary>
        /// Sent to the server with the activation code, and passed as the expected bundle to
        /// ValidateRecieptData.
        /// </summary>
        private string BundleId = "com.jalrivio.IxriNix-retail";
        /// <summary>
        /// Holds the thread started by the most recent ProcessActivation call; StartProcess's
        /// finally block reads it.
        /// </summary>
        private Thread _licenseProcessThread;

        private IPhotoManager _photoManager = DIC.Resolve<IPhotoManager>();

        /// <summary>
        /// Number of ImageFound events since the last PreflightStarted; OnImageFound compares it
        /// with RemindedDailyLimit.
        /// </summary>
        private long _foundImages;
        /// <summary>
        /// Created only when the constructor finds no valid activation; OnActivated disposes it.
        /// </summary>
        Timer _refillTimer;

        /// <summary>
        /// Free images left today, copied into ApplicationStateManager.CurrentState.RemindFreeCount
        /// and saved on every change. It is loaded from state only when not activated; otherwise it
        /// keeps its default of 0.
        /// </summary>
        public int RemindedDailyLimit { get; private set; }

        /// <summary>
        /// Raised from OnActivated on the license processing thread, before the activation callback
        /// runs.
        /// </summary>
        public event Action Activated;
        /// <summary>
        /// Carries the new remaining count. It can be raised from the photo manager's
        /// ImageProcessed event, from ResetDailyLimit in the constructor, or from the timer's
        /// thread-pool thread.
        /// </summary>
        public event Action<int> DailyLimitChanged;
        /// <summary>
        /// Raised when a preflight reports more images than the quota has left, right after
        /// StopProcessing is called.
        /// </summary>
        public event Action DailyLimitReached;

        public static ActivationManager Current
        {
            get { return _instance; }
        }

        /// <summary>
        /// Runs four checks in order and stops at the first failure: the key file loads,
        /// ValidatePublicKey accepts the key, the stored receipt's signature verifies with the key
        /// converted to RSA parameters, and the receipt's device and bundle IDs match the expected
        /// bundle and this machine's processor ID. Each failure, including any exception, returns
        /// the same "Invalid Validation" result. Only full success returns an empty title and
        /// message.
        /// </summary>
        private ActivationResult ValidateActivation()
        {
            try
            {
                if (!LoadActivationKey())
                {
                    return new ActivationResult("Invalid Validation", "The validation failed", false);
                }

                if (!_activationProvider.ValidatePublicKey(_activationKey))
                {
                    return new ActivationResult("Invalid Validation", "The validation failed", false);
                }

                // The converter's result is cast; if it is not an RSAParameters value, the cast
                // throws and the catch below reports failure.
                RSAParameters rsaKey = (RSAParameters)_activationProvider.ConvertDataToRsaFormat(_activationKey.Key);

                if (!_activationProvider.ValidateSignature(_activationInfo.DataInfoReciept, _activationInfo.SignatureReciept, rsaKey))
                {
                    return new ActivationResult("Invalid Validation", "The validation failed", false);
                }

                if (!_activationProvider.ValidateRecieptData(_activationInfo.DeviceId,
                           _activationInfo.BundleId
                          ,BundleId
                          ,GetCPUID()))
                {
                    return new ActivationResult("Invalid Validation", "The validation failed", false);
                }

                return new ActivationResult("", "", true);
            }
            catch
            {
                LoggerService.Current.LogWarning(String.Format("Failed to validate activation"));

                return new ActivationResult("Invalid Validation", "The validation failed", false);
            }
        }

        /// <summary>
        /// Assigned only in the constructor. A successful ProcessActivation sets
        /// _activationInfo.IsActivated and raises Activated, but does not change this property.
        /// </summary>
        public bool IsActivated { get; private set; }

        /// <summary>
        /// Full validation runs only if the license file loaded. When the app is not activated, the
        /// quota is refilled first if a new day has begun since the last reset. Then the midnight
        /// timer starts, the remaining count is read from state, and the photo manager handlers are
        /// attached.
        /// </summary>
        private ActivationManager()
        {
            bool loadSucceed = LoadActivationInfo();
            if (loadSucceed)
            {
                ActivationResult res = ValidateActivation();
                if (!res.ProcessSucceed)
                {
                    LoggerService.Current.LogError(String.Format("Failed to validate activation. Message: [{0}]", res.ErrorMessage));
                    IsActivated = false;
                }
                else
                {
                    IsActivated = true;
                }
            }
            else
            {
                IsActivated = false;
            }

            if (!IsActivated)
            {
                // Compares the start of today with the full stored timestamp. If the last reset
                // was yesterday at 15:00 and it is now 09:00, today 00:00 is later, so the quota
                // is refilled. If the last reset was today at 00:00:01, no refill happens.
                if (DateTime.Now.Date > ApplicationStateManager.CurrentState.LastTimeLimitReset)
                {
                    ResetDailyLimit();
                }

                SetResetTimer();

                // Both paths read the count from state, because ResetDailyLimit writes its value
                // there before this line.
                RemindedDailyLimit = ApplicationStateManager.CurrentState.RemindFreeCount;

                _photoManager.PreflightStarted += OnPreflightStarted;
                _photoManager.ImageFound += OnImageFound;
                _photoManager.ImageProcessed += OnImageProcessed;
            }
        }

        /// <summary>
        /// Detaches the three quota handlers and stops the refill timer so an activated app no
        /// longer counts images. It then notifies Activated subscribers. CallToCallback calls it
        /// only for a successful result.
        /// </summary>
        private void OnActivated()
        {
            _photoManager.PreflightStarted -= OnPreflightStarted;
            _photoManager.ImageFound -= OnImageFound;
            _photoManager.ImageProcessed -= OnImageProcessed;

            _refillTimer.Dispose();

            if (Activated != null)
            {
                Activated();
            }
        }

        /// <summary>
        /// Restarts the count so each preflight is compared with the quota on its own.
        /// </summary>
        private void OnPreflightStarted()
        {
            _foundImages = 0;
        }

        /// <summary>
        /// Only a nonzero second argument uses up quota. Each such event decrements the remaining
        /// count, saves it, and reports the new value.
        /// </summary>
        private void OnImageProcessed(double arg1, long arg2, byte[] arg3)
        {
            if (arg2 != 0)
            {
                RemindedDailyLimit--;

                ApplicationStateManager.CurrentState.RemindFreeCount = RemindedDailyLimit;
                // Saved after every decrement so a restart continues from the same remaining
                // count.
                ApplicationStateManager.Save();

                if (DailyLimitChanged != null)
                {
                    DailyLimitChanged(RemindedDailyLimit);
                }
            }
        }

        /// <summary>
        /// The first refill fires at the next local midnight and then every 24 hours. For example,
        /// at 22:30 the due time is 1 h 30 min.
        /// </summary>
        private void SetResetTimer()
        {
            _refillTimer = new Timer((arg) => { ResetDailyLimit(); });

            DateTime now = DateTime.Now;
            // AddDays(1).Date gives 00:00 of the next calendar day.
            DateTime midnight = now.AddDays(1).Date;
            TimeSpan ts = midnight - now;

            _refillTimer.Change(ts, TimeSpan.FromDays(1));
        }

        /// <summary>
        /// Sets both the property and the saved count to FreeDailyLimit, records the current time
        /// as the last reset, saves, and reports the new count. It runs from the constructor and on
        /// the timer thread.
        /// </summary>
        private void ResetDailyLimit()
        {
            RemindedDailyLimit = ApplicationStateManager.CurrentState.RemindFreeCount = FreeDailyLimit;
            ApplicationStateManager.CurrentState.LastTimeLimitReset = DateTime.Now;
            ApplicationStateManager.Save();

            if (DailyLimitChanged != null)
            {
                DailyLimitChanged(RemindedDailyLimit);
            }
        }

        /// <summary>
        /// With 3 images left, the fourth ImageFound of a preflight makes the count 4, which is
        /// greater than 3, so processing stops.
        /// </summary>
        private void OnImageFound()
        {
            _foundImages++;

            if (_foundImages > RemindedDailyLimit)
            {
                _photoManager.StopProcessing();
                if (DailyLimitReached != null)
                {
                    DailyLimitReached();
                }
            }
        }

        /// <summary>
        /// Returns at once and runs the activation on a background thread, which does not keep the
        /// process alive. The callback is invoked on that thread, so UI callers must marshal back
        /// themselves.
        /// </summary>
        public void ProcessActivation(string activationCode, Action<ActivationResult> callback)
        {
            _licenseProcessThread = new Thread((Param) =>
                {
                    StartProcess(activationCode, callback);
                });
            _licenseProcessThread.Name = "License Processing Thread";
            _licenseProcessThread.IsBackground = true;
            _licenseProcessThread.Start();
        }

        /// <summary>
        /// Makes two GET requests in sequence: the public key, then the receipt. If the key
        /// response is not OK, the callback receives a failure with an empty title and message.
        /// HttpWebRequest reports HTTP error statuses by throwing WebException, so the server's
        /// error body is handled in that catch.
        /// </summary>
        private void StartProcess(string activationCode, Action<ActivationResult> callback)
        {
            //Activation start - Get public key.
            try
            {
                RSAParameters rsaKey = new RSAParameters();

                HttpWebRequest optionsWebRequest = GetRequest(_getKeyUri, "GET");
                HttpWebResponse publicKeyRes = (HttpWebResponse)optionsWebRequest.GetResponse();
                string publicKey;

                ActivationResult processResult = HandlePublicKeyResponse(publicKeyRes, out rsaKey, out publicKey);

                if (!processResult.ProcessSucceed)
                {
                    CallToCallback(callback, processResult);
                    return;
                }

                // Also writes the hashed device ID and the bundle into _activationInfo, and
                // returns the full receipt URL.
                string data = GetPostData(activationCode);

                //Activation start-Get reciept.
                HttpWebRequest sentDataRequest = GetRequest(data, "GET");

                HttpWebResponse recieptRes = (HttpWebResponse)sentDataRequest.GetResponse();
                processResult = HandleRecieptResponse(recieptRes, rsaKey, publicKey);

                CallToCallback(callback, processResult);
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (WebException wex)
            {
                // Response is null when no HTTP reply arrived, for example on a connection
                // failure; that case gets the server-not-available result below.
                HttpWebResponse response = wex.Response as HttpWebResponse;
                LoggerService.Current.LogError(String.Format("Failed to perform activation. Exception message: {0}", wex.ToString()));
                if (response != null)
                {
                    try
                    {
                        using (Stream errRecieptStream = response.GetResponseStream())
                        {
                            LoggerService.Current.LogError(String.Format("Got stream of length: {0}", response.ContentLength));
                            List<KeyValuePair<string, string>> errorData = _activationProvider.ParseErrorDataResult(errRecieptStream);

                            string errorTitle;
                            string errorMessage;
                            GetErrorResult(errorData, out errorTitle, out errorMessage);
                            
                            CallToCallback(callback, new ActivationResult(errorTitle
                                                                          , errorMessage
                                                                          , false));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reached when the error body cannot be read or parsed. This includes a
                        // missing or non-numeric error_code, because GetErrorResult's int.Parse
                        // throws; the user then sees the server-not-available message.
                        LoggerService.Current.LogError(String.Format("Failed to get response from activation. Exception message: {0}", ex.ToString()));
                        CallToCallback(callback, new ActivationResult(ActivationMessages.ActivationServerErrorTitle //"Server Not Available"
                                                                      , ActivationMessages.ActivationError //"Could not activate IxriNix because the activation server is not available, please make sure you are connected to the internet and try again"
                                                                      , false));
                    }
                }
                else
                {
                    CallToCallback(callback, new ActivationResult(ActivationMessages.ActivationServerErrorTitle //"Server Not Available"
                                                                      , ActivationMessages.ActivationError //"Could not activate IxriNix because the activation server is not available, please make sure you are connected to the internet and try again"
                                                                      , false));
                }
            }
            catch (Exception)
            {
                // Other exceptions are logged and rethrown, and the callback is never called.
                LoggerService.Current.LogWarning(String.Format("Web exception.Failed to perform activation"));
                throw;
            }
            finally
            {
                _licenseProcessThread.Abort();
            }
        }

        /// <summary>
        /// On success OnActivated runs first, so Activated subscribers fire before the caller's
        /// callback.
        /// </summary>
        private void CallToCallback(Action<ActivationResult> callback, ActivationResult result)
        {
            if (result.ProcessSucceed)
            {
                OnActivated();
            }

            callback(result);
        }

        /// <summary>
        /// Every server error uses the invalid-code title. Code 1001 means an unknown code, 1002 a
        /// code already used, and any other code appends the server's error_message to a generic
        /// prefix. For example, code 1003 with message "x" yields the prefix followed by "x"; a
        /// missing message leaves just the prefix.
        /// </summary>
        private void GetErrorResult(List<KeyValuePair<string, string>> errorResult, out string errorTitle, out string errorMessage)
        {
            errorTitle = string.Empty;
            errorMessage = string.Empty;
            
            // List.Find returns a default pair with null Key and Value when no entry matches.
            KeyValuePair<string, string> errCode = errorResult.Find((KeyValuePair<string, string> err) =>
            {
                return err.Key == "error_code";
            });

            int code = int.Parse(errCode.Value);

            KeyValuePair<string, string> errMessage = errorResult.Find((KeyValuePair<string, string> err) =>
            {
                return err.Key == "error_message";
            });

            switch (code)
            {
                case 1001:
                    errorTitle = ActivationMessages.InvalidActivationCodeTitle; //"Invalid Activation Code"
                    errorMessage = ActivationMessages.InvalidActivationCode; // "The activation code you have entered is not a valid IxriNix activation code, please make sure to enter it exactly as it was given to you";
                    break;
                case 1002:
                    errorTitle = ActivationMessages.InvalidActivationCodeTitle; //"Invalid Activation Code"
                    errorMessage = ActivationMessages.ActivationCodeBeenUsed; //"The activation code you have entered has already been used to activate another copy of IxriNix";
                    break;
                default:
                    errorTitle = ActivationMessages.InvalidActivationCodeTitle; //"Invalid Activation Code"
                    errorMessage = ActivationMessages.ActivatingErrorCode + errMessage.Value; //"Could not activate IxriNix because of the following eror: " + errMessage.Value;
                    break;
            }
        }

        /// <summary>
        /// On an OK response, the receipt is parsed into a field list, data bytes and a signature.
        /// These are stored in _activationInfo before the signature is checked with the key fetched
        /// in this run. The receipt's DeviceId and BundleId then replace the record's values and
        /// are validated against the expected bundle and the current processor ID. Only then are
        /// the key and record saved. Every failure returns the same invalid-receipt title and
        /// message.
        /// </summary>
        private ActivationResult HandleRecieptResponse(HttpWebResponse recieptRes, RSAParameters rsaKey, string publicKey)
        {
            string errTitle = string.Empty;
            string errMessage = string.Empty;
            bool result = true;

            if (IsResponseOk(recieptRes))
            {
                List<KeyValuePair<string, string>> recieptInfo;
                byte[] dataReciept;
                byte[] rsaSignature;

                using (Stream recieptStream = recieptRes.GetResponseStream())
                {
                    _activationProvider.ParseRecieptDataResult(recieptStream, out recieptInfo, out dataReciept, out rsaSignature);
                }

                _activationInfo.DataInfoReciept = dataReciept;
                _activationInfo.SignatureReciept = rsaSignature;

                bool isSignatureValid = _activationProvider.ValidateSignature(_activationInfo.DataInfoReciept, _activationInfo.SignatureReciept, rsaKey);

                if (isSignatureValid)
                {
                    string currentCpuId;
                    SetRecieptData(out currentCpuId, recieptInfo);

                    bool isReceiptValid = _activationProvider.ValidateRecieptData(_activationInfo.DeviceId,
                                                                                 _activationInfo.BundleId
                                                                                , BundleId
                                                                                , currentCpuId);

                    if (isReceiptValid)
                    {
                        _activationKey = new ActivationPublicKey();
                        _activationKey.Key = publicKey;
                        // The string hash of the key text; SaveActivationKey writes it next to the
                        // key.
                        _activationKey.HashCodeKey = publicKey.GetHashCode();

                        _activationInfo.IsActivated = true;

                        // The key file is written before the license file. Both save methods
                        // ignore I/O errors, so the result stays true even if a write fails.
                        SaveActivationKey();
                        SaveActivationInfo();
                        result = true;
                    }
                    else
                    {
                        errTitle = ActivationMessages.InvalidRecieptTitle; //"Invalid Reciept";
                        errMessage = ActivationMessages.InvalidReciept; //"The reciept is invalid";
                        result = false;
                    }
                }
                else
                {
                    errTitle = ActivationMessages.InvalidRecieptTitle;//"Invalid Reciept";
                    errMessage = ActivationMessages.InvalidReciept; //"The reciept is invalid";
                    result = false;
                }
            }
            else
            {
                errTitle = ActivationMessages.InvalidRecieptTitle;//"Invalid Reciept";
                errMessage = ActivationMessages.InvalidReciept; //"The reciept is invalid";
                result = false;
            }

            return new ActivationResult(errTitle, errMessage, result);
        }

        /// <summary>
        /// Reads the whole response body as the key text and converts it to RSA parameters. A
        /// non-OK status returns failure with default outputs.
        /// </summary>
        private ActivationResult HandlePublicKeyResponse(HttpWebResponse publicKeyRes, out RSAParameters rsaKey, out string publicKey)
        {
            if (IsResponseOk(publicKeyRes))
            {
                using (StreamReader reader = new StreamReader(publicKeyRes.GetResponseStream()))
                {
                    publicKey = reader.ReadToEnd();

                    rsaKey = (RSAParameters)_activationProvider.ConvertDataToRsaFormat(publicKey);
                }

                if (publicKeyRes != null)
                {
                    publicKeyRes.GetResponseStream().Close();
                }

                return new ActivationResult("", "", true);
            }
            else
            {
                publicKey = null;
                rsaKey = new RSAParameters();
                return new ActivationResult("", "", false);
            }
        }

        /// <summary>
        /// Returns the current processor ID through the out parameter. It overwrites the record's
        /// DeviceId and BundleId with the receipt's values; a missing field gives a null value.
        /// </summary>
        private void SetRecieptData(out string currentCpuId, List<KeyValuePair<string, string>> recieptInfo)
        {
            currentCpuId = GetCPUID();

            KeyValuePair<string, string> deviceId = recieptInfo.Find((KeyValuePair<string, string> kvp) =>
            {
                return kvp.Key.Equals("DeviceId");
            });

            KeyValuePair<string, string> bundleId = recieptInfo.Find((KeyValuePair<string, string> kvp) =>
            {
                return kvp.Key.Equals("BundleId");
            });

            _activationInfo.DeviceId = deviceId.Value;
            _activationInfo.BundleId = bundleId.Value;
        }

        /// <summary>
        /// Only status 200 counts as OK; any other status, even another 2xx, fails.
        /// </summary>
        private bool IsResponseOk(HttpWebResponse response)
        {
            return response.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// The device ID sent is the decimal text of the hash code of the processor ID string, not
        /// the ID itself. A hash of -12345 is sent as "-12345".
        /// </summary>
        private string GetPostData(string activationCode)
        {
            string cpu = GetCPUID();
            int cpuIDHashCode = cpu.GetHashCode();
            string cpuId = Convert.ToString(cpuIDHashCode);

            _activationInfo.DeviceId = cpuId;
            _activationInfo.BundleId = BundleId;

            string query = String.Format("deviceId={0}&bundleId={1}&activationCode={2}"
                               , cpuId
                               , BundleId
                               , activationCode);

            string requestData = _getRecieptUri + query;

            return requestData;
        }

        /// <summary>
        /// Sets only the method; timeouts and headers keep their defaults.
        /// </summary>
        private HttpWebRequest GetRequest(string uri, string method)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            
            request.Method = method;

            return request;
        }

        /// <summary>
        /// File layout: IsActivated as a bool; DeviceId and BundleId as BinaryReader
        /// length-prefixed strings; then an Int32 length and that many bytes for the receipt data,
        /// and the same for the signature. This matches SaveActivationInfo. A missing file or any
        /// read error loads ActivationInfo.Default and returns false.
        /// </summary>
        private bool LoadActivationInfo()
        {
            string path = FilesInfo.GetFilePath(SavedFiles.Activation);

            if (!File.Exists(path))
            {
                _activationInfo = ActivationInfo.Default;
                return false;
            }

            try
            {
                using (FileStream reader = File.Open(path, FileMode.Open))
                using (BinaryReader bReader = new BinaryReader(reader))
                {
                    _activationInfo = new ActivationInfo();
                    _activationInfo.IsActivated = bReader.ReadBoolean();
                    _activationInfo.DeviceId = bReader.ReadString();
                    _activationInfo.BundleId = bReader.ReadString();

                    int byteArraySize = bReader.ReadInt32();
                    // ReadBytes returns fewer bytes instead of throwing when the file ends early.
                    _activationInfo.DataInfoReciept = bReader.ReadBytes(byteArraySize);

                    byteArraySize = bReader.ReadInt32();
                    _activationInfo.SignatureReciept = bReader.ReadBytes(byteArraySize);

                    return true;
                }
            }
            catch
            {
                _activationInfo = ActivationInfo.Default;
                return false;
            }

        }

        /// <summary>
        /// Reads the key text and then an Int32 hash, in the order SaveActivationKey writes them. A
        /// missing file makes File.Open throw, which returns false; on a later read error,
        /// _activationKey may be left partly filled.
        /// </summary>
        private bool LoadActivationKey()
        {
            try
            {
                string path = FilesInfo.GetFilePath(SavedFiles.ActivationKey);

                using (FileStream reader = File.Open(path, FileMode.Open))
                using (BinaryReader bReader = new BinaryReader(reader))
                {
                    _activationKey = new ActivationPublicKey();
                    _activationKey.Key = bReader.ReadString();
                    _activationKey.HashCodeKey = bReader.ReadInt32();

                    return true;
                }

            }
            catch
            {
                return false;
            }
        }

        private void SaveActivationKey()
        {
            try
            {
                string path = FilesInfo.GetFilePath(SavedFiles.ActivationKey);

                // FileMode.Create replaces any existing key file.
                using (FileStream writer = File.Open(path, FileMode.Create))
                {
                    BinaryWriter bWriter = new BinaryWriter(writer);

                    bWriter.Write(_activationKey.Key);
                    bWriter.Write(_activationKey.HashCodeKey);
                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// Writes the fields in the layout LoadActivationInfo reads; Count() on each array gives
        /// its length prefix. Errors are ignored.
        /// </summary>
        private void SaveActivationInfo()
        {
            try
            {
                string path = FilesInfo.GetFilePath(SavedFiles.Activation);

                using (FileStream writer = File.Open(path, FileMode.Create))
                {
                    BinaryWriter bWriter = new BinaryWriter(writer);
                    bWriter.Write(_activationInfo.IsActivated);
                    bWriter.Write(_activationInfo.DeviceId);
                    bWriter.Write(_activationInfo.BundleId);

                    int byteArraySize = _activationInfo.DataInfoReciept.Count();
                    bWriter.Write(byteArraySize);
                    bWriter.Write(_activationInfo.DataInfoReciept);

                    byteArraySize = _activationInfo.SignatureReciept.Count();
                    bWriter.Write(byteArraySize);
                    bWriter.Write(_activationInfo.SignatureReciept);

                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// Queries WMI for ProcessorID on every Win32_Processor instance. With several processors,
        /// the last value wins. No instances, or an exception before any value is read, yields an
        /// empty string.
        /// </summary>
        private string GetCPUID()
        {
            string cpuInfo = "";
            try
            {
                //Create an management object searcher using the win32_processor class.
                //This class provides all the functions required for accessing the processor information.
                ManagementObjectSearcher mgmtObjSearcher = new ManagementObjectSearcher("Select ProcessorID From Win32_processor");
                ManagementObjectCollection mgmtObjCollection = mgmtObjSearcher.Get();
                foreach (ManagementObject managementObj in mgmtObjCollection)
                {
                    cpuInfo = managementObj["ProcessorID"].ToString();
                }
                return cpuInfo;
            }
            catch (Exception)
            {
                return cpuInfo;
            }
        }
    }
}
