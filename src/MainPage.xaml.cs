/*
 * Shows order detail rows through a virtual collection that loads them from the domain service one
 * range at a time. When the view needs rows it raises ItemsLoading; the handler sends a query
 * carrying the view's sort and filter plus skip and take, and on completion corrects the virtual
 * count and gives the rows to the view.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel.DomainServices.Client;
using SilverlightApplication1.Web;
using System.ServiceModel.DomainServices.Client.ApplicationServices;
using Telerik.Windows.Controls.DomainServices;

namespace SilverlightApplication1
{
    public partial class MainPage : UserControl
    {
        public MainPage()
        {
            InitializeComponent();  

            NorthwindDomainContext context = new NorthwindDomainContext();

            var query = context.GetOrder_DetailsQuery().OrderBy(o => o.OrderID);

            // The count of 100 only sizes the view until the first load returns a real total.
            var view = new Telerik.Windows.Data.VirtualQueryableCollectionView() 
            { 
                LoadSize = 10, 
                VirtualItemCount = 100 
            };

            view.ItemsLoading += (s, e) =>
            {
                // A request for StartIndex 20 and ItemCount 10 becomes Skip(20).Take(10), fetching
                // rows 20 to 29 of the sorted, filtered set.
                context.Load(query.IncludeTotalCount(true)
                                .Sort(view.SortDescriptors)
                                .Where(view.FilterDescriptors)
                                .Skip(e.StartIndex)
                                .Take(e.ItemCount))
                .Completed += (sender, args) =>
                        {

                            LoadOperation op = (LoadOperation)sender;

                            // A total of -1 is passed over, so the count changes only to a real
                            // total that differs.
                            if (op.TotalEntityCount != -1 && op.TotalEntityCount != view.VirtualItemCount)
                            {
                                view.VirtualItemCount = op.TotalEntityCount;
                            }

                            view.Load(e.StartIndex, op.Entities);
                        };

            };

            this.DataContext = view;
        }
    }
}
