/*
 * Observable collection whose change events can be held back. While SupressNotification is true,
 * OnCollectionChanged drops each event and records that one occurred. Setting it back to false
 * raises a single Reset only if something was dropped, so three adds under suppression yield one
 * notification instead of three.
 */
using System.Collections.ObjectModel;

namespace ReaderConfig.Core.Services
{
	public class ObservableCollectionEx<T> : ObservableCollection<T>
	{
		private bool supressNotification;
		private bool notificationSupressed;

		public bool SupressNotification
		{
			get { return supressNotification; }
			set
			{
				supressNotification = value;
				if (!supressNotification && notificationSupressed)
				{
					OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
					notificationSupressed = false;
				}
			}
		}

		public bool NotificationSurpressed
		{
			get { return notificationSupressed; }
			// Writing this flag directly decides whether the next un-suppress raises Reset.
			set { notificationSupressed = value; }
		}

		protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (SupressNotification)
			{
				notificationSupressed = true;
				return;
			}

			base.OnCollectionChanged(e);
		}
	}
}
