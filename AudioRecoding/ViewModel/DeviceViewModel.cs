/*
 * Builds the list of audio capture devices a user can pick and exposes the links, login and
 * other-product data that the window binds to. DeviceChangeAction reads active capture endpoints,
 * keeps those that WaveIn also reports, and selects the first one. If none match, it selects a
 * placeholder and sets AudioIsEnable to false. OtherProducts loads lazily on first read, through
 * InitLoadOtherProducts, from Products.json in the localized language.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Common.Core;
using Newtonsoft.Json;
using AudioRecoding.View;
using GalaSoft.MvvmLight.Command;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using TorlaVex.Pay;
using TorlaVexApp;

namespace AudioRecoding.ViewModel
{
    public class DeviceViewModel : ViewModelBase
    {
        /// <summary>
        /// Replaced as a whole by each DeviceChangeAction run rather than edited in place, so
        /// bindings see one change notification per refresh.
        /// </summary>
        private ObservableCollection<AudioDeviceViewModel> audioDeviceViewModels;


        public ObservableCollection<AudioDeviceViewModel> AudioDeviceViewModels
        {
            get { return audioDeviceViewModels; }
            set { Set(ref audioDeviceViewModels, value); }
        }



        private AudioDeviceViewModel selectedAudioDevice;


        public AudioDeviceViewModel SelectedAudioDevice
        {
            get { return selectedAudioDevice; }
            set { Set(ref selectedAudioDevice, value); }
        }
        private bool islogin;

        public bool IsLogin
        {
            get { return islogin; }
            set { Set(ref islogin, value); }
        }

        private string versionnumber = App.PackageVersion.ToString(3);

        public string VersionNumber
        {
            get { return versionnumber; }
            set { Set(ref versionnumber, value); }
        }


        /// <summary>
        /// The device list is filled once here; later refreshes must call DeviceChangeAction again.
        /// </summary>
        public DeviceViewModel()
        {
           
            DeviceChangeAction();
        }
        /// <summary>
        /// Each call rebuilds the list from scratch and resets the selection to the first matching
        /// device, so an earlier user choice is not kept.
        /// </summary>
        public void DeviceChangeAction()
        {
            List<AudioDeviceViewModel> audioDeviceViewModels = new List<AudioDeviceViewModel>();
            using var enumerator = new MMDeviceEnumerator();
            // Only active endpoints: disabled, unplugged or absent ones cannot be recorded.
            foreach (MMDevice endpoint in enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active))
            {
                // An exception while checking one endpoint skips only that endpoint; the rest are
                // still examined.
                try
                {
                    for (int i = 0; i < WaveInEvent.DeviceCount; i++)
                    {
                        var capture = WaveInEvent.GetCapabilities(i);
                        // An endpoint is kept once when its friendly name begins with the product
                        // name of a WaveIn capture device, so only capture endpoints that WaveIn
                        // also reports are listed.
                        if (endpoint.FriendlyName.StartsWith(capture.ProductName))
                        {
                            AudioDeviceViewModel audioDeviceViewModel = new AudioDeviceViewModel();
                            audioDeviceViewModel.ThisDevice = endpoint;
                            audioDeviceViewModel.Description = endpoint.FriendlyName;
                            audioDeviceViewModels.Add(audioDeviceViewModel);
                            break;
                        }
                    }
                }
                catch (Exception)
                {

                }
            }

            // With no matching device, a single placeholder entry stands in. Its ThisDevice stays
            // unset and its Description is the localized "NullCaptureDevice" text. Code that reads
            // ThisDevice should check AudioIsEnable first.
            if (audioDeviceViewModels.Count == 0)
            {
                AudioDeviceViewModel audioDeviceViewModel = new AudioDeviceViewModel();
                audioDeviceViewModel.Description = LanguageHelper.GetValue("NullCaptureDevice");
                AudioIsEnable = false;
                // The selection is set before the collection is replaced, and it is the same
                // instance added to the new list, so the bound selection is present in the new
                // list.
                SelectedAudioDevice = audioDeviceViewModel;
                audioDeviceViewModels.Add(audioDeviceViewModel);
            }
            else
            {
                AudioIsEnable = true;
                SelectedAudioDevice = audioDeviceViewModels[0];
            }
            AudioDeviceViewModels = new ObservableCollection<AudioDeviceViewModel>(audioDeviceViewModels);
        }
        private bool audioIsEnable;

        public bool AudioIsEnable
        {
            get { return audioIsEnable; }
            set { Set(ref audioIsEnable, value); }
        }

        /// <summary>
        /// Each read of a command property builds a new RelayCommand instance.
        /// </summary>
        public RelayCommand OfficeWebsiteCommand
        {
            get
            {
                return new RelayCommand(() => { Process.Start("https://www.sample-apps.example/cn/"); });
            }
        }

        public RelayCommand<Product> OpenOtherProductCommand
        {
            get
            {
                // The command parameter supplies the Product, and its StoreAddress is started as a
                // process.
                return new RelayCommand<Product>(obj => { Process.Start(obj.StoreAddress); });
            }
        }

        public RelayCommand LoginCommand
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    PayManager.ShowUserInfoAsync();
                });
            }

        }
        private TitleModel titleModel;
        public TitleModel TitleModel
        {
            get { return titleModel; }
            set { Set(ref titleModel, value); }
        }


        /// <summary>
        /// Each entry's text is chosen by matching the app language against a fixed culture list.
        /// Missing or unmatched languages fall back to the product's "en-US" entry. Every product
        /// in Products.json therefore needs an "en-US" key, because the dictionary indexer throws
        /// KeyNotFoundException otherwise.
        /// </summary>
        public void InitLoadOtherProducts()
        {
            var products = JsonConvert.DeserializeObject<List<ProductModel>>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Products.json")));
            var lang = LanguageHelper.GetLanguage(LanguageHelper.Getlanguage);
            TitleModel = ProductService.GetTitleModel(lang);
            var cultureNames = new List<string>() { "zh-CN", "ja-JP", "ko-KR", "ru-RU", "fr-FR", "de-DE", "th-TH", "vi-VN", "es-ES", "pt-PT", "en-US" };
            // Find returns the first culture whose name starts with lang. For example, "fr" gives
            // "fr-FR", while "it" matches nothing, gives null, and so falls back to "en-US". List
            // order decides which culture wins when several share a prefix.
            lang = cultureNames.Find(item => item.StartsWith(lang));
            List<Product> productList = new List<Product>();
            foreach (var item in products)
            {
                ProductInformationModel productInformation = null;
                if (lang != null && item.MultiLanguageDictionary.Keys.Contains(lang))
                {
                    productInformation = item.MultiLanguageDictionary[lang];
                }
                else
                {
                    productInformation = item.MultiLanguageDictionary["en-US"];
                }
                productList.Add(new Product()
                {
                    Title = productInformation.DisplayName,
                    Description = productInformation.Description,
                    StoreAddress = item.ProductHyperLink,
                    Image = item.ThumbBitmapSource
                });
            }
            OtherProducts = new ObservableCollection<Product>(productList);
        }
        private ObservableCollection<Product> otherProducts;

        /// <summary>
        /// Reading this while the field is null triggers the load, so assigning null makes the next
        /// read reload Products.json.
        /// </summary>
        public ObservableCollection<Product> OtherProducts
        {
            get
            {
                if (otherProducts == null)
                {
                    InitLoadOtherProducts();
                }
                return otherProducts;
            }
            set { Set(ref otherProducts, value); }
        }
    }
}
