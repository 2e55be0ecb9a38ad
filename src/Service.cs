using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Xml.Linq;
using Microsoft.ServiceModel.Web;

namespace Streaming
{
    /// <summary>
    /// One instance handles every call and requests run one at a time.
    /// </summary>
    [ServiceContract]
    [ServiceBehavior(IncludeExceptionDetailInFaults = true, InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class Service
    {
        [Microsoft.ServiceModel.Web.WebHelp(Comment = "Şansına göre bir duvar kağıdı döndürür")]
        [OperationContract]
        [WebGet(UriTemplate = "yourimage?keyword={keyword}")]
        public Stream GetImage(String keyword)
        {
            // A missing or empty keyword gets a 400 response before any file is read.
            if (string.IsNullOrEmpty(keyword))
                throw new WebProtocolException(HttpStatusCode.BadRequest);

            // Mapper.xml is reloaded from the site root on each request, so edits to it apply to
            // the next call.
            var doc = XDocument.Load(System.Web.HttpContext.Current.Server.MapPath("~/Mapper.xml"));

            // Only the keyword is lowercased; the Keyword attribute is compared as written, and
            // the first matching Map wins.
            var imagePath = (from map in doc.Elements("Mapper").Elements("Map")
                             where map.Attribute("Keyword").Value == keyword.ToLower()
                             select map.Attribute("Image").Value).FirstOrDefault();

            // A keyword with no mapping gets a 404 response.
            if (string.IsNullOrEmpty(imagePath))
                throw new WebProtocolException(HttpStatusCode.NotFound);

            var image = Image.FromFile(System.Web.HttpContext.Current.Server.MapPath(imagePath));

            WebOperationContext.Current.OutgoingResponse.ContentType = "image/jpeg";
            // The image is written as JPEG into the stream the adapter supplies, and the using
            // block disposes it after saving.
            return new AdapterStream(str => { using (image) image.Save(str, ImageFormat.Jpeg); });
        }
    }
}
