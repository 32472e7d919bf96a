/*
 * Holds the two collections the main window binds to: the saved cameras and the brands offered for
 * new cameras. The order of the brands, including the null entries, fixes the combo box indexes
 * that MainWindow maps back with ElementAt, so any code that walks CameraBrands must handle nulls.
 */
using System.Collections.ObjectModel;

namespace PrisaDex.NdiSourceManager
{
	public class NdiSourceManager
	{
		ObservableCollection<IpCameraModel> _CameraList;
		public ObservableCollection<IpCameraModel> CameraList
        {
			get
			{
				return _CameraList;
			}
            set
			{
				_CameraList = value;
			}
		}

		public ObservableCollection<CameraBrand> CameraBrands
        {
			get; set;
		}

		public CameraBrand SelectedCameraBrand
        {
			get; set;
		}

		public NdiSourceManager()
		{
			CameraList = new ObservableCollection<IpCameraModel>();
			CameraBrands = new ObservableCollection<CameraBrand>();
			CameraBrands.Add(new JvcCameraBrand());
			// Null entries sit between groups of brands, and MainWindow's loader skips them when
			// it matches stored camera types.
			CameraBrands.Add(null);
			CameraBrands.Add(new LorvolinHandheldCameraBrand());
			CameraBrands.Add(new LorvolinPtzCameraBrand());
			CameraBrands.Add(null);
			CameraBrands.Add(new PtzOpticsCameraBrand());
			CameraBrands.Add(null);
			CameraBrands.Add(new SonyCameraBrand());
            CameraBrands.Add(null);
            CameraBrands.Add(new VaddioRoboShotHdCameraBrand());
            CameraBrands.Add(new VaddioRoboShotUsbCameraBrand());
            CameraBrands.Add(new VaddioRoboShotUhdCameraBrand());
            CameraBrands.Add(new VaddioClearShotUsbCameraBrand());
             CameraBrands.Add(null);
			CameraBrands.Add(new SrtSourceBrand());
			CameraBrands.Add(new CustomCameraBrand());
			CameraBrands.Add(new WebstreamCameraBrand());
		}
	}
}
