/*
 * Converts objects to XML strings and back with XmlSerializer extension methods, and declares
 * contracts for a loading page, status bar visibility and asynchronous QR scanning.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Xamarin.Forms;

namespace LoyaltyApp.Dravonix.Objects
{
    public static class DeserializeAccountDetail
    {
        /// <summary>
        /// The receiver only picks the serializer's type. A new object is returned and the receiver
        /// is not filled in.
        /// </summary>
        public static T DeserializeObject<T>(this T toDeserialize, string xmlData)
        {
            // If the receiver is null, a new T is created, which needs a public parameterless
            // constructor. If it is not null, its runtime subtype drives the serializer.
            object instance = toDeserialize != null ? toDeserialize : Activator.CreateInstance(typeof(T));
            XmlSerializer xmlSerializer = new XmlSerializer(instance.GetType());
            using (StringReader stringReader = new StringReader(xmlData))
            using (XmlReader xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return (T)xmlSerializer.Deserialize(xmlReader);
            }
        }
    }

    public static class SerializeAccountDetail
    {
        public static string SerializeObject<T>(this T toSerialize)
        {
            // Uses the runtime type, so a derived object is written with its own members; a null
            // receiver throws at this call.
            XmlSerializer xmlSerializer = new XmlSerializer(toSerialize.GetType());
            using (StringWriter stringWriter = new StringWriter())
            {
                xmlSerializer.Serialize(stringWriter, toSerialize);
                return stringWriter.ToString();
            }
        }
    }
}

namespace LoyaltyApp.Dravonix
{
    public interface ILodingPageService
    {
        void InitLoadingPage(ContentPage loadingIndicatorPage = null);
        void ShowLoadingPage(ContentPage contentPage);
        void HideLoadingPage();
    }

    public interface IStatusBar
    {
        void HideStatusBar();
        void ShowStatusBar();
    }

    public interface IQrCodeScanningService
    {
        Task<string> ScanAsync();
    }
}
