namespace TorlaVexApp
{
    /// <summary>
    /// 标题栏“其他产品”菜单中的一项
    /// </summary>
    public class Product
    {
        public string Title { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// 商店地址
        /// </summary>
        public string StoreAddress { get; set; }

        /// <summary>
        /// 缩略图地址，为空时不显示图片
        /// </summary>
        public string Image { get; set; }
    }
}
