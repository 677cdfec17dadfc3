/*
 * Sends a purchase receipt to a remote verification service and reports the outcome through a
 * callback. Verify checks that every receipt field is filled in, then serializes the fields plus
 * an SDK version as UTF-8 JSON. A coroutine posts this and polls the WWW request each frame under
 * a time limit. Transport failures become client errors (timeout or HTTP). A reply is parsed into
 * a VerificationResponse, and any status other than OK becomes a server error carrying the reply's
 * type and message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System.Text;
using BrataRen.Framework.SceneAttach;

namespace BrataRen.Framework.Verification
{
    public class AppStoreVerifier : IVerifier
    {
        private const string sdkVersion = "1.0.0";
        public static string apiUrl = "https://verification-service.example/ios";
        private const float timeout = 5.0f;

        private delegate void RequestHandler(bool isSuccessfull, string responseText, VerificationErrorType clientError);

        public void Verify(IReceipt receipt, VerificationHandler callback)
        {
            // This throws synchronously instead of calling back, so callers must catch
            // ArgumentException for receipts with any empty field.
            if (!IsReceiptValid(receipt))
            {
                throw new System.ArgumentException("[IapVerifier] Receipt is not valid");
            }

            Dictionary<string, string> formDictionary = GeneratePayload(receipt);
            // Added after the six receipt entries; GeneratePayload never uses this key, so Add
            // cannot hit a duplicate.
            formDictionary.Add("sdkVersion", sdkVersion);
            byte[] payload = EncodePayload(formDictionary);

            // The callback runs later from the attached coroutine, not before Verify returns; a
            // null callback is allowed and just discards the result.
            SceneAttachment.AttachCoroutine(PostRequest(apiUrl, payload, (bool isSuccessfull, string responseText, VerificationErrorType clientError) =>
            {
                if (!isSuccessfull)
                {
                    VerificationError clientFailureError = GenerateClientError(clientError);
                    if (callback != null)
                    {
                        callback(false, clientFailureError);
                    }
                    return;
                }

                VerificationResponse response = ParseResponse(responseText);
                if (response.status == VerificationStatus.Ok)
                {
                    if (callback != null)
                    {
                        callback(true, null);
                    }
                    return;
                }
                VerificationError serverFailureError = GenerateServerError(response);
                if (callback != null)
                {
                    callback(false, serverFailureError);
                }
                return;
            }));
        }

        private bool IsReceiptValid(IReceipt receipt)
        {
            // True only when all six fields are non-null and non-empty; one missing field, such as
            // an empty userId, rejects the receipt.
            return !(string.IsNullOrEmpty(receipt.appId) || string.IsNullOrEmpty(receipt.appVersion) ||
                string.IsNullOrEmpty(receipt.bundleId) || string.IsNullOrEmpty(receipt.productId) ||
                string.IsNullOrEmpty(receipt.receipt) || string.IsNullOrEmpty(receipt.userId));
        }

        private Dictionary<string, string> GeneratePayload(IReceipt receipt)
        {
            var payloadDictionary = new Dictionary<string, string>
            {
                { "appId", receipt.appId },
                { "userId", receipt.userId },
                { "receipt", receipt.receipt },
                { "bundleId", receipt.bundleId },
                { "productId", receipt.productId },
                { "appVersion", receipt.appVersion }
            };
            return payloadDictionary;
        }

        private byte[] EncodePayload(Dictionary<string, string> payloadDictionary)
        {
            string serializedPayload = JsonConvert.SerializeObject(payloadDictionary);
            var payload = Encoding.UTF8.GetBytes(serializedPayload);

            return payload;
        }

        private IEnumerator PostRequest(string url, byte[] payload, RequestHandler callback)
        {
            var www = new WWW(url, payload);
            float timeElapsed = 0f;
            // This sums unscaled frame time, so the limit counts real seconds even when
            // Time.timeScale is 0; at 30 frames per second it gives up after about 150 frames.
            while (!www.isDone && timeElapsed < timeout)
            {
                timeElapsed += Time.unscaledDeltaTime;
                yield return null;
            }

            // A request still running after the limit reports Timeout, and one that ended with an
            // error inside the limit reports Http; a successful reply's text is passed on
            // unparsed.
            if (!www.isDone || www.error != null)
            {
                VerificationErrorType clientError = timeElapsed >= timeout ? VerificationErrorType.Timeout : VerificationErrorType.Http;
                if (callback != null)
                {
                    callback(false, null, clientError);
                }
            }
            else if (callback != null)
            {
                callback(true, www.text, VerificationErrorType.None);
            }
        }
        private VerificationError GenerateClientError(VerificationErrorType clientError)
        {
            switch (clientError)
            {
                case VerificationErrorType.Timeout:
                    return new VerificationError(clientError, "[IapVerifier] The request has timed out");

                case VerificationErrorType.Http:
                    return new VerificationError(clientError, "[IapVerifier] There was an error in WWW");

                // Covers None and any other value, reporting Unknown.
                default:
                    return new VerificationError(VerificationErrorType.Unknown, "[IapVerifier] An unknown happened in client sdk");

            }
        }

        private VerificationError GenerateServerError(VerificationResponse response)
        {
            return new VerificationError(response.type, response.message);
        }

        private VerificationResponse ParseResponse(string responseText)
        {
            try
            {
                VerificationResponse response = JsonConvert.DeserializeObject<VerificationResponse>(responseText);
                // An error status without a recognised error type is treated like malformed JSON;
                // a null deserialization result also lands in the catch when status is read.
                if (response.status == VerificationStatus.Error && response.type == VerificationErrorType.None)
                {
                    throw new System.ArgumentException();
                }
                return response;
            }
            catch (System.Exception)
            {
                // Every parse failure becomes an Unknown error whose message includes the raw
                // reply, so the caller still gets a server-style error.
                return new VerificationResponse(VerificationStatus.Error, VerificationErrorType.Unknown, "[IapVerifier] Invalid json: " + responseText);
            }
        }
    }
}
