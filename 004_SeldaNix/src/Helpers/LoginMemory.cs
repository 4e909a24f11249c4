/*
 * Keeps a remembered username and password in application settings. Each non-empty value is
 * TripleDES-encrypted and stored as URL-token text, while empty values are stored as plain empty
 * strings. SetLoginInfo and Reset set the Remember flag, write both values and save. The single
 * setters only change settings in memory, so Save must follow for their changes to persist.
 * SendException mails an exception report and then shows it in a form.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using SeldaNix.Properties;

namespace SeldaNix.Helpers
{
    internal static class LoginMemory
    {
        private const string UsernameSettingKey = "CustomerID";
        private const string PasswordSettingKey = "Password";

        /// <summary>
        /// Clears the remember flag and both stored values, then saves; the empty strings bypass
        /// encryption, so the settings end up holding literal empty strings.
        /// </summary>
        public static void Reset()
        {
            Settings.Default.Remember = false;
            SetUsername("");
            SetPassword("");
            Settings.Default.Save();
        }

        public static void SetLoginInfo(string username, string password)
        {
            Settings.Default.Remember = true;
            SetUsername(username);
            SetPassword(password);
            Settings.Default.Save();
        }

        public static string GetPassword()
        {
            return GetSetting(PasswordSettingKey);
        }

        public static void SetPassword(string value)
        {
            SetSetting(PasswordSettingKey, value);
        }

        public static string GetUsername()
        {
            return GetSetting(UsernameSettingKey);
        }

        public static void SetUsername(string value)
        {
            SetSetting(UsernameSettingKey, value);
        }

        private static string GetSetting(string setting)
        {
            var encrypted = (string) Settings.Default[setting];
            // An empty setting means nothing is stored and is returned without decoding; any other
            // value must be a token written by SetSetting.
            if (encrypted == "") return encrypted;

            // Reverses the URL-safe encoding back to the raw ciphertext bytes before decryption.
            var encryptedBytes = HttpServerUtility.UrlTokenDecode(encrypted);
            return TripleDesDecrypt(encryptedBytes);
        }

        private static void SetSetting(string setting, string value)
        {
            // Empty values skip encryption so that GetSetting can recognise them without
            // decrypting.
            if (value == "")
            {
                Settings.Default[setting] = "";
                return;
            }

            var encrypted = TripleDesEncrypt(value);
            // The ciphertext bytes become URL-safe text so they fit a string setting.
            var encryptedString = HttpServerUtility.UrlTokenEncode(encrypted);
            Settings.Default[setting] = encryptedString;
        }

        private static byte[] TripleDesEncrypt(string toEncrypt)
        {
            var debugTrace = "LoginMemory::TripleDesEncrypt()";
            try
            {
                var toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);
                // The key is the UTF-8 bytes of this text and must match the key used in
                // TripleDesDecrypt, or stored values cannot be read back.
                var keyArray = Encoding.UTF8.GetBytes("REPLACE_WITH_KEY");

                // ECB uses no IV, so the key alone rebuilds the cipher in TripleDesDecrypt; PKCS7
                // lets any length be encrypted, for example 5 UTF-8 bytes pad to one 8-byte block.
                var tdes = new TripleDESCryptoServiceProvider
                {
                    Key = keyArray,
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7
                };
                var desEncryptor = tdes.CreateEncryptor();

                var result = desEncryptor.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                tdes.Clear();
                return result;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with the method name as the message and the cause as the
                // inner exception.
                throw new Exception(debugTrace, ex);
            }
        }

        private static string TripleDesDecrypt(byte[] toDecryptArray)
        {
            var debugTrace = "LoginMemory::TripleDesDecrypt()";
            try
            {
                var keyArray = Encoding.UTF8.GetBytes("REPLACE_WITH_KEY");

                var tdes = new TripleDESCryptoServiceProvider
                {
                    Key = keyArray,
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7
                };
                var desDecryptor = tdes.CreateDecryptor();

                var result = desDecryptor.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
                tdes.Clear();
                // Decrypted bytes are read as UTF-8, matching the encoding used during encryption.
                return Encoding.UTF8.GetString(result);
            }
            catch (Exception ex)
            {
                throw new Exception(debugTrace, ex);
            }
        }

        /// <summary>
        ///     Method to send a mail in the event of a exception during the execution of Brimerex LoginProgram
        /// </summary>
        /// <param name="ex"></param>
        public static void SendException(Exception ex)
        {
            var exception = ex.GetType() + "\n" +
                            ex.Message + "\n" +
                            ex.StackTrace;
            // A mail failure is swallowed by the empty catch, and the finally block shows the
            // report whether or not sending worked.
            try
            {
                using var mailMessage = new MailMessage();
                mailMessage.To.Add("icon@mail.example");
                var fromaddress = new MailAddress("addin.icon@mail.example");
                mailMessage.From = fromaddress;
                mailMessage.Priority = MailPriority.Normal;
                mailMessage.BodyEncoding = Encoding.UTF8;
                // HTML entities are decoded and line breaks become CRLF before the text is used as
                // the plain-text body.
                exception = HttpUtility.HtmlDecode(exception);
                exception = exception.Replace("\n", "\r\n");
                mailMessage.Body = exception;
                mailMessage.IsBodyHtml = false;
                mailMessage.Subject = "Icon Exception";

                // Port 587 with EnableSsl makes SmtpClient upgrade the connection with STARTTLS,
                // and the explicit credentials replace the default ones.
                using var client = new SmtpClient
                {
                    Host = "smtp.gmail.com",
                    Port = 587,
                    EnableSsl = true
                };
                // The timeout is in milliseconds, so 120000 allows two minutes for the send.
                client.Timeout = 120000;
                client.UseDefaultCredentials = false;
                client.Credentials =
                    new NetworkCredential("addin.icon@mail.example", "SMTP_PASSWORD_PLACEHOLDER");
                client.Send(mailMessage);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs after both success and failure, so the user sees the report even when no
                // mail went out.
                Forms.DrataRenExceptionForm.ShowException(
                    "An error during the exceution of the auto login program:\n\n" + exception);
            }
        }
    }
}
