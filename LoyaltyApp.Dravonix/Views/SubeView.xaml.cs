/*
 * Fetches the branch list from the loyalty service and shows each branch as a card in MainLayout,
 * with a tap-to-call icon and an animated marker that opens external maps. The constructor starts
 * WebService, which posts a JSON body to BaseUrl + "/Sube/Getir", deserializes a SubeSonuc and
 * calls SatirOlustur once per branch. SatirOlustur builds the card, wires handlers that capture
 * that branch's phone and coordinate fields, and appends the card to MainLayout. Exceptions at any
 * stage are caught without feedback, so cards added before a failure stay and later ones are
 * skipped.
 */
namespace LoyaltyApp.Dravonix.Views
{
		using System;
		using System.Collections.Generic;
		using System.IO;
		using System.Net;
		using System.Runtime.CompilerServices;
		using Xamarin.Forms;
		using Xamarin.Forms.Xaml;
		using Newtonsoft.Json;
		using Newtonsoft.Json.Linq;
		using Loyalty.Dto.Integration;
		using Plugin.Messaging;
		using Loyalty.Dto.Objects;
		using LoyaltyApp.Dravonix.Views;
		using Plugin.ExternalMaps;
		using Plugin.ExternalMaps.Abstractions;
		using System.Timers;
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubeView : ContentView
    {
        public SubeView()
        {
            InitializeComponent ();
			// The request is not waited for: the branch rows are added to MainLayout when the
			// service answers.
			WebService();
		}
		/// <summary>
		/// Being async void, callers cannot await it or see its errors, which is why every failure
		/// is caught inside.
		/// </summary>
		public async void WebService()
		{
			ServisKullaniciBilgileri kullanici = new ServisKullaniciBilgileri();
			kullanici.KullaniciAdi = "<service-username>";
			kullanici.Sifresi = "<service-password>";
			kullanici.FirmaBilgi = SystemParameters.FirmaId;

			// The serialized user name, password and firm id form the whole POST body.
			string inputJson = JsonConvert.SerializeObject(kullanici);
			string url = SystemParameters.BaseUrl + "/Sube/Getir";
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
				httpWebRequest.ContentType = "application/json";
				httpWebRequest.Method = "POST";
				try
				{
					using (var streamWriter = new StreamWriter(await httpWebRequest.GetRequestStreamAsync()))
					{
						streamWriter.Write(inputJson);
						streamWriter.Flush();
						streamWriter.Close();
					}
					// GetResponseAsync throws WebException on a non-success status; the catch below
					// absorbs it and no rows are added.
					var httpResponse = (HttpWebResponse)await httpWebRequest.GetResponseAsync();
					using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
					{

						var result = streamReader.ReadToEnd();
						try
						{
							SubeSonuc subeSonuc = JsonConvert.DeserializeObject<SubeSonuc>(result);
							// A "null" response body gives a null subeSonuc, which throws here and
							// is caught below; a null list just adds nothing.
							List<SubeDto> subeDtos = subeSonuc.SubeDto;
							if (subeDtos != null)
							{
								// If SatirOlustur throws for one branch, the catch below ends the
								// loop, so later branches get no card.
								foreach (SubeDto sube in subeDtos)
								{
									SatirOlustur(sube.Id, sube.Adi, sube.Adresi, sube.Telefon, sube.Koordinat);
								}
							}
						}
						catch (Exception e)
						{
						}
					}
				}
				catch (Exception e)
				{

				}
			}
			catch (Exception e) { }
		}
		public void SatirOlustur(int id, string adi, string adresi, string telefon, string koordinat)
		{
			// Card layout: the Frame holds a horizontal row with a text column (name, address) and
			// an icon column (phone image, map animation) indented 15 on the left.
			Frame frame = new Frame
			{
				Padding = 5,
				Margin = new Thickness(5, 8, 5, 8),
			};

			StackLayout layoutHor = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			StackLayout layout=new StackLayout {
				Orientation = StackOrientation.Vertical,
				Padding = 2,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};
			StackLayout layout2 = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Padding = 2,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(15,0,0,0),
			};
			Lottie.Forms.AnimationView animationViewget = new Lottie.Forms.AnimationView() { Animation = "bouncy_mapmaker.json", Loop = true, AutoPlay = true, HeightRequest = 50, WidthRequest = 50 };
			Image image = new Image { HeightRequest = 50, WidthRequest = 50, Source = "incoming.png" };
			var tapGestureRecognizer = new TapGestureRecognizer();
			// The lambda captures telefon, so each card dials its own branch's number.
			tapGestureRecognizer.Tapped += (sender, e) =>
			{
				CrossMessaging.Current.PhoneDialer.MakePhoneCall(telefon);
			};
			// koordinat needs at least seven '#'-separated parts for indexes 0 to 6; for example
			// "A#B#C" has three, so subStr[3] throws IndexOutOfRangeException, and a null
			// koordinat throws NullReferenceException.
			string[] subStr = koordinat.Split('#');
			string firmaAdi = subStr[0];
			string sokak = subStr[1];
			string il = subStr[2];
			string ilce = subStr[3];
			string postaKodu = subStr[4];
			string ulke = subStr[5];
			string ulkeKodu = subStr[6];
			image.GestureRecognizers.Add(tapGestureRecognizer);
			animationViewget.OnClick += async (sender, e) =>
			{
				// The first part is passed both as the place name and as the prefix of the street
				// argument, so "A#B#..." navigates to name "A" and street "A B".
				var success = await CrossExternalMaps.Current.NavigateTo(firmaAdi,firmaAdi+" "+sokak,il, ilce, postaKodu, ulke, ulkeKodu);
			};
			Label label =new Label {
				FontSize=20,
				FontAttributes= FontAttributes.Bold,
				TextColor=Color.Black,
				Text=adi,
				VerticalTextAlignment=TextAlignment.Center,
				HorizontalTextAlignment=TextAlignment.Start,
			};
			Label label2 = new Label
			{
				FontSize = 14,
				TextColor = Color.Black,
				Text = adresi,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start,
			};
			layout.Children.Add(label);
			layout.Children.Add(label2);
			layout2.Children.Add(image);
			layout2.Children.Add(animationViewget);
			layoutHor.Children.Add(layout);
			layoutHor.Children.Add(layout2);
			frame.Content = layoutHor;
			// The card is appended, so branches appear in the order the service returned them.
			MainLayout.Children.Add(frame);
		}
    }
}
