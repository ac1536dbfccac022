/*
 * Defines the abstract base for objects that are built from property-list dictionaries.
 */
using Claunia.PropertyList;

namespace BriroVia
{
    public abstract class BriroViaStorageClass : NSObject
    {
        public abstract BriroViaStorageClass initWithPlist(NSDictionary p);
        public BriroViaStorageClass()
        {
        }
    }
}
