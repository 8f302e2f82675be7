// Replacement for the parts of Telerik UI for Silverlight that MainPage uses; RadGridView is a plain stand-in.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.ServiceModel.DomainServices.Client;
using System.Windows;
using System.Windows.Markup;
using Telerik.Windows.Data;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Data
{
    public class VirtualQueryableCollectionView : IReadOnlyList<object>, INotifyCollectionChanged
    {
        private readonly HashSet<int> requested = new();
        private object[] items = new object[0];

        public VirtualQueryableCollectionView()
        {
            this.SortDescriptors.CollectionChanged += this.OnDescriptorsChanged;
            this.FilterDescriptors.CollectionChanged += this.OnDescriptorsChanged;
        }

        public event EventHandler<VirtualQueryableCollectionViewItemsLoadingEventArgs> ItemsLoading;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int LoadSize { get; set; }

        public int VirtualItemCount
        {
            get => this.items.Length;
            set
            {
                Array.Resize(ref this.items, value);
                this.Reset();
            }
        }

        public SortDescriptorCollection SortDescriptors { get; } = new();

        public FilterDescriptorCollection FilterDescriptors { get; } = new();

        public int Count => this.items.Length;

        public object this[int index]
        {
            get
            {
                int start = index - (index % this.LoadSize);
                if (this.items[index] == null && this.requested.Add(start))
                {
                    int count = Math.Min(this.LoadSize, this.items.Length - start);
                    this.ItemsLoading?.Invoke(this, new VirtualQueryableCollectionViewItemsLoadingEventArgs { StartIndex = start, ItemCount = count });
                }
                return this.items[index];
            }
        }

        public void Load(int startIndex, IEnumerable items)
        {
            foreach (object item in items)
            {
                if (startIndex < this.items.Length)
                {
                    this.items[startIndex++] = item;
                }
            }
            this.Reset();
        }

        public IEnumerator<object> GetEnumerator() => Enumerable.Range(0, this.Count).Select(index => this[index]).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        private void OnDescriptorsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Array.Clear(this.items);
            this.requested.Clear();
            this.Reset();
        }

        private void Reset() => this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    public sealed class VirtualQueryableCollectionViewItemsLoadingEventArgs : EventArgs
    {
        public int StartIndex { get; init; }

        public int ItemCount { get; init; }
    }

    public class SortDescriptor
    {
        public string Member { get; set; }

        public ListSortDirection SortDirection { get; set; }
    }

    public class FilterDescriptor
    {
        public string Member { get; set; }

        public FilterOperator Operator { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// Only the six comparisons exist here, numbered as their ExpressionType so that
    /// EntityQueryExtensions.Where can cast them; Telerik's enum also has tests such as Contains,
    /// StartsWith and IsNull.
    /// </summary>
    public enum FilterOperator
    {
        IsEqualTo = ExpressionType.Equal,
        IsNotEqualTo = ExpressionType.NotEqual,
        IsLessThan = ExpressionType.LessThan,
        IsLessThanOrEqualTo = ExpressionType.LessThanOrEqual,
        IsGreaterThan = ExpressionType.GreaterThan,
        IsGreaterThanOrEqualTo = ExpressionType.GreaterThanOrEqual,
    }

    public class SortDescriptorCollection : ObservableCollection<SortDescriptor>
    {
    }

    public class FilterDescriptorCollection : ObservableCollection<FilterDescriptor>
    {
    }
}

namespace Telerik.Windows.Controls.DomainServices
{
    public static class EntityQueryExtensions
    {
        public static EntityQuery<T> Sort<T>(this EntityQuery<T> query, SortDescriptorCollection sortDescriptors) where T : Entity
        {
            for (int i = 0; i < sortDescriptors.Count; i++)
            {
                ParameterExpression item = Expression.Parameter(typeof(T));
                Expression<Func<T, object>> key = Expression.Lambda<Func<T, object>>(Expression.Convert(Expression.Property(item, sortDescriptors[i].Member), typeof(object)), item);
                bool descending = sortDescriptors[i].SortDirection == ListSortDirection.Descending;
                query = i == 0 ? (descending ? query.OrderByDescending(key) : query.OrderBy(key)) : (descending ? query.ThenByDescending(key) : query.ThenBy(key));
            }
            return query;
        }

        public static EntityQuery<T> Where<T>(this EntityQuery<T> query, FilterDescriptorCollection filterDescriptors) where T : Entity
        {
            ParameterExpression item = Expression.Parameter(typeof(T));
            Expression predicate = null;
            foreach (FilterDescriptor filter in filterDescriptors)
            {
                MemberExpression member = Expression.Property(item, filter.Member);
                Expression value = Expression.Constant(Convert.ChangeType(filter.Value, member.Type, CultureInfo.InvariantCulture));
                Expression test = Expression.MakeBinary((ExpressionType)filter.Operator, member, value);
                predicate = predicate == null ? test : Expression.AndAlso(predicate, test);
            }
            return predicate == null ? query : query.Where(Expression.Lambda<Func<T, bool>>(predicate, item));
        }
    }
}

namespace Telerik.Windows.Controls
{
    public class RadGridView : FrameworkElement
    {
        public IEnumerable ItemsSource { get; set; }

        protected override void OnShown()
        {
            ((INotifyCollectionChanged)this.ItemsSource).CollectionChanged += (sender, e) => this.Render();
            this.Render();
        }

        /// <summary>
        /// Prints the row count and the DataMember properties of the first ten rows, or (loading)
        /// for rows not yet loaded, where the real RadGridView draws a grid in the UI; reading
        /// those rows through the view's indexer asks for their block.
        /// </summary>
        private void Render()
        {
            IReadOnlyList<object> rows = (IReadOnlyList<object>)this.ItemsSource;
            Console.WriteLine(rows.Count + " rows");
            foreach (object row in rows.Take(10))
            {
                IEnumerable<string> members = row?.GetType().GetProperties().Where(property => property.IsDefined(typeof(DataMemberAttribute), true))
                    .Select(property => FormattableString.Invariant($"{property.Name}={property.GetValue(row)}"));
                Console.WriteLine(row == null ? "(loading)" : string.Join(", ", members));
            }
        }
    }
}
