/*
 * Shows a list of spending records for the current user, fetched from a JSON web service and drawn
 * as rows in MainLayout. The constructor clears MainLayout and then calls Starting, which picks
 * one of two fetch methods: one for a single subeId, one for the whole customer history. Each
 * fetch posts a HarcamaIstek to SystemParameters.BaseUrl and deserializes the body as
 * HarcamaSonuc. It passes each HarcamaDto to tip1, which appends one row, so rows appear in
 * response order. The request blocks until the server answers, and every failure is caught with no
 * rows shown.
 */
using FFImageLoading.Forms;
using Loyalty.Dto.Integration;
using Loyalty.Dto.Objects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;

namespace LoyaltyApp.Dravonix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpendingPage : ContentPage
    {
        /// <summary>
        /// tekSube chooses which endpoint fills the page. When it is false, 0 is passed as subeId,
        /// but Starting never reads it on that path.
        /// </summary>
        public SpendingPage(Boolean tekSube, int subeId)
        {
            InitializeComponent();
            if (tekSube == true)
            {
                // Clearing before loading removes whatever the XAML put inside MainLayout. Without
                // it, the fetched rows would be added after those children.
                Stoping();
                Starting(true, subeId);
            }
            else
            {
                Stoping();
                Starting(false, 0);
            }
        }
        /// <summary>
        /// Starting only appends rows and never clears. Calling it a second time without Stoping
        /// first would add a second copy of every row.
        /// </summary>
        internal void Starting(Boolean teksube, int subeId)
        {
            // When teksube is true, the request uses the given subeId. Otherwise the customer id
            // comes from SystemParameters.UserInfo, which must already be set or this line throws
            // before any request is sent.
            if (teksube == true)
                WebServiceTekSube(subeId);
            else
                WebService(SystemParameters.UserInfo.Id);
        }
        /// <summary>
        /// Stoping removes every child of MainLayout, which includes the rows added by tip1.
        /// </summary>
        internal void Stoping()
        {
            MainLayout.Children.Clear();
        }

        /// <summary>
        /// Fetches the records for one subeId and draws a row for each. It differs from WebService
        /// only in the endpoint path and in setting istek.subeId.
        /// </summary>
        private void WebServiceTekSube(int subeId)
        {
            // The request has a service login block (skb), the firm id and the customer id. The
            // server gets it as one JSON object.
            HarcamaIstek istek = new HarcamaIstek();
            istek.skb = new ServisKullaniciBilgileri();
            istek.skb.KullaniciAdi = "demo-user";
            istek.skb.Sifresi = "<service-password>";
            istek.skb.FirmaBilgi = SystemParameters.FirmaId;
            istek.musteriId = SystemParameters.UserInfo.Id;
            istek.subeId = subeId;

            // Newtonsoft uses default settings here, so the JSON property names match the
            // HarcamaIstek member names exactly, including the lower-case skb, musteriId and
            // subeId.
            string postData = JsonConvert.SerializeObject(istek);
            string action = SystemParameters.BaseUrl + "/Harcama/SubeGetir";
            // This outer try covers WebRequest.Create, which throws when BaseUrl plus the path is
            // not a valid URI.
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(action);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                try
                {
                    // The request body must be fully written and the stream closed before
                    // GetResponse is called. Disposing the writer closes the underlying request
                    // stream.
                    using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        streamWriter.Write(postData);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                    // GetResponse blocks the calling thread until the server answers. When called
                    // from the constructor, this means the page cannot finish building until then.
                    // A non-success HTTP status raises a WebException, which the middle catch
                    // swallows, leaving the page empty.
                    var response = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        try
                        {
                            // A body of "null" makes DeserializeObject return null, so reading
                            // Harcama throws NullReferenceException. The catch below absorbs that.
                            // If an exception is raised partway through the loop, the rows added
                            // before it stay on screen.
                            HarcamaSonuc harcamaSonuc = JsonConvert.DeserializeObject<HarcamaSonuc>(result);
                            List<HarcamaDto> harcamalar = harcamaSonuc.Harcama;
                            // A missing or null Harcama list and an empty list both leave
                            // MainLayout with no rows.
                            if (harcamalar != null)
                            {
                                foreach (HarcamaDto harcama in harcamalar)
                                {
                                    int id = harcama.Id;
                                    Double harcamaTutariKazanilan = harcama.KazanilanBonus;
                                    Double harcamaTutari = harcama.KullanilanBonus;
                                    string subeAdi = harcama.SubeAdi;
                                    // Tarih and ToplamTutar become text through their
                                    // parameterless ToString. For date and number types, that
                                    // follows the device's current culture.
                                    string subeTarih = harcama.Tarih.ToString();
                                    string adisyonNo = harcama.AdisyonNo;
                                    string tutar = harcama.ToplamTutar.ToString();
                                    // The arguments are positional. Earned bonus comes before used
                                    // bonus, and swapping them would flip the signs and colors
                                    // tip1 shows.
                                    tip1(id, harcamaTutariKazanilan,harcamaTutari,subeAdi, subeTarih, adisyonNo, tutar);
                                }
                            }
                        }
                        catch (Exception Ex)
                        {
                        }
                    }
                }
                catch (Exception Ex)
                {
                }
            }
            catch (Exception Ex)
            {
            }
        }
        /// <summary>
        /// Fetches the full spending list for musteriId from "/Harcama/Getir". It builds the same
        /// request as WebServiceTekSube, except subeId is left at its default.
        /// </summary>
        public void WebService(int musteriId) // Harcamalar
        {
            HarcamaIstek istek = new HarcamaIstek();
            istek.skb = new ServisKullaniciBilgileri();
            istek.skb.KullaniciAdi = "demo-user";
            istek.skb.Sifresi = "<service-password>";
            istek.skb.FirmaBilgi = SystemParameters.FirmaId;
            // Starting passes SystemParameters.UserInfo.Id here, but any customer id can be given
            // by a caller.
            istek.musteriId = musteriId;

            string postData = JsonConvert.SerializeObject(istek);
            string action = SystemParameters.BaseUrl + "/Harcama/Getir";
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(action);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                try
                {
                    using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        streamWriter.Write(postData);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                    // This blocks the same way as in WebServiceTekSube. Network and HTTP-status
                    // failures end in the middle catch with nothing drawn.
                    var response = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        try
                        {
                            // The same null handling applies as in WebServiceTekSube. A null body
                            // or a null list draws nothing, and an exception partway through keeps
                            // the rows already added.
                            HarcamaSonuc harcamaSonuc = JsonConvert.DeserializeObject<HarcamaSonuc>(result);
                            List<HarcamaDto> harcamalar = harcamaSonuc.Harcama;
                            if (harcamalar != null)
                            {
                                foreach (HarcamaDto harcama in harcamalar)
                                {
                                    int id = harcama.Id;
                                    Double harcamaTutariKazanilan = harcama.KazanilanBonus;
                                    Double harcamaTutari = harcama.KullanilanBonus;
                                    string subeAdi = harcama.SubeAdi;
                                    string subeTarih = harcama.Tarih.ToString();
                                    string adisyonNo = harcama.AdisyonNo;
                                    string tutar = harcama.ToplamTutar.ToString();
                                    // Rows are appended in the order the server returns them. This
                                    // method does no sorting.
                                    tip1(id, harcamaTutariKazanilan, harcamaTutari, subeAdi, subeTarih, adisyonNo, tutar);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception Ex)
                {
                }
            }
            catch (Exception Ex)
            {
            }
        }
        /// <summary>
        /// Builds a tappable card for one record and appends its Frame to MainLayout. Inside the
        /// card, a single horizontal stack holds these in order: the sube name, the date, a
        /// divider, an optional bonus column, and the total column. Tapping the card pushes
        /// KampanyaDetayPage with the record id onto this page's Navigation stack.
        /// </summary>
        public void tip2(int id,double kazanilanbonus,double kullanilanbonus, string subeadi, string tarih, string adisyonNo, string toplam)
        {
            Frame detailFrame = new Frame
            {
                Padding = 0,
                Margin = new Thickness(5,8,5,8),
            };

            StackLayout LayoutD = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
            };

            StackLayout layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            StackLayout layout2 = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
            };
            StackLayout layout3 = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
            };
            StackLayout layout4 = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
            };
            StackLayout layout5 = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
            };
            // A null subeadi throws NullReferenceException here. When reached from the fetch
            // loops, the inner catch swallows it and the remaining records are not drawn.
            Label subeAdi = new Label
            {
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                Text = subeadi.ToString(),
            };
            Label tarihLabel = new Label
            {
                FontSize = 12,
                TextColor = Color.Orange,
                Text = tarih,
            };
            BoxView line_6 = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Gray,
            };
            BoxView line_2 = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Gray,
            };


            Label harcamaTutariKazanilan = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Text = kazanilanbonus.ToString()
            };
            Label harcamaTutari = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Text = kullanilanbonus.ToString()
            };
            // The combined label puts both values in one string. For example, earned 5 and used 2
            // gives "+5 -2".
            Label hepsi = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Text = "+"+kazanilanbonus.ToString() + " -" + kullanilanbonus.ToString()
            };
            // The total text is used as given, with the lira sign appended. For example, "120.5"
            // becomes "120.5₺".
            Label harcamaMiktar = new Label
            {
                FontSize = 14,
                TextColor = Color.Green,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Text = toplam + "₺",
            };

            Label bonusTexti = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Text = "Kazanılan Bonus:"
            };
            Label bonusTexti2 = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Text = "Kullanılan Bonus:"
            };
            Label bonusTexti3 = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Text = "Bonus:",
            };
            Label tutarTexti = new Label
            {
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Text = "Toplam Tutar:",
                TextColor = Color.Green,
            };

            layout.Children.Add(subeAdi);
            layout.Children.Add(tarihLabel);
            layout.Children.Add(line_2);
            // Exactly one bonus branch runs, chosen by which values are positive. Earned 5 and
            // used 2 takes the combined column. Earned 5 and used 0 takes the earned column.
            // Earned 0 and used 3 takes the used column. Zero or negative for both adds no bonus
            // column, and then line_6 is not added either.
            if (kazanilanbonus > 0 && kullanilanbonus>0)
            {
                layout5.Children.Add(bonusTexti3);
                layout5.Children.Add(hepsi);
                layout.Children.Add(layout5);
            }
            else if(kazanilanbonus > 0)
            {
                layout2.Children.Add(bonusTexti);
                layout2.Children.Add(harcamaTutariKazanilan);
                layout.Children.Add(layout2);
                // line_6 follows a single-value bonus column. The combined branch has no matching
                // divider.
                layout.Children.Add(line_6);
            }
            else if(kullanilanbonus > 0)
            {
                layout3.Children.Add(bonusTexti2);
                layout3.Children.Add(harcamaTutari);
                layout.Children.Add(layout3);
                layout.Children.Add(line_6);
            }
            // The total column is added last in every branch, so it always ends the row.
            layout4.Children.Add(tutarTexti);
            layout4.Children.Add(harcamaMiktar);
            layout.Children.Add(layout4);
            // This replaces the uniform padding of 2 from the initializer. The row now has 10 on
            // the left and 40 on the right.
            layout.Padding = new Thickness(10, 2, 40, 2);
            var tap = new TapGestureRecognizer();
            // The handler captures this record's id. Each tap starts a new navigation, so repeated
            // taps can push several detail pages.
            tap.Tapped += async (s, e) => { await Navigation.PushAsync(new KampanyaDetayPage(id)); };
            detailFrame.GestureRecognizers.Add(tap);
            LayoutD.Children.Add(layout);
            detailFrame.Content = LayoutD;


            MainLayout.Children.Add(detailFrame);
        }
        /// <summary>
        /// Builds a compact row for one record and places it in MainLayout. The horizontal stack
        /// holds, in order: a column with the sube name and a colored bonus line, the date, the
        /// total column, and then a divider. Unlike tip2, the bonus text carries its own "Bonus:"
        /// prefix and sign.
        /// </summary>
        public void tip1(int id,double kazanilanbonus,double kullanilanbonus, string subeadi, string tarih, string adisyonNo, string toplam)
        {

            Frame detailFrame = new Frame
            {
                Padding = 0,
            };

            StackLayout LayoutD = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
            };

            StackLayout layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            StackLayout layout2 = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
            };
            StackLayout layout3 = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
            };
            StackLayout layout4 = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
            };
            StackLayout layout5 = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
            };
            // The same null rule as in tip2 applies. A null subeadi throws here and ends drawing
            // for the rest of the list.
            Label subeAdi = new Label
            {
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                Text = subeadi.ToString(),
            };
            Label tarihLabel = new Label
            {
                FontSize = 12,
                FontAttributes = FontAttributes.Bold,
                Text = tarih,
            };
            BoxView line_2 = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Gray
            };
            BoxView line_3 = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Gray
            };
            // Earned-only text is green and shows a plus sign. For example, 5 gives "Bonus: +5".
            Label harcamaTutariKazanilan = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Text = "Bonus: +" + kazanilanbonus.ToString(),
                TextColor = Color.Green,
            };
            // Used-only text is red and shows a minus sign. For example, 2 gives "Bonus: -2".
            Label harcamaTutari = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Text = "Bonus: -" + kullanilanbonus.ToString(),
                TextColor = Color.Red,
            };
            // When both values are present, the text is green and shows both signs. For example, 5
            // and 2 give "Bonus: +5 -2".
            Label hepsi = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Text = "Bonus: +" + kazanilanbonus.ToString() + " -" + kullanilanbonus.ToString(),
                TextColor = Color.Green,
            };
            Label harcamaMiktar = new Label
            {
                FontSize = 14,
                TextColor = Color.Green,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Text = toplam + "₺",
            };

            Label bonusTexti = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Text = "Kazanılan Bonus:"
            };
            Label bonusTexti2 = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Text = "Kullanılan Bonus:"
            };
            Label bonusTexti3 = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Text = "Bonus:",
            };
            Label tutarTexti = new Label
            {
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Text = "Toplam Tutar:",
                TextColor = Color.Green,
            };

            layout2.Children.Add(subeAdi);
            // The bonus line is chosen by the same positivity checks as in tip2. If neither value
            // is above zero, the name sits alone in its column.
            if (kazanilanbonus > 0 && kullanilanbonus > 0)
            {
                layout2.Children.Add(hepsi);
            }
            else if (kazanilanbonus > 0)
            {
                layout2.Children.Add(harcamaTutariKazanilan);
            }
            else if (kullanilanbonus > 0)
            {
                layout2.Children.Add(harcamaTutari);
            }
            layout.Children.Add(layout2);
            // The date is a sibling of the name column, not a child of it, so it sits to the right
            // of the name on the same horizontal line.
            layout.Children.Add(tarihLabel);
            layout4.Children.Add(tutarTexti);
            layout4.Children.Add(harcamaMiktar);
            layout.Children.Add(layout4);
            // The divider is added last, after the total column. It therefore stretches along the
            // same horizontal line rather than below the row.
            layout.Children.Add(line_2);
            // The padding is 10 on each side and 2 above and below. This overrides the uniform 2
            // set in the initializer.
            layout.Padding = new Thickness(10, 2, 10, 2);

            var tap = new TapGestureRecognizer();

            LayoutD.Children.Add(layout);
            detailFrame.Content = LayoutD;

            // Each call adds one more child to MainLayout. Only Stoping removes these rows.
            MainLayout.Children.Add(LayoutD);
        }
    }
}
