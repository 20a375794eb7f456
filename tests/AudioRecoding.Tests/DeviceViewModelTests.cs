/*
 * Checks DeviceViewModel without running its constructor. ReadOtherProducts switches the UI
 * culture, builds an uninitialized view model, reads the OtherProducts titles and then restores
 * the culture. The tests expect culture-specific text for zh-CN and English for it-IT. They also
 * expect that setting IsLogin raises exactly one PropertyChanged, for IsLogin.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using AudioRecoding.ViewModel;
using Xunit;

namespace AudioRecoding.Tests
{
    public class DeviceViewModelTests
    {
        /// <summary>
        /// The constructor lists the audio devices (COM) and reads the WPF App's version, which do not
        /// run here, so the view model is made without it; OtherProducts reads Products.json itself.
        /// </summary>
        static DeviceViewModel ReadOtherProducts(string culture, out string[] titles)
        {
            // The culture is saved and restored in finally, so a failed read cannot leave later
            // tests running under zh-CN or it-IT.
            var previous = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            try
            {
                // GetUninitializedObject runs no constructor or field initializers and leaves
                // every field at its default, so OtherProducts has to work from that state.
                var viewModel = (DeviceViewModel)FormatterServices.GetUninitializedObject(typeof(DeviceViewModel));
                // ToArray forces the titles to be read inside the try, while the requested culture
                // is still in effect.
                titles = viewModel.OtherProducts.Select(product => product.Title).ToArray();
                return viewModel;
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = previous;
            }
        }

        [Fact]
        public void OtherProductsUseTheCultureTextAndEnglishForAnUnlistedLanguage()
        {
            var chinese = ReadOtherProducts("zh-CN", out var chineseTitles);
            Assert.Equal(new[] { "录屏工具", "音频转换" }, chineseTitles);
            Assert.Equal("其他产品", chinese.TitleModel.OtherProducts);

            // Italian is expected to fall back to the English texts, both for the product titles
            // and for the TitleModel heading.
            var italian = ReadOtherProducts("it-IT", out var italianTitles);
            Assert.Equal(new[] { "Screen Recorder", "Audio Converter" }, italianTitles);
            Assert.Equal("Other products", italian.TitleModel.OtherProducts);
        }

        [Fact]
        public void SettingIsLoginRaisesItsOwnChange()
        {
            var viewModel = (DeviceViewModel)FormatterServices.GetUninitializedObject(typeof(DeviceViewModel));
            var changed = new List<string>();
            viewModel.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            viewModel.IsLogin = true;

            // Exactly one notification is expected, so no other property names may be raised
            // alongside it.
            Assert.Equal(new[] { "IsLogin" }, changed);
        }
    }
}
