// Replacement for the WCF RIA Services client.
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows;

namespace System.ServiceModel.DomainServices
{
    public sealed class RoundtripOriginalAttribute : Attribute
    {
    }
}

namespace System.ServiceModel.Web
{
    public sealed class WebGetAttribute : Attribute
    {
    }
}

namespace System.ServiceModel.DomainServices.Client.ApplicationServices
{
    public class WebContextBase
    {
        public WebContextBase() => Current = this;

        public static WebContextBase Current { get; private set; }
    }
}

namespace System.ServiceModel.DomainServices.Client
{
    public abstract class DomainContext(DomainClient domainClient)
    {
        private EntityContainer entityContainer;

        public EntityContainer EntityContainer => this.entityContainer ??= this.CreateEntityContainer();

        public LoadOperation<T> Load<T>(EntityQuery<T> query) where T : Entity
        {
            LoadOperation<T> operation = new();
            SynchronizationContext context = SynchronizationContext.Current;
            context.OperationStarted();
            Task.Run(() => domainClient.Query(query)).ContinueWith(task => context.Post(state =>
            {
                context.OperationCompleted();
                if (task.IsFaulted)
                {
                    operation.Complete(new List<T>(), -1);
                    // A failed load always throws here, from the posted callback, after Completed
                    // has run with an empty list; the real client throws only when the error was
                    // not marked handled, and it also reports the error through HasError and
                    // Error, which this stub lacks.
                    throw new InvalidOperationException("Load operation failed for query '" + query.QueryName + "'. " + task.Exception.InnerException.Message, task.Exception.InnerException);
                }
                EntitySet<T> entitySet = this.EntityContainer.GetEntitySet<T>();
                operation.Complete(task.Result.RootResults.Select(entitySet.Attach).ToList(), task.Result.TotalCount ?? -1);
            }, null));
            return operation;
        }

        protected abstract EntityContainer CreateEntityContainer();

        protected void ValidateMethod(string methodName, IDictionary<string, object> parameters)
        {
            foreach (ParameterInfo parameter in this.GetType().GetMethod(methodName).GetParameters())
            {
                Validator.ValidateValue(parameters[parameter.Name], new ValidationContext(this), parameter.GetCustomAttributes<ValidationAttribute>());
            }
        }

        /// <summary>
        /// The parameters, side-effect and composable arguments are ignored here, unlike the real
        /// client, whose query keeps them.
        /// </summary>
        protected EntityQuery<T> CreateQuery<T>(string queryName, IDictionary<string, object> parameters, bool hasSideEffects, bool isComposable) where T : Entity
            => new EntityQuery<T> { QueryName = queryName };
    }

    public abstract class DomainClient
    {
        public abstract QueryResult<T> Query<T>(EntityQuery<T> query) where T : Entity;
    }

    public sealed class WebDomainClient<TContract>(Uri serviceUri) : DomainClient
    {
        public override QueryResult<T> Query<T>(EntityQuery<T> query)
        {
            Uri service = serviceUri.IsAbsoluteUri ? serviceUri : new Uri(Application.Current.Host.Source, serviceUri);
            using (HttpClient client = new())
            {
                return (QueryResult<T>)new DataContractJsonSerializer(typeof(QueryResult<T>)).ReadObject(client.GetStreamAsync(service + "/" + query).GetAwaiter().GetResult());
            }
        }
    }

    [DataContract]
    public sealed class QueryResult<T>
    {
        [DataMember]
        public List<T> RootResults { get; set; }

        [DataMember]
        public int? TotalCount { get; set; }
    }

    public sealed class DomainServiceFault
    {
    }

    public class LoadOperation
    {
        private EventHandler completed;

        public event EventHandler Completed
        {
            add
            {
                this.completed += value;
                if (this.Entities != null)
                {
                    value(this, EventArgs.Empty);
                }
            }
            remove
            {
                this.completed -= value;
            }
        }

        public IEnumerable<Entity> Entities { get; private set; }

        public int TotalEntityCount { get; private set; } = -1;

        internal void Complete(IEnumerable<Entity> entities, int totalEntityCount)
        {
            this.Entities = entities;
            this.TotalEntityCount = totalEntityCount;
            this.completed?.Invoke(this, EventArgs.Empty);
        }
    }

    public sealed class LoadOperation<T> : LoadOperation where T : Entity
    {
        public new IEnumerable<T> Entities => base.Entities?.Cast<T>();
    }

    public sealed class EntityQuery<T> where T : Entity
    {
        private static readonly Dictionary<ExpressionType, string> Symbols = new Dictionary<ExpressionType, string>
        {
            [ExpressionType.Equal] = "==", [ExpressionType.NotEqual] = "!=", [ExpressionType.LessThan] = "<",
            [ExpressionType.LessThanOrEqual] = "<=", [ExpressionType.GreaterThan] = ">", [ExpressionType.GreaterThanOrEqual] = ">=",
        };

        private Dictionary<string, string> parts = new();
        private int thenByIndex;

        public string QueryName { get; internal set; }

        public EntityQuery<T> IncludeTotalCount(bool includeTotalCount) => this.With("includeTotalCount", includeTotalCount ? "True" : null);

        public EntityQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector) => this.Order(keySelector, string.Empty, 0);

        public EntityQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector) => this.Order(keySelector, " desc", 0);

        public EntityQuery<T> ThenBy<TKey>(Expression<Func<T, TKey>> keySelector) => this.Order(keySelector, string.Empty, this.thenByIndex);

        public EntityQuery<T> ThenByDescending<TKey>(Expression<Func<T, TKey>> keySelector) => this.Order(keySelector, " desc", this.thenByIndex);

        public EntityQuery<T> Where(Expression<Func<T, bool>> predicate) => this.With("where", (this.parts.TryGetValue("where", out string where) ? where + " and " : string.Empty) + Text(predicate.Body));

        public EntityQuery<T> Skip(int count) => this.With("skip", count.ToString());

        public EntityQuery<T> Take(int count) => this.With("take", count.ToString());

        public override string ToString() => this.QueryName + "?" + string.Join("&", this.parts.Where(part => part.Value != null).Select(part => "$" + part.Key + "=" + Uri.EscapeDataString(part.Value)));

        private static string Text(Expression expression)
        {
            switch (expression)
            {
                case BinaryExpression binary when binary.NodeType == ExpressionType.AndAlso:
                    return Text(binary.Left) + " and " + Text(binary.Right);
                case BinaryExpression binary:
                    // Only && and the six comparisons in Symbols become text here; any other
                    // binary operator, such as ||, throws KeyNotFoundException, while the real
                    // client can send such expressions.
                    return "(" + Text(binary.Left) + " " + Symbols[binary.NodeType] + " " + Text(binary.Right) + ")";
                case UnaryExpression unary when unary.NodeType == ExpressionType.Convert:
                    return Text(unary.Operand);
                case MemberExpression member when member.Expression is ParameterExpression:
                    return member.Member.Name;
                default:
                    object value = Expression.Lambda(expression).Compile().DynamicInvoke();
                    return value is string text ? "\"" + text + "\"" : FormattableString.Invariant($"{value}");
            }
        }

        private EntityQuery<T> Order(LambdaExpression keySelector, string direction, int index)
        {
            List<string> keys = this.parts.TryGetValue("orderby", out string orderBy) ? orderBy.Split(", ").ToList() : new List<string>();
            keys.Insert(index, Text(keySelector.Body) + direction);
            EntityQuery<T> query = this.With("orderby", string.Join(", ", keys));
            query.thenByIndex = index + 1;
            return query;
        }

        private EntityQuery<T> With(string name, string value)
        {
            EntityQuery<T> query = (EntityQuery<T>)this.MemberwiseClone();
            query.parts = new Dictionary<string, string>(this.parts) { [name] = value };
            return query;
        }
    }

    [DataContract]
    public abstract class Entity : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        internal bool IsReadOnly { get; set; }

        public virtual object GetIdentity() => null;

        protected void RaisePropertyChanged(string propertyName) => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected void RaiseDataMemberChanging(string propertyName)
        {
            if (this.IsReadOnly)
            {
                throw new InvalidOperationException("The EntitySet is read-only.");
            }
        }

        protected void RaiseDataMemberChanged(string propertyName) => this.RaisePropertyChanged(propertyName);

        protected void ValidateProperty(string propertyName, object value) => Validator.ValidateProperty(value, new ValidationContext(this) { MemberName = propertyName });
    }

    public static class EntityKey
    {
        public static object Create<T1, T2>(T1 value1, T2 value2) => (value1, value2);
    }

    /// <summary>
    /// Only None exists here, and CreateEntitySet turns it into a read-only set; the real enum also
    /// has the Add, Edit, Remove and All flags.
    /// </summary>
    public enum EntitySetOperations
    {
        None,
    }

    public abstract class EntityContainer
    {
        private readonly Dictionary<Type, object> entitySets = new();

        public EntitySet<T> GetEntitySet<T>() where T : Entity => (EntitySet<T>)this.entitySets[typeof(T)];

        protected void CreateEntitySet<T>(EntitySetOperations supportedOperations) where T : Entity
            => this.entitySets[typeof(T)] = new EntitySet<T> { IsReadOnly = supportedOperations == EntitySetOperations.None };
    }

    public sealed class EntitySet<T> : IEnumerable<T> where T : Entity
    {
        private readonly Dictionary<object, T> entities = new();

        internal bool IsReadOnly { get; set; }

        public IEnumerator<T> GetEnumerator() => this.entities.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        /// <summary>
        /// Returns the entity already held for the same identity instead of throwing, as the real
        /// public Attach does for a duplicate identity.
        /// </summary>
        internal T Attach(T entity)
        {
            if (!this.entities.TryGetValue(entity.GetIdentity(), out T attached))
            {
                attached = this.entities[entity.GetIdentity()] = entity;
                entity.IsReadOnly = this.IsReadOnly;
            }
            return attached;
        }
    }
}
