/*
 * A client entity for one order line, identified by the pair of OrderID and ProductID. Each setter
 * acts only when the new value differs, and then runs in a fixed order: a partial Changing hook,
 * validation, storing the field, a change notice and a partial Changed hook. The three plain
 * values also raise a member-changing notice before validating. The two key values raise only a
 * property-changed notice, and their attributes mark them as settable just for their first value
 * and sent back with their original value.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.DomainServices;
using System.ServiceModel.DomainServices.Client;
using System.ServiceModel.DomainServices.Client.ApplicationServices;


namespace SilverlightApplication1.Web
{
    /// <summary>
    /// The 'Order_Detail' entity class.
    /// </summary>
    [DataContract(Namespace="http://schemas.datacontract.org/2004/07/SilverlightApplication1.Web")]
    public sealed partial class Order_Detail : Entity
    {
        
        /// <summary>
        /// The backing fields hold the values that the properties below expose and serialize.
        /// </summary>
        private float _discount;
        
        private int _orderID;
        
        private int _productID;
        
        private short _quantity;
        
        private decimal _unitPrice;
        
        #region Extensibility Method Definitions

        /// <summary>
        /// This method is invoked from the constructor once initialization is complete and
        /// can be used for further object setup.
        /// </summary>
        partial void OnCreated();
        /// <summary>
        /// The language drops calls to a partial hook that has no body, so these cost nothing
        /// unless another part of the class implements them.
        /// </summary>
        partial void OnDiscountChanging(float value);
        partial void OnDiscountChanged();
        partial void OnOrderIDChanging(int value);
        partial void OnOrderIDChanged();
        partial void OnProductIDChanging(int value);
        partial void OnProductIDChanged();
        partial void OnQuantityChanging(short value);
        partial void OnQuantityChanged();
        partial void OnUnitPriceChanging(decimal value);
        partial void OnUnitPriceChanged();

        #endregion
        
        #region Primitive Properties

        [DataMember()]
        public float Discount
        {
            get
            {
                return this._discount;
            }
            set
            {
                // Setting the value that is already stored raises no hooks or notices. Because NaN
                // never equals itself, setting NaN runs the full sequence every time.
                if ((this._discount != value))
                {
                    this.OnDiscountChanging(value);
                    // The changing notice comes before validation and before the field is stored,
                    // and the changed notice comes only after it is stored.
                    this.RaiseDataMemberChanging("Discount");
                    this.ValidateProperty("Discount", value);
                    this._discount = value;
                    this.RaiseDataMemberChanged("Discount");
                    this.OnDiscountChanged();
                }
            }
        }

        /// <summary>
        /// First part of the compound key used by GetIdentity.
        /// </summary>
        [RoundtripOriginal()]
        [Editable(false, AllowInitialValue=true)]
        [DataMember()]
        [Key()]
        public int OrderID
        {
            get
            {
                return this._orderID;
            }
            set
            {
                if ((this._orderID != value))
                {
                    this.OnOrderIDChanging(value);
                    this.ValidateProperty("OrderID", value);
                    this._orderID = value;
                    // Key setters raise a property-changed notice without the member-changing and
                    // member-changed pair that the plain values use.
                    this.RaisePropertyChanged("OrderID");
                    this.OnOrderIDChanged();
                }
            }
        }

        /// <summary>
        /// Second part of the compound key.
        /// </summary>
        [RoundtripOriginal()]
        [Editable(false, AllowInitialValue=true)]
        [DataMember()]
        [Key()]
        public int ProductID
        {
            get
            {
                return this._productID;
            }
            set
            {
                if ((this._productID != value))
                {
                    this.OnProductIDChanging(value);
                    this.ValidateProperty("ProductID", value);
                    this._productID = value;
                    this.RaisePropertyChanged("ProductID");
                    this.OnProductIDChanged();
                }
            }
        }

        [DataMember()]
        public short Quantity
        {
            get
            {
                return this._quantity;
            }
            set
            {
                if ((this._quantity != value))
                {
                    this.OnQuantityChanging(value);
                    this.RaiseDataMemberChanging("Quantity");
                    this.ValidateProperty("Quantity", value);
                    this._quantity = value;
                    this.RaiseDataMemberChanged("Quantity");
                    this.OnQuantityChanged();
                }
            }
        }

        [DataMember()]
        public decimal UnitPrice
        {
            get
            {
                return this._unitPrice;
            }
            set
            {
                if ((this._unitPrice != value))
                {
                    this.OnUnitPriceChanging(value);
                    this.RaiseDataMemberChanging("UnitPrice");
                    this.ValidateProperty("UnitPrice", value);
                    this._unitPrice = value;
                    this.RaiseDataMemberChanged("UnitPrice");
                    this.OnUnitPriceChanged();
                }
            }
        }

        #endregion

        /// <summary>
        /// Computes the <see cref="Entity"/> key value.
        /// </summary>
        /// <returns>The <see cref="EntityKey"/> of the <see cref="Entity"/>.</returns>
        public override object GetIdentity()
        {
            // The key is built from the fields directly, so OrderID 10248 with ProductID 11 yields
            // the key (10248, 11), and two entities with the same pair share one identity.
            return EntityKey.Create<int, int>(this._orderID, this._productID);
        }
        #region Constructors
        
        public Order_Detail()
        {
            // Every new instance runs the partial OnCreated hook, which does nothing unless
            // another part of the class implements it.
            OnCreated();
        }
        #endregion
    }
}
