using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ServiceModel.DomainServices.Client.ApplicationServices;

namespace SilverlightApplication1
{
    // Contains application-specific behavior to supplement the default Application class.
    public sealed class WebContext : WebContextBase
    {
        public WebContext()
        {
        }

        // Gets the current instance of the WebContext
        public static new WebContext Current
        {
            get
            {
                // The cast assumes the registered WebContextBase instance is this type; another
                // type would throw InvalidCastException here.
                return (WebContext)WebContextBase.Current;
            }
        }
    }
}
