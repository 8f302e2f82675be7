using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.DomainServices;
using System.ServiceModel.DomainServices.Client;
using System.ServiceModel.DomainServices.Client.ApplicationServices;
using System.ServiceModel.Web;


namespace SilverlightApplication1.Web
{
    public sealed partial class NorthwindDomainContext : DomainContext
    {
        #region Extensibility Method Definitions

        /// <summary>
        /// This method is invoked from the constructor once initialization is complete and
        /// can be used for further object setup.
        /// </summary>
        partial void OnCreated();

        #endregion


        #region Constructors
        
        /// <summary>
        /// The relative service address resolves against the location the application was loaded
        /// from.
        /// </summary>
        public NorthwindDomainContext() : 
                this(new WebDomainClient<INorthwindDomainServiceContract>(new System.Uri("SilverlightApplication1-Web-NorthwindDomainService.svc", System.UriKind.Relative)))
        {
        }
    
        public NorthwindDomainContext(System.Uri serviceUri) : 
                this(new WebDomainClient<INorthwindDomainServiceContract>(serviceUri))
        {
        }
    
        /// <summary>
        /// All constructors funnel through here, so a partial OnCreated body runs once a construction.
        /// </summary>
        public NorthwindDomainContext(DomainClient domainClient) : 
                base(domainClient)
        {
            this.OnCreated();
        }

        #endregion
        
        #region Entity Set Properties
        
        
        public EntitySet<Order_Detail> Order_Details
        {
            get
            {
                return this.EntityContainer.GetEntitySet<Order_Detail>();
            }
        }

        #endregion

        #region Invoke Methods
        
        /// <summary>
        /// Gets an <see cref="EntityQuery{Order_Detail}"/> for the 'GetOrder_Details' query.
        /// </summary>
        public EntityQuery<Order_Detail> GetOrder_DetailsQuery()
        {
            // ValidateMethod checks the call with no parameters before the query is built.
            this.ValidateMethod("GetOrder_DetailsQuery", null);
            // No parameters; the two flags mark the query as not side-effecting and as able to
            // return a total entity count, which the paging view relies on.
            return base.CreateQuery<Order_Detail>("GetOrder_Details", null, false, true);
        }

        #endregion        
        
        
        /// <summary>
        /// Creates a new <see cref="EntityContainer"/> to contain all the <see cref="EntitySet"/>s exposed by this <see cref="DomainContext"/>.
        /// </summary>
        protected override EntityContainer CreateEntityContainer()
        {
            return new NorthwindDomainContextEntityContainer();
        }
        #region Service Client Contract
        
        /// <summary>
        /// NorthwindDomainService contract
        /// </summary>
        [ServiceContractAttribute()]
        public interface INorthwindDomainServiceContract
        {
            
            /// <summary>
            /// AsyncPattern pairs this Begin method with EndGetOrder_Details; the Action and
            /// ReplyAction strings must match the service side exactly.
            /// </summary>
            [OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/NorthwindDomainService/GetOrder_Details", ReplyAction="http://tempuri.org/NorthwindDomainService/GetOrder_DetailsResponse")]
            [FaultContractAttribute(typeof(DomainServiceFault), Action="http://tempuri.org/NorthwindDomainService/GetOrder_DetailsDomainServiceFault", Name="DomainServiceFault", Namespace="DomainServices")]
            [WebGet()]
            System.IAsyncResult BeginGetOrder_Details(System.AsyncCallback callback, object asyncState);
            
            QueryResult<Order_Detail> EndGetOrder_Details(System.IAsyncResult result);
        }
        
        #endregion
        
        #region Entity Container
        
        /// <summary>
        /// Represents the client-side container of entities exposed by this <see cref="DomainContext"/>.
        /// </summary>
        internal sealed class NorthwindDomainContextEntityContainer : EntityContainer
        {
                    
            public NorthwindDomainContextEntityContainer()
            {
                // EntitySetOperations.None makes the set read-only on the client: adding, editing
                // or removing entities is not allowed.
                this.CreateEntitySet<Order_Detail>(EntitySetOperations.None);
            }
        }

        #endregion
    }
}
