/*
 * Bindable menu entry pairing a display name with a navigation key string. The constructor writes
 * the backing fields directly, so no change notification fires while it is built, and later sets
 * notify only when the value differs.
 */
using System;

using GalaSoft.MvvmLight;

namespace ReaderConfig.Models
{
    public class MenuItem : ViewModelBase
    {
        private String name = String.Empty;
        private String navigationKey = String.Empty;

        public MenuItem(String name, String navigationKey)
        {
            this.name = name;
            this.navigationKey = navigationKey;
        }

        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                Set<String>(ref name, value);
            }
        }

        public String NavigationKey
        {
            get
            {
                return navigationKey;
            }
            set
            {
                Set<String>(ref navigationKey, value);
            }
        }
    }
}
