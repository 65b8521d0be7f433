/*
 * Builds one RewriterConfiguration on first use and keeps it in the ASP.NET application cache
 * under the key "RewriterConfig", so later requests share that instance; also defines static and
 * dynamic page kinds.
 */
using System.Web;

namespace URLRewriter.Config
{
    /// <summary>
    /// 获取系统Url重写配置的类
    /// </summary>
    public class RewriterUrls
    {

        /// <summary>
        /// 返回经过系统处理后的系统Url设置列
        /// </summary>
        /// <returns>返回经过系统处理后的系统Url设置列</returns>
        public static RewriterConfiguration GetRewriterUrls()
        {
            if (HttpContext.Current.Cache["RewriterConfig"] == null)
            {
                RewriterConfiguration rewriterUrls = new RewriterConfiguration();
                // With no expiration or dependency given, the entry stays until the cache evicts
                // it or the application restarts.
                HttpContext.Current.Cache.Insert("RewriterConfig", rewriterUrls);
            }
            // Reads back through the cache key, so callers receive whatever instance is stored
            // there.
            return (RewriterConfiguration)HttpContext.Current.Cache["RewriterConfig"];
        }
    }

    /// <summary>
    /// 系统页面的分类
    /// </summary>
    public enum WebType
    {
        /// <summary>
        /// 静态页面
        /// 一般对应*.htm或*.html
        /// </summary>
        Static = 0,
        /// <summary>
        /// 动态页面
        /// 一般对应*.asp或*.aspx
        /// </summary>
        Dynamic = 1
    }
}
