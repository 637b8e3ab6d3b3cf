/*
 * Maps one configured application entry to typed values. The executable path is resolved under the
 * current user's local application data folder, and the two RSA key parts are combined into one
 * XML key string.
 */
using System;
using System.Text;
using System.Configuration;

namespace Jaltavio.Norvabex.UpdateManager
{
    public class ApplicationElement : ConfigurationElement
    {

        [ConfigurationProperty("name")]
        public string Name
        {
            get
            {
                return (string)this["name"];
            }
        }

        [ConfigurationProperty("exepath")]
        public string ExecutionPath
        {
            get
            {
                // Joins the local application data folder, a fixed vendor subfolder and the
                // configured exepath. For example, exepath App\run.exe gives
                // <LocalAppData>\<vendor>\App\run.exe.
                StringBuilder newPath = new StringBuilder();
                string path = Environment.GetFolderPath(
                    Environment.SpecialFolder.LocalApplicationData);

                newPath.Append(path);
                newPath.Append(@"\Sample Vendor\");
                newPath.Append((string)this["exepath"]);
                return newPath.ToString();
            }
        }

        [ConfigurationProperty("appid")]
        public Guid ApplicationId
        {
            get
            {
                return (Guid)this["appid"];
            }
        }

        [ConfigurationProperty("updatelocation")]
        public string UpdateLocation
        {
            get
            {
                return (string)this["updatelocation"];
            }
        }

        /// <summary>
        /// Kept private, so the modulus and exponent reach callers only through PublicKey.
        /// </summary>
        [ConfigurationProperty("rsamodulus")]
        private string RsaModulus
        {
            get
            {
                return (string)this["rsamodulus"];
            }
        }

        [ConfigurationProperty("rsaexponent")]
        private string RsaExponent
        {
            get
            {
                return (string)this["rsaexponent"];
            }
        }

        [ConfigurationProperty("elevationtype")]
        public string ElevationType
        {
            get
            {
                return (string)this["elevationtype"];
            }
        }

        /// <summary>
        /// Builds the RSAKeyValue XML layout that RSA.FromXmlString reads, inserting the configured
        /// text unchanged. AppendLine adds line breaks after the three opening tags and after the
        /// closing RSAKeyValue tag.
        /// </summary>
        public string PublicKey
        {
            get
            {
                StringBuilder key = new StringBuilder();
                key.AppendLine("<RSAKeyValue>");
                key.AppendLine("<Modulus>");
                key.Append(this.RsaModulus);
                key.Append("</Modulus>");
                key.AppendLine("<Exponent>");
                key.Append(this.RsaExponent);
                key.Append("</Exponent>");
                key.AppendLine("</RSAKeyValue>");

                return key.ToString();
            }

        }

    }
}
