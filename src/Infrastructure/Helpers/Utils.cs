using System.Text;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Domains.Enums;
using Microsoft.AspNetCore.Http;
using System.IO;
using System.Linq;
using System;
using MimeKit;
using MimeKit.Cryptography;
using System.Collections.Generic;

namespace Com.Brimedor.Infrastructure.Helpers
{
    public static class Utils
    {
        public static string RemoveDiacritics(this string stIn)
        {
            if (string.IsNullOrEmpty(stIn))
                return stIn;

            // Decomposition splits accented letters into base letter plus combining mark, so
            // dropping NonSpacingMark characters turns "é" into "e"; recomposition restores any
            // remaining composed forms.
            string formD = stIn.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder();

            foreach (char ch in formD)
            {
                UnicodeCategory uc = CharUnicodeInfo.GetUnicodeCategory(ch);

                if (uc != UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(ch);
                }
            }

            return (sb.ToString().Normalize(NormalizationForm.FormC));
        }


        /// <summary>
        /// Example: "Élan  Vital!" becomes "elan-vital". Null or empty input returns an empty
        /// string.
        /// </summary>
        public static string Slugify(this string phrase)
        {
            var str = phrase.RemoveDiacritics();

            if (string.IsNullOrEmpty(str)) return "";

            str = str.ToLower();

            // invalid chars           
            str = Regex.Replace(str, @"[^a-z0-9\s-]", "");

            // convert multiple spaces into one space   
            str = Regex.Replace(str, @"\s+", " ").Trim();

            // Dots have already been removed by the invalid-character filter, so the final replace
            // has no dots left to act on.
            str = Regex.Replace(str, @"\s", "-"); // hyphens   

            return str.Replace('.', '-');
        }

        /// <summary>
        /// Produces a 64-character lowercase hex SHA-256 digest of the UTF-8 bytes.
        /// </summary>
        public static string Hash(this string input)
        {
            using var sha256Hash = SHA256.Create();
            Byte[] hashValue = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            return BitConverter.ToString(hashValue).Replace("-", "").ToLower();
        }

        public static string RemovePTags(this string input)
        {
            return string.IsNullOrEmpty(input) ? null : input.Replace("<p>", "").Replace("</p>", "");
        }

        public static string RemoveSpecialCharacters(this string input)
        {
            return string.IsNullOrEmpty(input) ? null : Regex.Replace(input, "[^0-9a-zA-Z]+", "");
        }

        public static string StripHTML(this string input)
        {
            // A lazy pattern removes each tag separately; text between tags is kept.
            return string.IsNullOrEmpty(input) ? null : Regex.Replace(input, "<.*?>", string.Empty);
        }

        /// <summary>
        /// Output is URL-safe base64 with padding stripped; 32 random bytes give 43 characters.
        /// </summary>
        public static string GenerateRandomToken(int length = 32)
        {
            byte[] randomBytes = new byte[length];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(randomBytes);
            }

            return Convert.ToBase64String(randomBytes).Replace("+", "-").Replace("/", "_").Replace("=", "");
        }

        /// <summary>
        /// Each requested format must parse as a Format value and occur exactly Quantity() times
        /// among the files; then every file must match its own format's MIME family. Any exception
        /// during the checks is reported as invalid.
        /// </summary>
        public static bool IsValidFormatsAndFiles(List<string> formats, List<FormFileRequest> formFiles)
        {
            try
            {
                // Vérifier si chaque format est valide
                foreach (var format in formats)
                {
                    // Si le format n'est pas valide => return false
                    if (!Enum.TryParse<Format>(format, out Format _format))
                    {
                        return false;
                    }

                    var quantity = formFiles.Where(ff => ff.Format == _format).Count();

                    // Si le format est valide, vérifier que le nombre de fichiers correspondants parmi les fichiers envoyés est celui attendu
                    if (_format.Quantity() != quantity)
                    {
                        return false; // Si le nombre de fichiers correspondants ne convient pas pour un format => return false
                    }
                }

                // Si le type de fichier envoyé correspond aux formats envoyés
                foreach (FormFileRequest file in formFiles)
                {
                    if (!IsValidFormatFile(file.Format, file))
                    {
                        return false; // Si pour un format donné, le type de fichier est invalide /=> return false
                    }
                }
            }
            catch (Exception)
            {
                // Une exception est survenue pendant la validation
                return false;
            }

            // Tout est validé et correcte => return true
            return true;
        }

        public static bool IsValidFormatFile(Format format, FormFileRequest file)
        {
            // Text documents are expected under "application/" MIME types, while Html and SubTitle
            // both expect "text/". Other formats are accepted without a check.
            return format switch
            {
                Format.Video => IsValidFileType(file.File, "video"),
                Format.Audio => IsValidFileType(file.File, "audio"),
                Format.Image => IsValidFileType(file.File, "image"),
                Format.Text => IsValidFileType(file.File, "application"),
                Format.Html => IsValidFileType(file.File, "text"),
                Format.SubTitle => IsValidFileType(file.File, "text"),
                _ => true,
            };
        }

        /// <summary>
        /// Compares only the top-level MIME type, taken from the client-supplied ContentType
        /// header.
        /// </summary>
        public static bool IsValidFileType(IFormFile file, string expectedFormat)
        {
            // Vérifier le type MIME du fichier
            if (file.ContentType.ToLower().Split("/")[0].Contains(expectedFormat.ToLower()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
