/*
 * Pairs a name with a key and gives the pair value equality, so two instances holding the same
 * strings count as one in hash-based collections.
 */
using System.Web;

namespace VueWebApi.Models
{
    public class CapaPlan
    {
        /// <summary>
        /// name
        /// </summary>
        public string name
        {
            get;
            set;
        }

        /// <summary>
        /// key
        /// </summary>
        public string key
        {
            get;
            set;
        }

        public override bool Equals(object obj)
        {
            if (obj is CapaPlan)
            {
                CapaPlan c = obj as CapaPlan;
                return this.name == c.name && this.key == c.key;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Both name and key must be non-null, since GetHashCode is called on each.
            return this.name.GetHashCode() ^ this.key.GetHashCode();
        }

    }
}
