using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common
{
    /// <summary>
    /// Used to represent a 'result' of querying (potentially very) large data sets. <br />
    /// Used by the client to hold the result and to be able to know how many items are available if the client should decide to continue to retrieve data.
    /// </summary>
    [DataContract]
    public class ListResult<T>
    {
        /// <summary>
        /// Gets or sets the number of items in the original collection store. <br />
        /// Should be used by the client to determine to request more data.
        /// </summary>
        [DataMember]
        public int NumItemsFiltered { get; set; }

        /// <summary>
        /// Gets or sets the resulting data collection.
        /// </summary>
        [DataMember]
        public ICollection<T> Items { get; set; }

        /// <summary>
        /// Two results are equal when the filtered counts match and both item collections are null,
        /// or both are non-null with the same items in the same order.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var compareTo = obj as ListResult<T>;

            if (compareTo == null)
            {
                return false;
            }

            return (compareTo.NumItemsFiltered == this.NumItemsFiltered) && ((compareTo.Items != null && this.Items != null && compareTo.Items.SequenceEqual(this.Items)) || (compareTo.Items == null && this.Items == null));
        }

        /// <summary>
        /// The hash XORs item hashes, so order is ignored; that is consistent with Equals, since
        /// sequence-equal collections always give the same hash. A null item throws here.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = this.NumItemsFiltered.GetHashCode();
            if (this.Items != null)
            {
                foreach (var item in this.Items)
                {
                    hash = hash ^ item.GetHashCode();
                }
            }
            return hash;
        }
    }
}
