/*
 * Pairs a product's link and thumbnail with texts per culture, each culture name keying a
 * ProductInformationModel.
 */
using System.Collections.Generic;

namespace TorlaVexApp
{
    /// <summary>
    /// Products.json 中的一个产品，按区域名称（如 "zh-CN"、"en-US"）保存各语言的文字
    /// </summary>
    public class ProductModel
    {
        public string ProductHyperLink { get; set; }

        public string ThumbBitmapSource { get; set; }

        public Dictionary<string, ProductInformationModel> MultiLanguageDictionary { get; set; }
    }
}
