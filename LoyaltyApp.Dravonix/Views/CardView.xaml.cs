/*
 * A card view that asks a loyalty web service for the signed-in customer's gift cards and draws
 * one progress-ring card per result into MainLayout. Starting awaits WebService, which posts JSON,
 * reads back a list and calls CartCreater2 for each item, or NullCard when the list is empty.
 * Tapping a full card's label calls WebServiceKartKazanim, which posts a claim and shows a popup
 * when the service answers with zero. Stoping empties the layout, and the static height holds the
 * last measured layout height for Height to return.
 */
using Loyalty.Dto.Enums;
using Loyalty.Dto.Integration;
using Loyalty.Dto.Objects;
using LoyaltyApp.Dravonix.Popup;
using Newtonsoft.Json;
using Plugin.Messaging;
using ProgressRingControl.Forms.Plugin;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace  LoyaltyApp.Dravonix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CardView : ContentView
	{
		/// <summary>
		/// Each CartCreater2 call overwrites this, so after a load it refers only to the last
		/// card's ring.
		/// </summary>
		ProgressRing progressRing;
        XFCircleProgress xfCircleProgress;
        /// <summary>
        /// Static, so the value is shared by every CardView instance and read back through
        /// Height().
        /// </summary>
        public static double height;
        public CardView ()
		{
			InitializeComponent ();
		}
        public double Height()
        {
            return height;
        }
        /// <summary>
        /// Starting never clears MainLayout, so calling it twice without Stoping in between appends
        /// a second copy of every card.
        /// </summary>
        internal async Task Starting()
        {
            // The returned task ends once the cards are built or the request fails.
            await this.WebService(SystemParameters.UserInfo.Id);
        }

        internal void Stoping()
        {
            Label l = new Label();
            l.Text = "";
            MainLayout.Children.Add(l);

            if (xfCircleProgress!=null)
            {
               
                MainLayout.Children.Remove(xfCircleProgress);
            }
            
            // Clear also removes the empty label added above.
            MainLayout.Children.Clear();
            // Setting -1 drops the fixed 100 that NullCard sets, so the layout sizes to its
            // content again.
            MainLayout.HeightRequest = -1;
        }

        /// <summary>
        /// Builds one card: a ring with a centred label, a one-line description and a gray rule,
        /// all appended to MainLayout in call order. The label is built from value and maks.
        /// </summary>
        public void CartCreater2(int id,string text,int value,int maks,string aciklama,int kartKampanyaId)
        {
            StackLayout stackLayout = new StackLayout() { Orientation = StackOrientation.Vertical };
            RelativeLayout layout2 = new RelativeLayout();
            
            // Converting first avoids integer division. For value 3 and maks 5 this gives 0.6
            // instead of 0.
            double result = Convert.ToDouble(value) / maks;

            // Only an exact match counts as full. A value above maks falls to the else branch, so
            // 6 of 5 shows "6/5" with a ring progress of 1.2.
            if (maks == value)
            {
                Label label = new Label()
                {
                    Text="KULLAN",
                    
                    WidthRequest = 120,
                    HeightRequest = 120,
                    FontSize = 15,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                progressRing = new ProgressRing
                {

                    WidthRequest = 120,
                    HeightRequest = 120,
                    Progress = 0,                    
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    RingThickness = 20

                };
                
                
                progressRing.AnimationLength = 1000;

                // The ring animates from its Progress of 0 up to result over the 1000 ms set
                // above. For a full card result is 1.0.
                progressRing.AnimatedProgress = result;
               
                // Only the label responds to taps, not the ring. The command starts the claim and
                // does not wait for it. The lambda captures this card's campaign id and card id.
                label.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() => { this.WebServiceKartKazanim(SystemParameters.UserInfo.Id,kartKampanyaId,id); })
                });

                // The constraint sets the x position, so in a 360-wide parent the ring starts at
                // 120. The label gets the same x and the same 120×120 size, so it sits on top of
                // the ring.
                layout2.Children.Add(progressRing, Constraint.RelativeToParent((parent) => parent.Width / 3));
                layout2.Children.Add(label, Constraint.RelativeToParent((parent) => parent.Width / 3));
                stackLayout.Children.Add(layout2);
            }
            else
            {
                Label label = new Label()
                {
                    Text = value.ToString() + "/"+ maks.ToString(),

                    WidthRequest = 120,
                    HeightRequest = 120,
                    FontSize = 20,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                
                progressRing = new ProgressRing
                {

                    WidthRequest = 120,
                    HeightRequest = 120,
                    Progress = 0,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    RingThickness = 20

                };
                
                progressRing.AnimationLength = 1000;
                // Only partly filled cards get the BounceIn easing. The full branch keeps the
                // control's default.
                progressRing.AnimationEasing = Easing.BounceIn;
                progressRing.AnimatedProgress = result;
                
                layout2.Children.Add(progressRing, Constraint.RelativeToParent((parent) => parent.Width / 3));
                layout2.Children.Add(label, Constraint.RelativeToParent((parent) => parent.Width / 3));
                stackLayout.Children.Add(layout2);
            }

            Label label2 = new Label()
            {
                FontSize = 14,                
                Text = aciklama,
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            // A one-unit gray line with a 4-unit bottom margin separates this card from the next.
            BoxView boxView = new BoxView()
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Gray,
                Margin = new Thickness(0, 0, 0, 4),
            };

            stackLayout.Children.Add(label2);
             stackLayout.Children.Add(boxView);
            MainLayout.Children.Add(stackLayout);
        }

        /// <summary>
        /// Every failure, whether connection, HTTP status or JSON, is caught and leaves MainLayout
        /// unchanged.
        /// </summary>
        public async Task WebService(int musteriId)
        {
            MusteriIdIstek values = new MusteriIdIstek();
            values.skb = new ServisKullaniciBilgileri();
            values.skb.KullaniciAdi = "SERVICE_USERNAME";
            values.skb.Sifresi = "SERVICE_PASSWORD";
            values.skb.FirmaBilgi = SystemParameters.FirmaId;
            values.musteriId = musteriId;
            var json = JsonConvert.SerializeObject(values);
            // BaseUrl is used as given, with this path appended directly.
            var URL = SystemParameters.BaseUrl + "/HediyeKart/Getir";

            try
            {
                // The request body is the serialized MusteriIdIstek, sent as a JSON POST.
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                try
                {
                    // Disposing the writer closes the request stream. It has to be closed before
                    // GetResponseAsync sends the request.
                    using (StreamWriter streamWriter = new StreamWriter(await httpWebRequest.GetRequestStreamAsync()))
                    {
                        streamWriter.Write(json);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                    // GetResponseAsync throws WebException for non-success status codes, and the
                    // enclosing catch handles it.
                    var httpResponse = (HttpWebResponse)await httpWebRequest.GetResponseAsync();
                    using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        // The body is read synchronously once the response has arrived.
                        var result = streamReader.ReadToEnd();
                        try
                        {
                            // If the body deserializes to null, reading Count throws. The catch
                            // below absorbs it and nothing is drawn.
                            List<HediyeKartlariDto> sonuc = JsonConvert.DeserializeObject<List<HediyeKartlariDto>>(result);
                            List<HediyeKartlariDto> sonuclist = sonuc;
                            if (sonuclist.Count>0)
                            {                          
                                
                                foreach (HediyeKartlariDto item in sonuclist)
                                {
                                    int id = item.Id;
                                    string text = item.Adet.ToString() + "/" + item.KartAdeti.ToString();
                                    int adet = item.Adet;
                                    int adet2 = System.Convert.ToInt32(item.KartAdeti);
                                    string aciklama=item.Aciklama;
                                    int kampanyaid = item.KampanyaId;
                                    CartCreater2(id,text,adet, adet2, aciklama,kampanyaid);
                                    // Measuring with unlimited width and height gives the layout's
                                    // desired size. Since it runs after each card, the last pass
                                    // includes all of them. The empty-list path does not update
                                    // height, so it keeps any earlier value.
                                    SizeRequest sizeRequest = this.MainLayout.GetSizeRequest(double.PositiveInfinity, double.PositiveInfinity);
                                    height = sizeRequest.Request.Height;

                                }
                               
                                
                            }
                            else if (sonuclist.Count == 0)
                            {
                                this.NullCard();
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
        /// Because this is async void, the tap handler cannot await it, and any exception that
        /// escaped would not reach the caller. Every step sits inside try/catch.
        /// </summary>
        public async void WebServiceKartKazanim(int musteriId,int kampanyaId,int kartId)
        {
            HediyeKartKazanimIstek values = new HediyeKartKazanimIstek();
            values.skb = new ServisKullaniciBilgileri();
            values.skb.KullaniciAdi = "SERVICE_USERNAME";
            values.skb.Sifresi = "SERVICE_PASSWORD";
            values.skb.FirmaBilgi = SystemParameters.FirmaId;
            values.musteriId = musteriId;
            // Identifies the tapped card to the service together with its campaign and the
            // customer.
            values.hediyeKartId = kartId;
            values.kampanyaId = kampanyaId;

            var json = JsonConvert.SerializeObject(values);
            // Same request pattern as WebService, but sent to the claim endpoint.
            var URL = SystemParameters.BaseUrl + "/HediyeKart/Kazanim";
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                try
                {
                    using (StreamWriter streamWriter = new StreamWriter(await httpWebRequest.GetRequestStreamAsync()))
                    {
                        streamWriter.Write(json);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                    var httpResponse = (HttpWebResponse)await httpWebRequest.GetResponseAsync();
                    using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                        try
                        {
                            // The response is read as a single ServisSonuc value, not as a list.
                            ServisSonuc sonuc = JsonConvert.DeserializeObject<ServisSonuc>(result);
                            // Only a zero result shows the popup. Any other value, or a failure,
                            // ends silently, and the drawn cards are not reloaded.
                            if (sonuc==0)
                            {
                                // The popup is pushed with animation enabled.
                                await PopupNavigation.Instance.PushAsync(new WinGiftPopup(), true);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
            }
        }
        
        /// <summary>
        /// Draws the placeholder for a customer with no cards: an icon, then a centred message, in
        /// a layout fixed at 100 high.
        /// </summary>
        public void NullCard()
        {
            Label label = new Label()
            {
                Text = "Kart kampanyasına katılmadınız.",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize =17,
                TextColor=Color.Black
            };
            Image image = new Image()
            {
                Source = "nullicon.png",

                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 50,
            };

            // The image goes in before the label, so the icon appears above the message.
            MainLayout.Children.Add(image);
            // Stoping clears this request with the children.
            MainLayout.HeightRequest = 100;
            MainLayout.Children.Add(label);
        }
	}


    
}
