/*
 * Carries the two title-bar captions that ProductService fills per language.
 */
namespace TorlaVexApp
{
    /// <summary>
    /// 标题栏菜单的文字
    /// </summary>
    public class TitleModel
    {
        public string OfficialWebsite { get; set; }

        public string OtherProducts { get; set; }
    }
}
