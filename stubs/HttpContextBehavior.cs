// Stand-in for IIS's ASP.NET compatibility mode, which Mono's WCF host lacks: Mono runs an
// operation where HttpContext.Current is null, and the services read Server.MapPath from it.
// This service behavior (registered in Web.config) sets it from the request that Mono's host
// hands to WCF, and clears it again after the reply. It also makes each call get its own
// service object, as under IIS.
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Web;

namespace MonoHost
{
    public class HttpContextBehavior : BehaviorExtensionElement, IServiceBehavior, IDispatchMessageInspector
    {
        public override Type BehaviorType { get { return typeof(HttpContextBehavior); } }

        protected override object CreateBehavior() { return new HttpContextBehavior(); }

        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }

        // A new service object for each call, as with IIS: Mono's host would keep one for all calls.
        public void Validate(ServiceDescription description, ServiceHostBase host)
        {
            description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.PerCall;
        }

        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
        {
            foreach (ChannelDispatcher channel in host.ChannelDispatchers)
                foreach (EndpointDispatcher endpoint in channel.Endpoints)
                    endpoint.DispatchRuntime.MessageInspectors.Add(this);
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            if (HttpContext.Current != null)
                return false;
            object context = GetProperty(OperationContext.Current.RequestContext, "Context");
            HttpContext.Current = GetProperty(context, "Source") as HttpContext;
            return true;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            if ((bool)correlationState)
                HttpContext.Current = null;
        }

        static object GetProperty(object target, string name)
        {
            PropertyInfo property = target == null ? null : target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return property == null ? null : property.GetValue(target, null);
        }
    }
}
