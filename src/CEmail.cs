/*
 * Sends a confirmation message to a registered address: it downloads localized template pieces
 * from the project server, joins them, and POSTs them as JSON with an encrypted, time-based token
 * to the email alerts server. init must run first, because it sets the dashboard and the base URL.
 * sendConfirmation stores the address and starts a worker thread that clears the shared text
 * fields and starts asynchronous downloads. Each completion stores its text in the field named by
 * its tag, and whichever completion finds every needed piece present fills in the placeholders and
 * calls send. Download or send failures show the email_failed light box.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Xml.Serialization;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace DorsaLia
{
    public class CEmail
    {
        /// <summary>
        /// Source of helpers, culture, server URLs, localized text and the alerts light box. It is
        /// null until init runs.
        /// </summary>
        private Dashboard m_dashboard;

        private const string m_subject_htm = "subject.html";
        private const string m_confirmation_htm = "confirmation.html";
        private const string m_disclaimer_htm = "disclaimer.html";
        private const string m_confirmation_txt = "confirmation.txt";
        private const string m_unsubscribe_htm = "unsubscribe.html";

        private const string EMAIL_ALERTS_URL = "email_alerts/";

        private const string m_email_server_token = "EMAIL_SERVER_TOKEN_PLACEHOLDER";

        /// <summary>
        /// Template whose tags send replaces. send works on a local copy, so this stays intact for
        /// the next message.
        /// </summary>
        private string m_json_message = "{\"To\":\"<address/>\",\"Subject\":\"<subject/>\",\"Body\":\"<body/>\",\"Token\":\"<token/>\"}";
        private const string m_subject_tag = "subject";
        private const string m_body_tag = "body";

        private string m_output_folder;
        private string m_project_url;

        /// <summary>
        /// An empty string here means "not downloaded yet". The completion handler treats a piece
        /// as present only when it is non-empty.
        /// </summary>
        private string m_subject = "";
        private string m_body = "";
        private string m_email_reg;
        private string m_disclaimer = "";
        /// <summary>
        /// Set for each confirmation by sendConfirmationThread. It picks the template set and the
        /// rule for when the message is complete.
        /// </summary>
        private bool m_is_email_phone;


        public void init(Dashboard mainForm)
        {
            m_dashboard = mainForm;

            m_output_folder = m_dashboard.getRegHelperInstance().GetOutputDirectory();

            m_project_url = m_dashboard.getCodeHelperInstance().getServerURL()
                + m_dashboard.m_server_folder + EMAIL_ALERTS_URL;
        }

        [DataContract]
        public class Email
        {
            [DataMember]
            internal string To;
            [DataMember]
            internal string Body;
        }

        /// <summary>
        /// Returns true once the download has started, not when it has finished. The text arrives
        /// later in downloadStringCompleted, with userToken as its UserState.
        /// </summary>
        private bool downloadString(string strURL, mDownloadString userToken)
        {
            webClient = new System.Net.WebClient();
            try
            {
                webClient.DownloadStringCompleted +=
                     new DownloadStringCompletedEventHandler(downloadStringCompleted);
                webClient.DownloadStringAsync(new Uri(strURL), userToken);
            }
            catch (Exception ex)
            {
                m_dashboard.getDebugPrintInstance().print("downloadString: Exception: " + ex.Message);
                return false;
            }
            return true;
        }

        private String getUnsubscribe()
        {
            string file_prefix = m_dashboard.getCurrentCulture();
            // Points to the unsubscribe page in the current culture's folder under the project
            // URL.
            return m_project_url + file_prefix + "/" + m_unsubscribe_htm;
        }

        private String getUnsubscribeForText()
        {
            string culture = m_dashboard.getCurrentCulture().ToLower();
            // Drops the first three characters of the lowercased culture. For example, "en-us"
            // becomes "us", so the link is m_server_url + "us.htm".
            return m_dashboard.m_server_url + culture.Substring(3, culture.Length - 3) + ".htm";
        }


        private WebClient webClient;
        /// <summary>
        /// Tags each download so the completion handler knows which field receives the text.
        /// </summary>
        public enum mDownloadString { subject, disclaimer, confirmation };

        /// <summary>
        /// The downloads complete independently and all write the same fields. Synchronized makes
        /// each completion check and update them one at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void downloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                m_dashboard.getDebugPrintInstance().print("downloadStringCompleted: Exception: " + e.Error.Message);
                m_dashboard.getEmailAlertsInstance().showLightBox(CEmailAlerts.mStatus.email_failed);
                return;
            }
            // UserState is the tag passed to DownloadStringAsync.
            if (mDownloadString.confirmation == (mDownloadString)e.UserState)
            {
                m_body = e.Result;
            }
            else if ((mDownloadString)e.UserState == mDownloadString.subject)
            {
                m_subject = e.Result;
            }
            else if (mDownloadString.disclaimer == (mDownloadString)e.UserState)
            {
                m_disclaimer = e.Result;
            }

            // Phone-style addresses need only the text body. The subject comes from the localized
            // "text_hello" instead of a download.
            if (m_is_email_phone)
            {
                if (m_body != String.Empty)
                {
                    m_subject = m_dashboard.getText("text_hello");
                    m_body = m_body.Replace("<PARAM_1/>", getUnsubscribeForText());
                    send();
                }
            }
            else
            {
                if (m_body != String.Empty
                    && m_subject != String.Empty
                    && m_disclaimer != String.Empty)
                {
                    // The unsubscribe link goes into the disclaimer before the disclaimer is
                    // inserted into the body.
                    m_disclaimer = m_disclaimer.Replace("<UNSUBSCRIBE/>", getUnsubscribe());
                    m_body = m_body.Replace("<DISCLAIMER/>", m_disclaimer);
                    send();
                }
            }
        }

        private void send()
        {
            // An empty server URL skips the request and leads straight to the failure light box.
            string url = m_dashboard.getEmailAlertsServerUrl();
            string json_notation = m_json_message;

            if (m_subject != String.Empty
                && m_body != String.Empty
                && url != string.Empty)
            {
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    request.ContentType = "application/json";
                    request.Method = "POST";

                    using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                    {
                        // The address is inserted as given. The subject and body pass through
                        // jsonText, because the downloaded HTML can hold quotes and line breaks.
                        json_notation = json_notation.Replace("<address/>", m_email_reg);
                        json_notation = json_notation.Replace("<subject/>", jsonText(m_subject));
                        json_notation = json_notation.Replace("<body/>", jsonText(m_body));
                        // A fresh token is generated for each message, and it changes with the
                        // current time.
                        json_notation = json_notation.Replace("<token/>", generateToken());

                        streamWriter.Write(json_notation);
                        streamWriter.Flush();
                        streamWriter.Close();

                        var httpResponse = (HttpWebResponse)request.GetResponse();
                        // Closed at once, or the connection stays taken and later requests to the
                        // server wait for it.
                        httpResponse.Close();
                        // StatusCode can still be read after Close.
                        if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            return;
                        }
                    }

                }
                catch (Exception)
                {
                }
            }

            // Reached when a field is empty, when the request throws, or when the status is
            // anything other than OK.
            m_dashboard.getEmailAlertsInstance().showLightBox(CEmailAlerts.mStatus.email_failed);
        }

        /// <summary>
        /// The text as it stands between the quotes of a JSON string, so quotes, backslashes and line
        /// breaks in the downloaded HTML keep the message valid.
        /// </summary>
        private static string jsonText(string text)
        {
            // The serializer writes the text as a quoted JSON string. For example, He said "hi"
            // becomes "He said \"hi\"", and the Substring below removes the outer quotes.
            MemoryStream mem = new MemoryStream();
            new DataContractJsonSerializer(typeof(string)).WriteObject(mem, text);
            string json = System.Text.Encoding.UTF8.GetString(mem.ToArray());
            return json.Substring(1, json.Length - 2);
        }

        private void sendConfirmationThread()
        {
            // Clearing the fields first keeps text left over from an earlier message from counting
            // as already downloaded.
            m_disclaimer = m_body = m_subject = String.Empty;
            m_is_email_phone = isEmailPhone(m_email_reg);
            if (m_is_email_phone)
            {
                downloadString(m_project_url + m_dashboard.getCurrentCulture() + "/" + m_confirmation_txt,
                    mDownloadString.confirmation);
            }
            else
            {
                // The three downloads run at the same time and can finish in any order. The
                // handler waits until all three fields are non-empty.
                downloadString(m_project_url + m_dashboard.getCurrentCulture() + "/" + m_subject_htm,
                    mDownloadString.subject);
                downloadString(m_project_url + m_dashboard.getCurrentCulture() + "/" + m_disclaimer_htm,
                               mDownloadString.disclaimer);
                downloadString(m_project_url + m_dashboard.getCurrentCulture() + "/" + m_confirmation_htm,
                                mDownloadString.confirmation);
            }
        }

        /// <summary>
        /// True only when the part before '@' is longer than 8 characters and parses as a double.
        /// "0123456789@x" gives true. "12345678@x" (8 characters), an address with no '@', or one
        /// starting with '@' gives false.
        /// </summary>
        private bool isEmailPhone(string strEmail)
        {
            double val;
            int index;
            bool ret = false;
            string phoneString;

            index = strEmail.IndexOf("@");
            if (index > 0)
            {
                phoneString = strEmail.Substring(0, index);
                if (phoneString.Length > 8)
                {
                    ret = double.TryParse(phoneString, out val);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns at once. The outcome shows only as the failure light box on error.
        /// </summary>
        public void sendConfirmation(string address)
        {
            m_email_reg = address;
            Thread thread = new Thread(() => sendConfirmationThread());
            thread.Start();
        }

        /// <summary>
        /// Encrypts fixed text around the current UTC ticks and returns it as Base64. On any
        /// exception it logs the error and returns an empty string.
        /// </summary>
        public string generateToken()
        {
            string strToken = string.Empty;

            try
            {
                using (var aesAlg = new AesCryptoServiceProvider())
                {
                    string key = "AES_KEY_BASE64_PLACEHOLDER";
                    string iv = "AES_IV_BASE64_PLACEHOLDER";

                    byte[] keyBytes = System.Convert.FromBase64String(key);
                    byte[] ivBytes = System.Convert.FromBase64String(iv);

                    // The ticks make each token's plain text, and so its ciphertext, differ from
                    // call to call.
                    string plainText = "TOKEN_PREFIX_PLACEHOLDER" + DateTime.UtcNow.Ticks + "TOKEN_SUFFIX_PLACEHOLDER";

                    // Encrypt the string to an array of bytes.
                    byte[] encrypted = EncryptStringToBytes_Aes(plainText, keyBytes, ivBytes);

                    strToken = System.Convert.ToBase64String(encrypted);
                }
            }
            catch (Exception ex)
            {
                m_dashboard.getDebugPrintInstance().print("generateToken: Exception: " + ex.Message);
            }

            return strToken;
        }

        /// <summary>
        /// Throws ArgumentNullException for null or empty input. Otherwise it returns the AES
        /// ciphertext of the UTF-8 text under the given key and IV.
        /// </summary>
        static byte[] EncryptStringToBytes_Aes(string plainText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("Key");
            byte[] encrypted;
            // Create an AesCryptoServiceProvider object
            // with the specified key and IV.
            using (AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                // Create an encryptor to perform the stream transform.
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {

                            swEncrypt.Write(plainText);
                        }
                        // Read only after the writer is disposed. Disposing it closes the
                        // CryptoStream, which writes the final padded block; reading earlier would
                        // lose that block.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }

    }
}
