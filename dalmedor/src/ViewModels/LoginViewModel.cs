/*
 * Builds the login screen's banner carousel. The constructor fetches the start-page banners
 * synchronously, drops those without an image and removes repeats with the same image and link.
 * Title, visibility, looping, peek inset and slideshow timing are then derived from the resulting
 * list.
 */
using System;
using System.Collections.Generic;
using dalmedor.Models;
using dalmedor.Services;
using Xamarin.Forms;

namespace dalmedor.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        public bool BannerListVisible { get; }
        public string BannerTitle { get; }
        public List<Banner> BannerList { get; }
        public int BannerPosition { get; set; }
        /// <summary>
        /// Automatic sliding is off (0) when the device asks for reduced motion.
        /// </summary>
        public int SlideShowDuration { get { return (DependencyService.Get<ISettingsHelper>().IsReduceMotionEnabled() ? 0 : 2500); } }
        /// <summary>
        /// For example, a display width of 750 gives (750 - 250) / 2 - 10 = 240.
        /// </summary>
        public double PeekInset { get { return ((App.DisplayWidthPx - 250d) / 2d) - 10d; } }
        public bool BannerLoop { get { return this.BannerList.Count > 1; } }
        public string CopyrightText { get; }

        public LoginViewModel()
        {
            List<Banner> tmpBannerList = ApiService.GetStartPageBanners(App.ORG_ID);
            tmpBannerList = tmpBannerList.FindAll(o => !string.IsNullOrEmpty(o.ImageUrl));

            List<Banner> bannerList = new List<Banner>();
            foreach (Banner banner in tmpBannerList)
            {
                // Keeps the first banner for each image and link pair.
                List<Banner> exists = bannerList.FindAll(o => o.ImageUrl == banner.ImageUrl && o.LinkUrl == banner.LinkUrl);
                if (exists.Count == 0)
                {
                    bannerList.Add(banner);
                }
            }
            this.BannerList = bannerList;

            // Singular title for exactly one banner, plural otherwise.
            this.BannerTitle = ((this.BannerList.Count == 1) ? "Virtuellt" : "Virtuella") + " lopp i appen";
            this.BannerPosition = 0;
            this.BannerListVisible = (this.BannerList.Count > 0);
            this.CopyrightText = $"© {DateTime.Now:yyyy} Exempelföretaget";
        }
    }
}
