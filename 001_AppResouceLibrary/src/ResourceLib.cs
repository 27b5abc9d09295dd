using System;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Globalization;


namespace AppResouceLibrary
{
    public class ResourceLib
    {
        /// <summary>
        /// Gets a language item from the resource file
        /// </summary>
        /// <param name="key">
        /// Name of the item
        /// </param>
        /// <returns>
        /// Item value corresponding to the specified key
        /// </returns>
        public static string GetString(string key)
        {
            // A null or empty key returns an empty string rather than throwing.
            if (string.IsNullOrEmpty(key))
            {
                return "";
            }

            string result;
            // The culture is read once and cached; later changes to CurrentUICulture are not
            // picked up by this overload.
            if (resourceMgr == null)
            {
                string lang = CultureInfo.CurrentUICulture.Name.ToLowerInvariant();
                string strStringPath = typeof(ResourceLib).Namespace;

                string resName = string.Format("{0}.strings.Resources", strStringPath);
                defaultResMgr = new ResourceManager(resName, Assembly.GetExecutingAssembly());

                // Type.GetType is case-insensitive here, so "ja-JP" finds Resource_ja_jp; the type
                // only confirms a culture file exists before its manifest name is used.
                Type langRes = Type.GetType(string.Format("{0}.strings.Resource_{1}", strStringPath, lang.Replace("-", "_")), false, true);
                if (langRes != null)
                {
                    // The manifest name keeps hyphens, while the generated class name uses
                    // underscores, so both spellings must match the same language.
                    resName = string.Format("{0}.strings.Resource-{1}", strStringPath, lang.ToLower());
                }

                resourceMgr = new ResourceManager(resName, Assembly.GetExecutingAssembly());
            }

            result = resourceMgr.GetString(key);
            // An empty translation counts as missing, so it falls back to the default resources
            // and then to the key itself.
            if (string.IsNullOrEmpty(result))
            {
                result = defaultResMgr.GetString(key);
                if (string.IsNullOrEmpty(result))
                {
                    result = key;
                }
            }

            // Resource texts hold the two characters backslash-r backslash-n literally; this turns
            // them into real line breaks before trimming.
            return result.Replace("\\r\\n", "\r\n").Trim();
        }

        /// <summary>
        /// Gets a language item from the resource file by assigned language
        /// </summary>
        /// <param name="key">
        /// Name of the item
        /// </param>
        /// <param name="lang">
        /// The desired language
        /// </param>
        /// <returns>
        /// Item value corresponding to the specified key
        /// </returns>
        public static string GetString(string key, string lang)
        {
            if (string.IsNullOrEmpty(key))
            {
                return "";
            }

            string strStringPath = typeof(ResourceLib).Namespace;

            string resName = string.Format("{0}.strings.Resources", strStringPath);
            // This overwrites the shared default manager that the one-argument overload also uses.
            defaultResMgr = new ResourceManager(resName, Assembly.GetExecutingAssembly());

            Type langRes = Type.GetType(string.Format("{0}.strings.Resource_{1}", strStringPath, lang.Replace("-", "_")), false, true);
            if (langRes != null)
            {
                resName = string.Format("{0}.strings.Resource-{1}", strStringPath, lang.ToLower());
            }

            ResourceManager resMgr = new ResourceManager(resName, Assembly.GetExecutingAssembly());

            string result = resMgr.GetString(key);
            if (string.IsNullOrEmpty(result))
            {
                result = defaultResMgr.GetString(key);
                if (string.IsNullOrEmpty(result))
                {
                    result = key;
                }
            }

            return result.Replace("\\r\\n", "\r\n").Trim();
        }

        private static ResourceManager defaultResMgr = null;

        private static ResourceManager resourceMgr = null;
    }
}
