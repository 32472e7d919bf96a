using System;
using System.Linq;
using System.Globalization;
using System.Windows.Data;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.PTZ.Models;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// Multi-binding converter that decides whether a camera uses the Lorvolin-style white-balance
    /// labels and returns a label, a visibility or a bool depending on the converter parameter.
    /// </summary>
    public class IsLorvolinConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                return false;
            }
            // Values are matched by type rather than position, so the binding may supply them in
            // any order; a missing one is null.
            var protocol = values.FirstOrDefault(x => x is Protocol) as Protocol;
            var remoteSource2 = values.FirstOrDefault(x => x is IRemoteSource) as IRemoteSource;
            bool isPan = false;
            // A remote source's caps take priority; the protocol id is only checked when no remote
            // source is bound.
            if (remoteSource2 != null)
            {
                isPan = remoteSource2.GetCaps("welledex_ptz_custom") == "lorvolin";
            }
            else if ((protocol != null) && (protocol.Id.Equals("7EA00BA3-E7CC-4478-B437-1840430B0AA0")))
            {
                isPan = true;
            }
            // With no parameter the converter acts as a plain bool converter.
            if (parameter == null)
            {
                return isPan;
            }
            if (parameter.Equals("auto_label"))
            {
                return isPan ? "ATW" : "Auto";
            }
            if (parameter.Equals("indoor_label"))
            {
                return isPan ? Framework.UI.Localization.Strings.P3200K : Framework.UI.Localization.Strings.Indoor;
            }
            if (parameter.Equals("outdoor_label"))
            {
                return isPan ? Framework.UI.Localization.Strings.P5600K : Framework.UI.Localization.Strings.Outdoor;
            }
            if (parameter.Equals("visibility"))
            {
                return isPan ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
            if (parameter.Equals("inverted_visibility"))
            {
                return isPan ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
            // Without a remote source this falls through and returns the Lorvolin flag instead. A
            // cap that is missing or anything other than "false" counts as having white balance.
            if (parameter.Equals("has_white_balance") && null != remoteSource2)
            {
                return 0 != String.Compare(remoteSource2.GetCaps("welledex_white_balance"), "false", StringComparison.OrdinalIgnoreCase);
            }
            return isPan;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
