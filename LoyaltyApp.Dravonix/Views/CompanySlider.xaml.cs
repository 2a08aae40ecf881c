/*
 * Loads a customer's campaigns from a JSON web service and turns them into an image carousel with
 * indicator dots and a list of tappable campaign cards. The constructor starts WebService, which
 * posts the request, builds slide URLs from the '#'-separated SliderUrl, and binds them to
 * ImageSlider before ImageViewCreate adds one dot per slide. Because the dots are created from
 * Images.Count, dot index i matches carousel position i, which ImageSlider_PositionSelected relies
 * on to highlight the current dot. For each slide and campaign image, RemoteFileExists decides
 * whether a prefixed variant of the file is used. Campaign cards go to KampanyalarLayout through
 * tip1 or tip3, and menu URLs are appended to the shared SystemParameters.MenuUrls.
 */
using FFImageLoading.Forms;
using Loyalty.Dto.Enums;
using Loyalty.Dto.Helpers;
using Loyalty.Dto.Integration;
using Loyalty.Dto.Objects;
using Newtonsoft.Json;
using Plugin.InputKit.Shared.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Dravonix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanySlider : ContentView
    {
        /// <summary>
        /// Item type bound to the carousel; each instance holds one full slide image URL.
        /// </summary>
        public class ImagesClass
        {
            public string ImageUrl { get; set; }
        }
        /// <summary>
        /// Dot images in display order; position i in this list is the dot for carousel item i.
        /// </summary>
        List<Image> ImageViewList { get; set; } = new List<Image>();
        /// <summary>
        /// Carousel source; it is filled during WebService and only assigned to ImageSlider once
        /// every slide URL has been checked.
        /// </summary>
        ObservableCollection<ImagesClass> Images = new ObservableCollection<ImagesClass>();
        public CompanySlider()
        {
            InitializeComponent();
            cuzdanstack.BackgroundColor = Color.FromHex(SystemParameters.GenelRenkKodu);
            ImageSlider.WidthRequest = Application.Current.MainPage.Width;
            stackIndicators.WidthRequest = Application.Current.MainPage.Width;
            // Starts the network fetch without waiting for it; the carousel, the dots and the
            // campaign cards are filled when the requests, including each HEAD check, finish.
            WebService();
            // Position changes before the dots exist find an empty dot list.
            ImageSlider.PositionChanged += ImageSlider_PositionSelected;
        }
        /// <summary>
        /// Slider'da geçişi tanımlar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImageSlider_PositionSelected(object sender, PositionChangedEventArgs e)
        {
            // Comparing the two ToString results is the same as comparing i with the position as
            // integers, so exactly one dot gets the selected image when the position is within
            // range.
            var pos = e.CurrentPosition;
            for (int i = 0; i < ImageViewList.Count; i++)
            {
                if (i.ToString() == pos.ToString()) ImageViewList[i].Source = "selectedcircle.png";
                else ImageViewList[i].Source = "unselectedcircle.png";
            }
        }
        /// <summary>
        /// Slider'ın altındaki noktacık sayılarını oluşturur. 10'ar piksel aralıklar ile yerine göre yan yana dizer.
        /// </summary>
        /// <param name="adet"></param>
        public void ImageViewCreate(int adet)
        {
            // Each call adds a new row of dots and appends to ImageViewList. It is only called
            // once per WebService run, so the list and the slides stay the same length.
            var imageView = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            // Reserves 13 units per dot: 10 for the image and 3 for its right margin.
            imageView.WidthRequest = adet * 13;
            for (int i = 0; i < adet; i++)
            {
                var image = new Image
                {
                    HeightRequest = 10,
                    WidthRequest = 10,
                    Margin = new Thickness(0, 0, 3, 0),
                    Source = i == 0 ? "selectedcircle.png" : "unselectedcircle.png"
                };
                imageView.Children.Add(image);
                ImageViewList.Add(image);
            }
            stackIndicators.Children.Add(imageView);

        }

        /// <summary>
        /// Web servis isteğini atar ve atanan slider adedine göre slider'ı oluşturur.
        /// Ayrıca kampanyalar sayfasında gözükmesi için bir düğüm oluşturur.
        /// </summary>
        public async void WebService()
        {
            // The request carries the service login, the company id and the current user's id, and
            // is sent as the JSON body of the POST.
            var istek = new KampanyaListeleIstek();
            istek.skb = new ServisKullaniciBilgileri();
            istek.skb.KullaniciAdi = "<service-user>";
            istek.skb.Sifresi = "<service-password>";
            istek.skb.FirmaBilgi = SystemParameters.FirmaId;
            istek.MusteriId = SystemParameters.UserInfo.Id;
            var data = JsonConvert.SerializeObject(istek);
            var url = SystemParameters.BaseUrl + "/Kampanya/Listele";
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                try
                {

                    // The JSON is written to the request stream before the response is requested;
                    // HttpWebRequest sends the body as part of GetResponseAsync.
                    using (var streamWriter = new StreamWriter(await httpWebRequest.GetRequestStreamAsync()))
                    {
                        streamWriter.Write(data);

                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                    // A non-success HTTP status makes GetResponseAsync throw a WebException, which
                    // the middle catch absorbs, so nothing is shown for a failed call.
                    var httpResponse = (HttpWebResponse)await httpWebRequest.GetResponseAsync();
                    using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        try
                        {
                            // If the JSON cannot be parsed, or if SliderUrl or MenuUrl is null,
                            // the exception lands in the innermost catch. Everything already added
                            // to the view stays, and the rest is skipped.
                            var sonuc = JsonConvert.DeserializeObject<KampanyaListeleSonuc>(result);
                            var kampanyaList = sonuc.Kampanyalar;
                            // Empty pieces from the split are skipped below, so "a.jpg##b.jpg#"
                            // yields two slides.
                            var sliderUrls = sonuc.SliderUrl.Split('#');
                            for (int i = 0; i < sliderUrls.Count(); i++)
                            {
                                var imagesClass = new ImagesClass();
                                var image = sliderUrls[i];
                                if (!string.IsNullOrEmpty(image))
                                {
                                    var imageUrl = SystemParameters.ImagePathUrl + image;
                                    // For "img/x.jpg" the candidate path becomes
                                    // "img/2xslider_x.jpg". Replace changes every occurrence of
                                    // the name in the path, not only the last segment.
                                    var dosyaAdi = System.IO.Path.GetFileName(image);
                                    var yeniDosyaAdi = "2xslider_" + dosyaAdi;
                                    var checkurl = SystemParameters.ImagePathUrl + image.Replace(dosyaAdi, yeniDosyaAdi);
                                    // Uses the prefixed variant only if a HEAD request returns
                                    // 200; otherwise it keeps the plain path. This adds one
                                    // request for each slide.
                                    if (await RemoteFileExists(checkurl))
                                    {
                                        image = image.Replace(dosyaAdi, yeniDosyaAdi);
                                        imageUrl = SystemParameters.ImagePathUrl + image;
                                    }
                                    imagesClass.ImageUrl = imageUrl;
                                    Images.Add(imagesClass);
                                }
                            }
                            // Binding happens after the loop, so the carousel gets the final list
                            // at once. The dots are created right after with the same count.
                            ImageSlider.ItemsSource = Images;
                            ImageViewCreate(Images.Count);
                            // Unlike the slider list, empty pieces are not filtered here. A
                            // trailing '#' adds an empty string to MenuUrls, and each WebService
                            // run appends again instead of replacing.
                            var menuUrls = sonuc.MenuUrl.Split('#');
                            for (int i = 0; i < menuUrls.Count(); i++)
                            {
                                SystemParameters.MenuUrls.Add(menuUrls[i]);
                            }
                            // A null campaign list still leaves the slider and menu URLs in place;
                            // only the cards are skipped.
                            if (kampanyaList != null)
                            {
                                foreach (var item in kampanyaList)
                                {
                                    string resim = "";
                                    // With no Resim the card image source stays the empty string,
                                    // so no remote check is made.
                                    if (item.Resim != null)
                                    {
                                        resim = SystemParameters.ImagePathUrl + item.Resim;
                                        var dosyaAdi = System.IO.Path.GetFileName(item.Resim);
                                        // Same variant lookup as for slides, but with the
                                        // "4xkampanya_" prefix. On success item.Resim itself is
                                        // rewritten to the prefixed path.
                                        var yeniDosyaAdi = "4xkampanya_" + dosyaAdi;
                                        var checkurl = SystemParameters.ImagePathUrl + item.Resim.Replace(dosyaAdi, yeniDosyaAdi);
                                        if (await RemoteFileExists(checkurl))
                                        {
                                            item.Resim = item.Resim.Replace(dosyaAdi, yeniDosyaAdi);
                                            resim = SystemParameters.ImagePathUrl + item.Resim;
                                        }
                                    }
                                    // The note text is only filled for XYAlinca campaigns with a
                                    // positive Deger. Any other XYAlinca campaign still gets its
                                    // note frame in tip1, but with empty text.
                                    string bildirim = "";
                                    if (item.KampanyaTipi == KampanyaTipi.XYAlinca)
                                    {
                                        if (item.Deger > 0)
                                        {
                                            if (item.ToplamBonus > 0)
                                            {
                                                // With Deger 100 and ToplamBonus 250 the note says 2
                                                // can be used, with 100 it says 1; with ToplamBonus
                                                // 60 it says 40 more points are needed.
                                                if (item.ToplamBonus >= item.Deger)
                                                {
                                                    bildirim = "Bu kampanyadan " + Math.Floor(item.ToplamBonus / item.Deger).ToString() + " adet kullanabilirsiniz.";
                                                }
                                                else
                                                {
                                                    bildirim = "Bu kampanyayı " + (item.Deger - item.ToplamBonus).ToString() + " puan daha kazandıktan sonra kullanabilirsiniz.";
                                                }
                                            }
                                            else
                                            {
                                                bildirim = "Bu kampanyayı " + item.Deger.ToString() + " puan daha kazandıktan sonra kullanabilirsiniz.";
                                            }
                                        }
                                    }
                                    // Only design types 0 and 1 produce a card; any other
                                    // TasarimTipi value adds nothing for that campaign.
                                    if (item.TasarimTipi == 0)
                                    {
                                        tip1(item.Id, item.Adi, item.Aciklama, resim, item.BitisTarihi, item.KampanyaTipi, bildirim);
                                    }
                                    else if (item.TasarimTipi == 1)
                                    {
                                        tip3(item.Id, resim, item.Adi);
                                    }

                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Kampanyaların tasarımları için alt bölüm oluşturur. Title, subtitle bölümü için.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="subTitle"></param>
        /// <param name="image"></param>
        /// <param name="bitistarihi"></param>
        public void tip1(int id, string title, string subTitle, string image, LdateTime bitistarihi, KampanyaTipi kampanyaTipi, string bildirim)
        {
            // Builds a fixed 150-unit card with the title and a three-line truncated description
            // on the left and the campaign image on the right.
            var frame = new Frame
            {
                Margin = new Thickness(5, 8, 5, 0),
                HeightRequest = 150,
                Padding = 0,
                HasShadow = true
            };
            StackLayout stackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };
            StackLayout stackLayout2 = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.StartAndExpand, Padding = new Thickness(5), VerticalOptions = LayoutOptions.FillAndExpand };
            CachedImage cachedImage = new CachedImage { Source = image, WidthRequest = 200, HorizontalOptions = LayoutOptions.EndAndExpand, ErrorPlaceholder = "errorplaceholder.png", LoadingPlaceholder = "placeholder.png" };
            var label1 = new Label { Text = title, FontSize = 18, FontAttributes = FontAttributes.Bold, TextColor = Color.Black };
            var label2 = new Label { Text = subTitle, FontSize = 14, MaxLines = 3, LineBreakMode = LineBreakMode.TailTruncation, WidthRequest = 300 };
            stackLayout2.Children.Add(label1);
            stackLayout2.Children.Add(label2);


            var recognizer2 = new TapGestureRecognizer();
            // The handler captures this card's id, so each card opens the detail page of its own
            // campaign through the view's Navigation.
            recognizer2.Tapped += async (s, e) =>
            {
                await Navigation.PushAsync(new KampanyaDetayPage(id));
            };
            frame.GestureRecognizers.Add(recognizer2);
            stackLayout.Children.Add(stackLayout2);
            stackLayout.Children.Add(cachedImage);
            frame.Content = stackLayout;


            // Cards are appended in the order the service returned them, after any cards already
            // in KampanyalarLayout.
            KampanyalarLayout.Children.Add(frame);
            // For XYAlinca campaigns a second, 100-unit frame with the same title and the points
            // note is added directly after the card. Its zero top margin keeps it against the card
            // above.
            if (kampanyaTipi == KampanyaTipi.XYAlinca)
            {
                var frame2 = new Frame
                {
                    Margin = new Thickness(5, 0, 5, 0),
                    HeightRequest = 100,
                    Padding = 0,
                    HasShadow = true
                };
                StackLayout stackLayout3 = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
                StackLayout stackLayout4 = new StackLayout { Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.StartAndExpand, Padding = new Thickness(5), VerticalOptions = LayoutOptions.FillAndExpand };
                // Uses a bundled icon rather than the campaign image, so only the bildirim text
                // differs between these note frames.
                CachedImage cachedImage2 = new CachedImage { Source = "pronoti.png", WidthRequest = 30, HeightRequest = 30, HorizontalOptions = LayoutOptions.EndAndExpand, ErrorPlaceholder = "errorplaceholder.png", LoadingPlaceholder = "placeholder.png" };
                var bildirimBaslik = new Label { Text = title, FontSize = 18, FontAttributes = FontAttributes.Bold, TextColor = Color.Black };
                var bildirimLabel = new Label { Text = bildirim, FontSize = 14, MaxLines = 3, LineBreakMode = LineBreakMode.TailTruncation };
                stackLayout4.Children.Add(bildirimBaslik);
                stackLayout4.Children.Add(bildirimLabel);

                stackLayout3.Children.Add(cachedImage2);
                stackLayout3.Children.Add(stackLayout4);
                frame2.Content = stackLayout3;
                KampanyalarLayout.Children.Add(frame2);
            }
        }
        /// <summary>
        /// Design type 1: a full-width card showing only the campaign image. The title is accepted
        /// but not displayed, and a tap opens the same detail page as tip1.
        /// </summary>
        public void tip3(int id, string image, string title)
        {
            var frame = new Frame
            {
                Margin = new Thickness(5, 8, 5, 8),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 0
            };
            CachedImage cachedImage = new CachedImage
            {
                Source = image,
                ErrorPlaceholder = "errorplaceholder.png",
                LoadingPlaceholder = "placeholder.png",
                Margin = 0
            };
            var recognizer2 = new TapGestureRecognizer();
            recognizer2.Tapped += async (s, e) =>
            {
                await Navigation.PushAsync(new KampanyaDetayPage(id));
            };
            frame.GestureRecognizers.Add(recognizer2);
            frame.Content = cachedImage;
            KampanyalarLayout.Children.Add(frame);
        }
        /// <summary>
        /// Web servis isteğine kampanya geldiğinde resmin slider resmi olup olmadığını kontrol eder.
        /// </summary>
        /// <param name="url"></param>
        async Task<bool> RemoteFileExists(string url)
        {
            try
            {
                // A HEAD request fetches only the status and headers, so the existence check does
                // not download the image.
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "HEAD";
                // A 404 or other error status throws a WebException here instead of returning a
                // response, so it reaches the catch.
                HttpWebResponse response = await request.GetResponseAsync() as HttpWebResponse;
                // StatusCode is read before the response is closed; a closed response can no
                // longer be read.
                bool ok = (response.StatusCode == HttpStatusCode.OK);
                response.Close();
                return ok;
            }
            catch
            {
                // Every failure counts as "missing": error statuses, network errors, and a URL
                // that does not yield an HttpWebRequest (the null cast fails on the next line).
                // The caller then keeps the plain path.
                return false;
            }
        }
    }
}
