/*
 * Picks title-bar menu captions by language code: only the exact value "zh" gives Chinese
 * captions, and anything else, even "zh-CN" or null, gives English.
 */
namespace TorlaVexApp
{
    public static class ProductService
    {
        /// <summary>
        /// 两字母语言代码为 "zh" 时为中文，否则为英文
        /// </summary>
        public static TitleModel GetTitleModel(string language)
        {
            if (language == "zh")
            {
                return new TitleModel { OfficialWebsite = "官方网站", OtherProducts = "其他产品" };
            }
            return new TitleModel { OfficialWebsite = "Official website", OtherProducts = "Other products" };
        }
    }
}
