// Stand-in for the host program's list item keys: a stored item's key is equal to another key of
// the same category and name, as the plug-in's menus use them as dictionary keys.
using System;

namespace QualaTra.Structs
{
    public partial class ListItemsItem
    {
        public override bool Equals(object obj)
        {
            ListItemsItem other = obj as ListItemsItem;
            return other != null && string.Equals(Directory, other.Directory, StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(Directory);
        }
    }
}
