namespace FenleRex.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows;
    using FenleRex.Web.Models;

    /// <summary>
    /// The signed-in user, the hashes of the login and of the product key check, the version, and the
    /// text conversions of the forms.
    /// </summary>
    public static class AppHelper
    {
        private static bool? isInDesignMode;
        private static WebUserInfo currentUser;

        /// <summary>
        /// True inside a XAML designer; false at run time and where WPF has no runtime at all.
        /// </summary>
        public static bool IsInDesignMode
        {
            get
            {
                if (isInDesignMode == null)
                {
                    try
                    {
                        isInDesignMode = ReadDesignMode();
                    }
                    catch (Exception)
                    {
                        isInDesignMode = false;
                    }
                }
                return isInDesignMode.Value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ReadDesignMode()
        {
            return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
        }

        /// <summary>
        /// The user of this session; an empty user (no id) until SaveUser and after RemoveUser.
        /// </summary>
        public static WebUserInfo CurrentUser
        {
            get { return currentUser ?? (currentUser = new WebUserInfo()); }
        }

        public static void SaveUser(WebUserInfo user)
        {
            currentUser = user;
        }

        public static void RemoveUser()
        {
            currentUser = null;
        }

        /// <summary>
        /// The users.user_hash of a password: MD5 of its UTF-8 bytes, lowercase hex.
        /// </summary>
        public static string GetPasswordHash(string password)
        {
            using (var md5 = MD5.Create())
            {
                return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)));
            }
        }

        public static Version GetVersion()
        {
            return typeof(AppHelper).Assembly.GetName().Version;
        }

        /// <summary>
        /// The key a product key is checked with: SHA-256 of the user name and the version text,
        /// lowercase hex.
        /// </summary>
        public static string GetHashKey(string userName, string param)
        {
            using (var sha = SHA256.Create())
            {
                return ToHex(sha.ComputeHash(Encoding.UTF8.GetBytes((userName ?? string.Empty) + param)));
            }
        }

        /// <summary>
        /// Reads a product key: Base64 of a 16-byte IV followed by AES-256-CBC cipher text, the AES
        /// key being SHA-256 of the hash key. Gives null for a key that is not of that form or does
        /// not decrypt under this hash key.
        /// </summary>
        public static string Decrypt(string key, string cipher)
        {
            try
            {
                byte[] data = Convert.FromBase64String((cipher ?? string.Empty).Trim());
                if (data.Length < 32 || data.Length % 16 != 0)
                    return null;

                using (var sha = SHA256.Create())
                using (var aes = Aes.Create())
                {
                    aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty));
                    aes.IV = data.Take(16).ToArray();
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        byte[] plain = decryptor.TransformFinalBlock(data, 16, data.Length - 16);
                        return Encoding.UTF8.GetString(plain);
                    }
                }
            }
            catch (FormatException)
            {
                return null;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        /// <summary>
        /// "date by user" for the created/modified lines of a form; the stored UTC time is shown in
        /// local time.
        /// </summary>
        public static string GetFormatDate(DateTime? date, string userName)
        {
            if (!date.HasValue)
                return string.Empty;

            DateTime? local = date.Value.ConvertToLocalDateTime();
            string text = (local ?? date.Value).ToString("g");
            if (string.IsNullOrWhiteSpace(userName))
                return text;
            return string.Format("{0} by {1}", text, userName);
        }

        /// <summary>
        /// A date typed in a search form as yyyy-MM-dd for the criteria XML; empty when it is blank
        /// or no date.
        /// </summary>
        public static string GetFormatDate(string date)
        {
            DateTime? value = DateTimeHelper.ConvertToDateTime(date);
            return value.HasValue ? value.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : string.Empty;
        }

        /// <summary>
        /// A stored (UTC) date as the local short date a date field shows.
        /// </summary>
        public static string ConvertToString(DateTime? date)
        {
            if (!date.HasValue)
                return string.Empty;

            DateTime? local = date.Value.ConvertToLocalDateTime();
            return (local ?? date.Value).ToShortDateString();
        }

        public static string ConvertToString(double? number)
        {
            return number.HasValue ? number.Value.ToString() : string.Empty;
        }

        public static string ConvertToString(int? number)
        {
            return number.HasValue ? number.Value.ToString() : string.Empty;
        }

        /// <summary>
        /// The number a text field holds, or null when it is blank or not a number.
        /// </summary>
        public static double? ConvertToDouble(string number)
        {
            double value;
            if (string.IsNullOrWhiteSpace(number) || !double.TryParse(number, NumberStyles.Any, CultureInfo.CurrentCulture, out value))
                return null;
            return value;
        }

        public static int? ConvertToInteger(string number)
        {
            int value;
            if (string.IsNullOrWhiteSpace(number) || !int.TryParse(number.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out value))
                return null;
            return value;
        }

        /// <summary>
        /// An amount in currency fromId restated in currency toId. A conversion rate multiplies an
        /// amount into the base currency ("-99", rate 1): amount x rate(from) / rate(to). An amount
        /// that is not a number comes back as it stands; a currency not in the list counts as the
        /// base currency.
        /// </summary>
        public static string ConvertCurrency(string fromId, string toId, string amount, IEnumerable<CurrencyData> currencies)
        {
            double? value = ConvertToDouble(amount);
            if (!value.HasValue)
                return amount;

            double result = value.Value * GetRate(fromId, currencies) / GetRate(toId, currencies);
            return Math.Round(result, 2).ToString();
        }

        private static double GetRate(string currencyId, IEnumerable<CurrencyData> currencies)
        {
            var currency = (currencies ?? Enumerable.Empty<CurrencyData>()).FirstOrDefault(c => c.Id == currencyId);
            return (currency == null || currency.ConversionRate <= 0) ? 1.0 : currency.ConversionRate;
        }

        private static string ToHex(byte[] bytes)
        {
            var text = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
                text.Append(b.ToString("x2"));
            return text.ToString();
        }
    }
}
