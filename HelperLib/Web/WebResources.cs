using System;
using System.Collections.Specialized;
using System.Web;
using HelperLib.Conversion;
using HelperLib.Extensions;

namespace HelperLib.Web
{
    /// <summary>
    /// Utilities for versioning static resources (images, js, css) on web
    /// </summary>    
    public class WebResources
    {
        public WebResources()
        { 
        }

        static private NameValueCollection verColl = new NameValueCollection();
        
        public static string ResourceExtension = string.Empty;

        /// <summary>
        /// Called from WebResourcesHandler to load the resource values from configuration file.
        /// </summary>
        /// <param name="section">Web.config resourceVersions section</param>
        public static void LoadValues(System.Xml.XmlNode section)
        {
            foreach (System.Xml.XmlNode node in section.ChildNodes)
            {
                // A child without a name or value attribute, or a non-element node such as a
                // comment, throws here and is skipped.
                try
                {
                    if (!ValueConverter.IsEmpty(node.Attributes["name"].Value))
                    {
                        // A repeated name overwrites the earlier value.
                        verColl[ValueConverter.Str(node.Attributes["name"].Value)] = ValueConverter.Str(node.Attributes["value"].Value);
                    }
                }
                catch { 
                }
            }

            if (verColl.Count == 0)
            {
                // This placeholder keeps Count above zero when the section has no usable entries,
                // so InitConfig does not request the section again on every call. GetVersion only
                // matches it for a file whose name is exactly "empty".
                verColl["empty"] = "empty";
            }
        }

        /// <summary>
        /// Evaluate the configuration section if it is not already loaded or if it is debug mode
        /// </summary>        
        public static void InitConfig()
        {
            // The section is requested while nothing is loaded, and on every call when debugging
            // is enabled. The result of GetSection is ignored; the values arrive as a side effect
            // through WebResourcesHandler.Create. Once values are loaded, this check needs
            // HttpContext.Current to be non-null.
            if (verColl.Count <= 0 || HttpContext.Current.IsDebuggingEnabled)
            {                
                System.Configuration.ConfigurationManager.GetSection("resourceVersions");
            }
        }

        /// <summary>
        /// Return the html tag with the versioned url for the static resource
        /// </summary>
        /// <param name="resPath">Resource path</param>
        /// <returns>Html tag with the versioned url for the static resource. e.g. "http://www.example.com/css/site.css?v=1.6"
        /// </returns>
        public static string GetResource(string resPath)
        {            
            if (BaseExtensions.IsBlank(resPath))
                return string.Empty;            

            InitConfig();
            resPath = resPath.Trim();
            // Versions are keyed by file name alone, so css/site.css and admin/site.css share one
            // entry. NameValueCollection compares keys without regard to case.
            string resName = System.IO.Path.GetFileName(resPath);

            string ext = System.IO.Path.GetExtension(resPath).ToLower();

            if (resPath.StartsWith("~/"))
                resPath = GetBaseUrl() + resPath.TrimStart('~', '/');
            
            // Any extension other than .js, including no extension at all, produces a stylesheet
            // link.
            if (ext == ".js")
                return string.Format(@"<script type=""text/javascript"" src=""{0}{1}{2}""></script>", resPath, ResourceExtension, GetVersion(resName), @"""");
            return string.Format(@"<link rel=""stylesheet"" type=""text/css"" href=""{0}{1}{2}"" />", resPath, ResourceExtension, GetVersion(resName), @"""");
        }        

        /// <summary>
        /// Return the BaseUrl for the application. e.g. http://www.example.com/ 
        /// </summary>
        /// <returns>BaseUrl</returns>
        public static string GetBaseUrl()
        {
            HttpContext ctx = HttpContext.Current;
            if (ctx != null && ctx.Request != null && ctx.Request.ApplicationPath != null)
            {
                return ctx.Request.Url.Scheme + "://" + ctx.Request.Url.Authority + ctx.Request.ApplicationPath.TrimEnd('/') + '/';
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Return the version string for specfied recource name.
        /// </summary>
        /// <param name="resName">Resource name</param>
        /// <returns>Version query string</returns>
        public static string GetVersion(string resName)
        {
            // A file name that is not listed yields no query string, so its URL stays unversioned.
            if(!ValueConverter.IsEmpty(verColl[resName]))
            return "?v=" + verColl[resName];
            else
            return string.Empty;
        }

        /// <summary>
        /// Get the ip address of the current Http Request
        /// </summary>
        /// <returns>Ip address</returns>
        public static string GetIpAddress()
        {
            try
            {
                if (HttpContext.Current == null || HttpContext.Current.Request == null)
                    return string.Empty;

                // X-Forwarded-For takes precedence over REMOTE_ADDR when present. It may hold
                // several comma-separated addresses, which are returned unchanged.
                string retVal = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (ValueConverter.IsBlank(retVal))
                    retVal = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];

                if(ValueConverter.IsBlank(retVal))
                retVal = HttpContext.Current.Request.UserHostAddress;

                return retVal;

            }
            catch
            {
            }

            return string.Empty;
        }

        public static string GetRequestInfo()
        {
            try
            {
                if (HttpContext.Current == null || HttpContext.Current.Request == null)
                    return string.Empty;

                return "RawUrl: " + HttpContext.Current.Request.RawUrl.C2Str() + ", Referrer: " + HttpContext.Current.Request.UrlReferrer.C2Str() + ", Agent: " + (HttpContext.Current.Request.UserAgent.C2Str());

            }
            catch
            {                
            }

            return string.Empty;
        }

        
    }

    /// <summary>
    /// Load and reload the configuration section for versions
    /// </summary>
    public class WebResourcesHandler : System.Configuration.IConfigurationSectionHandler
    {
        /// <summary>
        /// Called to load the values from web.config
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="configContext"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        public object Create(object parent, object configContext, System.Xml.XmlNode section)
        {
            // Returns null; the values live only in the static collection.
            WebResources.LoadValues(section);
            return null;
        }
    }

}
