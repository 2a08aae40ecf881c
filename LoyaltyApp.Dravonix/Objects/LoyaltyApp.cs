namespace LoyaltyApp.Dravonix.Objects
{
    public static class DeserializeAccountDetail
    {
        public static T DeserializeObject<T>(this T toDeserialize, string xmlData)
        {
            object toDeserialize2 = (object)toDeserialize != null ? toDeserialize : System.Activator.CreateInstance(typeof(T));
            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(((object)toDeserialize2).GetType());
            using (System.IO.StringReader stringReader = new System.IO.StringReader(xmlData))
            using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stringReader, new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return (T)xmlSerializer.Deserialize(xmlReader);
            }
        }
    }

    public static class SerializeAccountDetail
    {
        public static string SerializeObject<T>(this T toSerialize)
        {
            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(toSerialize.GetType());
            using (System.IO.StringWriter stringWriter = new System.IO.StringWriter())
            {
                xmlSerializer.Serialize((System.IO.TextWriter)stringWriter, (object)toSerialize);
                return stringWriter.ToString();
            }
        }
    }
}

namespace LoyaltyApp.Dravonix
{
    public interface ILodingPageService
    {
        void InitLoadingPage(Xamarin.Forms.ContentPage loadingIndicatorPage = null);
        void ShowLoadingPage(Xamarin.Forms.ContentPage contentPage);
        void HideLoadingPage();
    }

    public interface IStatusBar
    {
        void HideStatusBar();
        void ShowStatusBar();
    }

    public interface IQrCodeScanningService
    {
        System.Threading.Tasks.Task<string> ScanAsync();
    }
}
