using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common
{
    /// <summary>
    /// Defines the sort order for a property.
    /// </summary>
    [DataContract]
    public class OrderDefinition<T>
    {
        /// <summary>
        /// Gets or sets the property to sort on.
        /// </summary>
        [DataMember]
        public T PropertyName { get; set; }

        /// <summary>
        /// Gets or sets the sort order.
        /// </summary>
        [DataMember]
        public SortOrder SortOrder { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var compareTo = obj as OrderDefinition<T>;

            if (compareTo == null)
            {
                return false;
            }

            // A null PropertyName on the compared object throws here.
            return compareTo.PropertyName.Equals(PropertyName) && compareTo.SortOrder == this.SortOrder;
        }

        public override int GetHashCode()
        {
            // A null PropertyName throws here.
            return PropertyName.GetHashCode() ^ this.SortOrder.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("PropertyName='{0}', SortOrder='{1}'", PropertyName, this.SortOrder);
        }
    }
}
