/*
 * Base page that chooses the UI and formatting culture for each request before the page itself
 * runs. InitializeCulture takes the configured language name, or else the browser's first
 * preferred language, and maps many regional tags onto one culture per language. It stores the
 * result in Session["PreferredCulture"] and sets both thread cultures from it. Any failure
 * switches to en-us and runs the method again. Derived pages read localized text through the
 * string indexer for page-local resources and through GetGlobalResources for global ones.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ellavan.web
{
    /// <summary>
    /// PageS 的摘要说明
    /// </summary>
    public class Basepage : System.Web.UI.Page 
    {
        /// <summary>
        /// Backing field for LanguageName; it is null until the property is first read or set.
        /// </summary>
        private string _languagename;

        /// <summary>
        /// Read lazily from the LanguageName app setting; when that setting is missing the field
        /// stays null and the setting is looked up again on every read. The setter overrides the
        /// value for this page instance, and the error path uses it to force en-us.
        /// </summary>
        protected string LanguageName
        {
            get { return _languagename ?? (_languagename = ConfigurationManager.AppSettings["LanguageName"]); }
            set { _languagename = value; }
        }

        /// <summary>
        /// Lets derived pages write this["key"] to get a page-local resource object; the value is
        /// returned uncast, so callers must convert it.
        /// </summary>
        protected object this[string name]
        {
            get { return GetLocalResourceObject(name); }
        }


        /// <summary>
        /// ASP.NET calls this early in the page life cycle, before controls are built, so the
        /// cultures set here apply to resource lookups and formatting for the whole request.
        /// </summary>
        protected override void InitializeCulture()
        {
            try
            {
                //每次从客户浏览器中取得第一个参数赋值给语言属性
                String[] userLanguages = Request.UserLanguages;

                //若为返回值则直接取userLanguages[0];
                string language = string.IsNullOrEmpty(LanguageName) ? userLanguages[0] : LanguageName;
                // A configured LanguageName takes precedence over the browser. When neither is
                // available, userLanguages is null and indexing it throws, which the catch turns
                // into en-us. The raw tag is stored first, so the session still holds it when no
                // mapping below applies.
                Session["PreferredCulture"] = language;
                // Read back from the session; it is null only when language itself was null.
                Object preferredCulture = Session["PreferredCulture"];
                if (preferredCulture != null)
                {
                    // Tags not listed in any branch below, such as "it-it", pass through
                    // unchanged; they must name a valid culture, or the catch block takes over.
                    string language2 = preferredCulture.ToString().ToLower();
                    // Comparisons are made on the lowercased tag.
                    if (language2.Equals("zh") || language2.Equals("zh-hant") || language2.Equals("zh-mo") ||
                       language2.Equals("zh-tw") || language2.Equals("zh-hk") || language2.Equals("zh-hans") ||
                       language2.Equals("zh-sg"))
                    {
                        // Every Chinese variant listed, traditional ones included, maps to zh-cn;
                        // a browser sending "zh-TW" is lowercased to "zh-tw" and ends up with
                        // zh-cn.
                        preferredCulture = "zh-cn"; //中文
                        Session["PreferredCulture"] = preferredCulture;
                    }
                    else if (language2.Equals("de") || language2.Equals("de-at") || language2.Equals("de-li") ||
                             language2.Equals("de-lu") || language2.Equals("de-ch") || language2.Equals("de-cn"))
                    {
                        // The listed German variants all collapse to de-de.
                        preferredCulture = "de-de"; //德文
                        Session["PreferredCulture"] = preferredCulture;
                    }
                    else if (language2.Equals("fr") || language2.Equals("fr-be") || language2.Equals("fr-fr") ||
                             language2.Equals("fr-ca") || language2.Equals("fr-lu") || language2.Equals("fr-mc") ||
                             language2.Equals("fr-ch") || language2.Equals("fr-cn"))
                    {
                        // French variants, fr-fr itself included, are normalised to fr-fr.
                        preferredCulture = "fr-fr"; //法文
                        Session["PreferredCulture"] = preferredCulture;
                    }
                    else if (language2.Equals("en") || language2.Equals("en-jm") || language2.Equals("en-nz") ||
                             language2.Equals("en-sg") || language2.Equals("en-tt") || language2.Equals("en-my") ||
                             language2.Equals("en-zw") || language2.Equals("en-ca") || language2.Equals("en-029") ||
                             language2.Equals("en-ph") || language2.Equals("en-bz") || language2.Equals("en-au") ||
                             language2.Equals("en-ie") || language2.Equals("en-gb") || language2.Equals("en-us") ||
                             language2.Equals("en-cn"))
                    {
                        // The listed English variants map to en-us, the same culture the error
                        // path falls back to.
                        preferredCulture = "en-us"; //英文
                        Session["PreferredCulture"] = preferredCulture;
                    }
                    else if (language2.Equals("ar") || language2.Equals("ar-dz") || language2.Equals("ar-ae") ||
                             language2.Equals("ar-om") || language2.Equals("ar-eg") || language2.Equals("ar-bh") ||
                             language2.Equals("ar-kw") || language2.Equals("ar-qa") || language2.Equals("ar-lb") ||
                             language2.Equals("ar-ly") || language2.Equals("ar-ma") || language2.Equals("ar-tn") ||
                             language2.Equals("ar-sy") || language2.Equals("ar-ye") || language2.Equals("ar-iq") ||
                             language2.Equals("ar-jo") || language2.Equals("ar-cn"))
                    {
                        // All listed Arabic regions map to ar-sa.
                        preferredCulture = "ar-sa"; //阿拉伯语
                        Session["PreferredCulture"] = preferredCulture;
                    }
                    else if (language2.Equals("es") || language2.Equals("es-ar") || language2.Equals("es-py") ||
                             language2.Equals("es-pa") || language2.Equals("es-pr") || language2.Equals("es-bo") ||
                             language2.Equals("es-do") || language2.Equals("es-ec") || language2.Equals("es-co") ||
                             language2.Equals("es-cr") || language2.Equals("es-hn") || language2.Equals("es-us") ||
                             language2.Equals("es-pe") || language2.Equals("es-mx") || language2.Equals("es-ni") ||
                             language2.Equals("es-sv") || language2.Equals("es-gt") || language2.Equals("es-ve") ||
                             language2.Equals("es-uy") || language2.Equals("es-cl") || language2.Equals("es-cn"))
                    {
                        // Spanish variants from the Americas and elsewhere map to es-es.
                        preferredCulture = "es-es"; //西班牙语
                        Session["PreferredCulture"] = preferredCulture;
                    }
                    else if (language2.Equals("ru") || language2.Equals("ru-cn")
                        )
                    {
                        // Russian, Japanese, Korean and Hindi each accept only the bare tag or its
                        // -cn form, and each maps to a single regional culture.
                        preferredCulture = "ru-ru"; //俄语
                        Session["PreferredCulture"] = preferredCulture;
                    }
                    else if (language2.Equals("ja") || language2.Equals("ja-cn")
                        )
                    {
                        preferredCulture = "ja-jp"; //日语
                        Session["PreferredCulture"] = preferredCulture;
                    }
                    else if (language2.Equals("ko") || language2.Equals("ko-cn")
                        )
                    {
                        preferredCulture = "ko-kr"; //韩语
                        Session["PreferredCulture"] = preferredCulture;
                    }
                    else if (language2.Equals("hi") || language2.Equals("hi-cn")
                        )
                    {
                        preferredCulture = "hi-in"; //印地语
                        Session["PreferredCulture"] = preferredCulture;
                    }
                }


                //设定目前使用者的在地化资讯，也就是他所使用的语言和地区。 
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(preferredCulture.ToString());
                // The UI culture may be neutral, but CurrentCulture needs a specific culture for
                // number and date formatting, so CreateSpecificCulture is used. A tag the runtime
                // does not know throws CultureNotFoundException here or on the line above.
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(preferredCulture.ToString());
            }
            catch (CultureNotFoundException)
            {
                // Setting LanguageName puts the retry on the en-us path, where "en-us" maps to
                // itself and names a valid culture.
                LanguageName = "en-us";
                // Cleared so the failed tag does not stay in the session; the retry writes a new
                // value.
                Session["PreferredCulture"] = null;
                InitializeCulture();
            }
            catch (Exception)
            {
                // Any other failure, such as a missing browser language list, gets the same en-us
                // retry.
                LanguageName = "en-us";
                Session["PreferredCulture"] = null;
                InitializeCulture();
            }


        }

        /// <summary>  
        /// 获取全局资源文件  
        /// </summary>  
        /// <param name="resxFile">资源文件,全局资源文件名</param>  
        /// <param name="resxKey">资源文件key</param>  
        /// <returns></returns>  
        public string GetGlobalResources(string resxFile, string resxKey)
        {
            // Looks up resxKey in the global resource file resxFile, using the current UI culture
            // set by InitializeCulture.
            string res = (string)System.Web.HttpContext.GetGlobalResourceObject(resxFile, resxKey);
            // A missing key and an empty text both give an empty string, so callers never receive
            // null.
            if (string.IsNullOrEmpty(res))
            {
                return string.Empty;
            }
            return res;
        }
    }
}
