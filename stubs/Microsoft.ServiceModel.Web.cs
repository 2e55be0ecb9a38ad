// Stand-in for the WCF REST Starter Kit, which no registry serves.
using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Web;

namespace Microsoft.ServiceModel.Web
{
    public class WebHelpAttribute : Attribute
    {
        public string Comment;
    }

    /// <summary>
    /// This stub derives from Exception and takes only a status code, unlike the Starter Kit's
    /// WebProtocolException, which derives from CommunicationException and has more constructors.
    /// </summary>
    public class WebProtocolException : Exception
    {
        public readonly HttpStatusCode StatusCode;

        public WebProtocolException(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
        }
    }

    public class AdapterStream : MemoryStream
    {
        Action<Stream> writer;

        public AdapterStream(Action<Stream> writer)
        {
            this.writer = writer;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (Length == 0)
            {
                writer(this);
                Position = 0;
            }
            return base.Read(buffer, offset, count);
        }
    }

    public class WebServiceHost2Factory : ServiceHostFactory, IErrorHandler, IDispatchMessageInspector
    {
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            var host = new WebServiceHost(Type.GetType(constructorString), baseAddresses);
            host.Opened += (sender, e) =>
            {
                var dispatcher = (ChannelDispatcher)host.ChannelDispatchers[0];
                dispatcher.ErrorHandlers.Add(this);
                dispatcher.Endpoints[0].DispatchRuntime.MessageInspectors.Add(this);
            };
            return host;
        }

        public bool HandleError(Exception error)
        {
            return false;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            if (!(error is WebProtocolException exception))
                return;
            fault = Message.CreateMessage(version, null);
            fault.Properties[HttpResponseMessageProperty.Name] = new HttpResponseMessageProperty { StatusCode = exception.StatusCode };
        }

        // Mono's WCF has no ASP.NET compatibility mode: each request gets an HttpContext for MapPath.
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            HttpContext.Current = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("", "", TextWriter.Null));
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
        }
    }
}
