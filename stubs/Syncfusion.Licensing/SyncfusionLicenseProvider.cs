// Stand-in for Syncfusion's licence service (Syncfusion.Licensing is not served here).
// It holds only the member that BaseClass calls, and it always refuses: no key is accepted.
using System;

namespace Syncfusion.Licensing
{
	public static class SyncfusionLicenseProvider
	{
		public static void RegisterLicense(String LicenseKey)
		{
			throw new InvalidOperationException("Syncfusion licence refused: this is a stand-in of the licence service");
		}
	}
}
